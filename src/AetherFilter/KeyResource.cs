/*
 * Pairs an integer key with a 64-bit value for protobuf under members 3000 and 3001. Equals, the
 * == and != operators and hashing look at the key only. Two entries for the same key with
 * different levels are therefore equal.
 */
using System;
using ProtoBuf;

namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyResource
    {
        /// <summary>
        /// Category of Resource
        /// </summary>
        private int _Key;
        /// <summary>
        /// Current Level
        /// </summary>
        private long _Val;
        [ProtoMember(3000)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        [ProtoMember(3001)]
        public long Val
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
            // Equals(null) and an object of any other class both make comp null and return false.
            var comp = obj as KeyResource;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyResource lhs, KeyResource rhs)
        {
            // Identical references, including both null, short-circuit to true before any field is
            // read.
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyResource lhs, KeyResource rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Sets both fields directly, bypassing the property setters; the result matches an entry
        /// made with the key-only constructor under ==.
        /// </summary>
        internal KeyResource(int key, long val)
        {
            _Key = key;
            _Val = val;
        }

        internal KeyResource(int key)
        {
            _Key = key;
        }

        internal KeyResource()
        {
        }
    }
}
