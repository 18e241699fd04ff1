/*
 * Pairs an integer key with a double value, serialized by protobuf under members 2040 and 2041.
 * Only Key takes part in equality and hashing. Changing Val of an item already in a hashed
 * collection is harmless, but changing Key leaves it filed under its old hash.
 */
using System;
using ProtoBuf;


namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyDouble
    {
        private int _Key;
        private double _Val;

        [ProtoMember(2040)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        [ProtoMember(2041)]
        public double Val
        {
            get { return _Val; }
            set { _Val = value; }
        }
        public override int GetHashCode()
        {
            int result = 0;
            // The hash is the int key's own hash, which for an int is the key value itself, so key
            // 7 hashes to 7.
            result = Key.GetHashCode();
            return result;
        }
        public override bool Equals(Object obj)
        {
            var comp = obj as KeyDouble;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyDouble lhs, KeyDouble rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyDouble lhs, KeyDouble rhs)
        {
            return !(lhs == rhs);
        }
        internal KeyDouble(int key, double val)
        {
            _Key = key;
            _Val = val;
        }

        /// <summary>
        /// Val is left at 0 here.
        /// </summary>
        internal KeyDouble(int key)
        {
            _Key = key;
        }

        internal KeyDouble()
        {
        }
    }
}
