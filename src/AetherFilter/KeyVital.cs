/*
 * Holds a key with a base and a current integer value. Unlike the other key types, it carries no
 * protobuf contract or member attributes. Equality, hashing and the == and != operators compare
 * the key only, so differing Base or Current values never affect a match.
 */
using System;
using ProtoBuf;


namespace AetherFilter
{
    public class KeyVital
    {
        private int _Key;
        private int _Base;
        private int _Current;

        /// <summary>
        /// Key
        /// </summary>
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        /// <summary>
        /// Base value
        /// </summary>
        public int Base
        {
            get { return _Base; }
            set { _Base = value; }
        }
        /// <summary>
        /// Current Value
        /// </summary>
        public int Current
        {
            get { return _Current; }
            set { _Current = value; }
        }


        public override int GetHashCode()
        {
            int result = 0;
            result = _Key.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            var comp = obj as KeyVital;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyVital lhs, KeyVital rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyVital lhs, KeyVital rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Leaves the key, base and current values all at 0.
        /// </summary>
        internal KeyVital()
        {
        }

        /// <summary>
        /// basse is stored as Base and current as Current. A vital with Base 100 and Current 75
        /// equals one with Base 50 and Current 10 if both share the same key.
        /// </summary>
        internal KeyVital(int key, int basse, int current)
        {
            _Key = key;
            _Base = basse;
            _Current = current;
        }
    }
}
