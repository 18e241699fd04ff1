/*
 * Holds a server's characters as id and name pairs. ServerInfoClass exposes its list object
 * directly, so callers add to it and read it in place, and ClearCharacters empties that same list.
 */
using System.Collections.Generic;

namespace AetherFilter
{
    class ServerInfoClass
    {
        List<Characters> _ServerCharacterList = new List<Characters>();
        public List<Characters> ServerCharacterList
        {
            get { return _ServerCharacterList; }
        }
        internal ServerInfoClass()
        { }
        internal void ClearCharacters()
        {
            _ServerCharacterList.Clear();
        }
    }

    public class Characters
    {
        public int Id;
        public string Name;

        public Characters()
        { }

        internal Characters(int id, string name)
        {
            Id = id;
            Name = name;
        }

    }

}
