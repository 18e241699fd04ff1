/*
 * Pairs an integer key with a 64-bit value for protobuf serialization under members 2030 and 2031,
 * matching by key alone. KeyQuad has the same shape but uses different member numbers.
 */
using System;
using ProtoBuf;

namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyLong
    {
        private int _Key;
        private long _Val;


        public override int GetHashCode()
        {
            int result = 0;
            result = _Key.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            // Any non-KeyLong argument, null included, makes comp null and the result false.
            var comp = obj as KeyLong;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyLong lhs, KeyLong rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            // This is reached only when the references differ, so if either side is null the two
            // are unequal.
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyLong lhs, KeyLong rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Key
        /// </summary>
        [ProtoMember(2030)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        /// <summary>
        /// Long Value 64 bit
        /// </summary>
        [ProtoMember(2031)]
        public long Val
        {
            get { return _Val; }
            set { _Val = value; }
        }
        internal KeyLong(int key, long val)
        {
            _Key = key;
            _Val = val;
        }

        /// <summary>
        /// Val stays 0 when only the key is given; because of SkipConstructor, deserialization does
        /// not use this constructor.
        /// </summary>
        internal KeyLong(int key)
        {
            _Key = key;
        }

        internal KeyLong()
        {
        }
    }
}
