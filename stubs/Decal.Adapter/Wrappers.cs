// Stands in for Decal, the host program that loads filters into the game client; Decal itself is not here.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Decal.Adapter.Wrappers
{
    /// <summary>
    /// The host's view of the character: the enchantments on it, which the host fills.
    /// </summary>
    public class CharacterFilter
    {
        private readonly List<EnchantmentWrapper> _Enchantments = new List<EnchantmentWrapper>();

        public List<EnchantmentWrapper> Enchantments
        {
            get { return _Enchantments; }
        }
    }

    /// <summary>
    /// One enchantment on the character.
    /// </summary>
    public class EnchantmentWrapper
    {
        public EnchantmentWrapper(int spellId)
        {
            SpellId = spellId;
        }

        public int SpellId { get; private set; }
    }

    /// <summary>
    /// The host's world objects by id; an id the host does not know gives null.
    /// </summary>
    public class WorldFilter
    {
        private readonly Dictionary<int, WorldObject> _Objects = new Dictionary<int, WorldObject>();

        public WorldObject this[int id]
        {
            get { return _Objects.TryGetValue(id, out WorldObject obj) ? obj : null; }
        }

        /// <summary>
        /// Places the object with this id at the given coordinates (north and east positive).
        /// </summary>
        public void Add(int id, double northSouth, double eastWest)
        {
            _Objects[id] = new WorldObject(new CoordsObject(northSouth, eastWest));
        }
    }

    /// <summary>
    /// One world object as the host sees it.
    /// </summary>
    public class WorldObject
    {
        private readonly CoordsObject _Coordinates;

        internal WorldObject(CoordsObject coordinates)
        {
            _Coordinates = coordinates;
        }

        public CoordsObject Coordinates()
        {
            return _Coordinates;
        }
    }

    /// <summary>
    /// Map coordinates; printed like 12.3N, 45.6E, with S and W for negatives.
    /// </summary>
    public class CoordsObject
    {
        private readonly double _NorthSouth;
        private readonly double _EastWest;

        internal CoordsObject(double northSouth, double eastWest)
        {
            _NorthSouth = northSouth;
            _EastWest = eastWest;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0}{1}, {2:0.0}{3}",
                Math.Abs(_NorthSouth), _NorthSouth < 0 ? "S" : "N", Math.Abs(_EastWest), _EastWest < 0 ? "W" : "E");
        }
    }
}
