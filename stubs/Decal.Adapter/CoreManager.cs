// Stands in for Decal, the host program that loads filters into the game client; Decal itself is not here.
using Decal.Adapter.Wrappers;

namespace Decal.Adapter
{
    /// <summary>
    /// The host's one core, through which a filter reads what Decal itself keeps of the game.
    /// </summary>
    public class CoreManager
    {
        private static readonly CoreManager _Current = new CoreManager();
        private readonly CharacterFilter _CharacterFilter = new CharacterFilter();
        private readonly WorldFilter _WorldFilter = new WorldFilter();

        public static CoreManager Current
        {
            get { return _Current; }
        }

        public CharacterFilter CharacterFilter
        {
            get { return _CharacterFilter; }
        }

        public WorldFilter WorldFilter
        {
            get { return _WorldFilter; }
        }
    }
}
