/*
 * Holds an integer key with a double value for protobuf serialization, where identity depends on
 * the key alone. Equals, GetHashCode and the == and != operators all compare only Key. Two
 * instances with the same key but different Val therefore count as equal and collide in a hash set
 * or dictionary.
 */
using System;
using ProtoBuf;

namespace AetherFilter
{
    /// <summary>
    /// SkipConstructor makes protobuf-net create instances without running any constructor, so
    /// fields start at their defaults and are then filled from the data.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyBase
    {
        private int _Key;
        private double _Val;

        [ProtoMember(4000)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        [ProtoMember(4001)]
        public double Val
        {
            get { return _Val; }
            set { _Val = value; }
        }

        public override int GetHashCode()
        {
            int result = 0;
            result = _Key.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            var comp = obj as KeyBase;

            if (comp == null)
                return false;

            return (this._Key == comp._Key);
        }

        public static bool operator ==(KeyBase lhs, KeyBase rhs)
        {
            // When both sides are null, the reference check returns true before the null test is
            // reached.
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyBase lhs, KeyBase rhs)
        {
            return !(lhs == rhs);
        }
        internal KeyBase()
        {
        }

        internal KeyBase(int key)
        {
            _Key = key;
        }

        internal KeyBase(int key, double val)
        {
            _Key = key;
            _Val = val;
        }
    }
}
