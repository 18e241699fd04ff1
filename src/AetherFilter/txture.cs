/*
 * Holds an index with Old and New integer values, serialized by protobuf under members 2500, 2501
 * and 2502. Equality, hashing and the == and != operators depend on Index only.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class txture
    {
        private int _Index;
        private int _Old;
        private int _New;

        [ProtoMember(2500)]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        [ProtoMember(2501)]
        public int Old
        {
            get { return _Old; }
            set { _Old = value; }
        }
        [ProtoMember(2502)]
        public int New
        {
            get { return _New; }
            set { _New = value; }
        }
        /// <summary>
        /// Only Index feeds hashing and equality, so a hash set holds one entry per index no matter
        /// what Old and New contain.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            result = _Index.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            var comp = obj as txture;

            if (comp == null)
                return false;

            return (this.Index == comp.Index);
        }

        public static bool operator ==(txture lhs, txture rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(txture lhs, txture rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Arguments go in index, old, new order, with nnew stored as New.
        /// </summary>
        internal txture(int index, int old, int nnew)
        {
            _Index = index;
            _Old = old;
            _New = nnew;
        }

        /// <summary>
        /// Leaves Index, Old and New all at 0.
        /// </summary>
        internal txture()
        {
        }
    }
}
