/*
 * Has the same key and 64-bit value shape as KeyLong, but is serialized under members 3002 and
 * 3003. A KeyLong's encoded fields would therefore not fill a KeyQuad. Equality, hashing and the
 * operators all depend on the key only.
 */
using System;
using ProtoBuf;


namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyQuad
    {
        private int _Key;
        private long _Val;

        [ProtoMember(3002)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        [ProtoMember(3003)]
        public long Val
        {
            get { return _Val; }
            set { _Val = value; }
        }

        public override int GetHashCode()
        {
            int result = 0;
            // Hashing and equality both use the key, which keeps the rule that equal objects have
            // equal hashes.
            result = _Key.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            var comp = obj as KeyQuad;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyQuad lhs, KeyQuad rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyQuad lhs, KeyQuad rhs)
        {
            return !(lhs == rhs);
        }
        internal KeyQuad(int key, long val)
        {
            _Key = key;
            _Val = val;
        }

        /// <summary>
        /// Creates an entry with Val at 0, suitable as a lookup probe by key.
        /// </summary>
        internal KeyQuad(int key)
        {
            _Key = key;
        }

        internal KeyQuad()
        {
        }
    }
}
