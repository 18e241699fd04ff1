/*
 * Pairs an integer key with a boolean value for protobuf serialization under members 2020 and
 * 2021. Equality and hashing use the key only, so a HashSet of these keeps at most one entry per
 * key, whatever the values.
 */
using System;
using ProtoBuf;


namespace AetherFilter
{    
    /// <summary>
    /// A key, and a value pairing
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyBool
    {
        private int _Key;
        private bool _Val;

        /// <summary>
        /// Hash key
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            result = _Key.GetHashCode();
            return result;
        }

        /// <summary>
        /// Equality
        /// </summary>
        public override bool Equals(Object obj)
        {
            // The as cast yields null for any other type, including KeyBase, so objects of
            // different key classes are never equal even when they have the same key number.
            var comp = obj as KeyBool;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }
        /// <summary>
        /// Operator Equals
        /// </summary>
        public static bool operator ==(KeyBool lhs, KeyBool rhs)
        {
            // The same reference, including both sides null, is equal. Casting to object before
            // comparing with null avoids calling this operator again.
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }
        /// <summary>
        /// Operator not equal
        /// </summary>
        public static bool operator !=(KeyBool lhs, KeyBool rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Key
        /// </summary>
        [ProtoMember(2020)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        /// <summary>
        /// Bool Value
        /// </summary>
        [ProtoMember(2021)]
        public bool Val
        {
            get { return _Val; }
            set { _Val = value; }
        }
        internal KeyBool(int key, bool val)
        {
            _Key = key;
            _Val = val;
        }

        internal KeyBool(int key)
        {
            _Key = key;
        }

        internal KeyBool()
        {
        }
    }
}
