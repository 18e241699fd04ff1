/*
 * Tracks an item's id, container, equipped slot and type. Equality and hashing use Id alone, so
 * collections treat two records for the same item id as one entry.
 */
using System;

namespace AetherFilter
{
    class InventoryItem
    {
        internal int Id;
        internal int Container;
        internal int Type;
        internal int EquippedSlot;
        internal InventoryItem()
        { }

        /// <summary>
        /// Parameters come in the order id, container, equipped slot, type, which differs from the
        /// field order.
        /// </summary>
        internal InventoryItem(int id, int container, int equippedslot, int type)
        {
            Id = id;
            EquippedSlot = equippedslot;
            Container = container;
            Type = type;
        }
        public override int GetHashCode()
        {
            int hash = 0;
            hash += this.Id.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Container, slot and type are ignored when comparing.
        /// </summary>
        public override bool Equals(Object obj)
        {
            InventoryItem stat = obj as InventoryItem;
            if ((System.Object)stat == null)
                return false;

            return this.Id == stat.Id;
        }

        public static bool operator ==(InventoryItem lhs, InventoryItem rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            if (Object.ReferenceEquals(lhs, null) || Object.ReferenceEquals(rhs, null))
            {
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(InventoryItem lhs, InventoryItem rhs)
        {
            return !(lhs == rhs);
        }
    }
}
