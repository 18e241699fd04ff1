/*
 * Pairs an index with a model number for protobuf under members 2510 and 2511, identifying entries
 * by Index alone.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class model
    {
        private int _Index;
        private int _Model;

        [ProtoMember(2510)]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        [ProtoMember(2511)]
        public int Model
        {
            get { return _Model; }
            set { _Model = value; }
        }
        /// <summary>
        /// Index, not Model, drives hashing and equality. Two entries at the same index with
        /// different models compare equal, and a hash set keeps only one of them.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            result = Index.GetHashCode();
            return result;
        }
        public override bool Equals(Object obj)
        {
            var comp = obj as model;

            if (comp == null)
                return false;

            return (this.Index == comp.Index);
        }

        public static bool operator ==(model lhs, model rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(model lhs, model rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// mmodel sets Model while index sets the identity used by Equals.
        /// </summary>
        internal model(int index, int mmodel)
        {
            _Index = index;
            _Model = mmodel;
        }

        /// <summary>
        /// Leaves Index and Model at 0.
        /// </summary>
        internal model()
        {
        }
    }
}
