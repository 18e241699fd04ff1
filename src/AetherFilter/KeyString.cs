/*
 * Pairs an integer key with a string value for protobuf under members 2050 and 2051, with equality
 * and hashing by key only.
 */
using System;
using ProtoBuf;


namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class KeyString
    {
        private int _Key;
        /// <summary>
        /// Starts as an empty string, so instances from the key-only or parameterless constructor
        /// have a non-null Val. Instances made by deserialization skip this initializer under
        /// SkipConstructor.
        /// </summary>
        private String _Val = String.Empty;

        [ProtoMember(2050)]
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        [ProtoMember(2051)]
        public String Val
        {
            get { return _Val; }
            set { _Val = value; }
        }
        public override int GetHashCode()
        {
            int result = 0;
            result = Key.GetHashCode();
            return result;
        }
        public override bool Equals(Object obj)
        {
            var comp = obj as KeyString;

            if (comp == null)
                return false;

            return (this.Key == comp.Key);
        }

        public static bool operator ==(KeyString lhs, KeyString rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyString lhs, KeyString rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Stores val exactly as given, so passing null replaces the empty-string default.
        /// </summary>
        internal KeyString(int key, String val)
        {
            _Key = key;
            _Val = val;
        }

        /// <summary>
        /// Val keeps its empty-string default here.
        /// </summary>
        internal KeyString(int key)
        {
            _Key = key;
        }

        internal KeyString()
        {
        }
    }
}
