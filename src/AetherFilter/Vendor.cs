/*
 * Builds a snapshot of a vendor from one decoded network message. The outer Vendor reads the
 * merchant id, the buy categories and both rates, then creates one VendorItem for each entry of
 * the message's items array. Each VendorItem copies its item's fields into three keyed sets of
 * long, double and string entries, using bits in flags1 (and, for one field, flags2) to decide
 * which optional fields to read. Read-side properties search those sets by key and cache some
 * results, and ObjectClass derives a single class from the category, type and behavior bits on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decal.Adapter;

namespace AetherFilter
{
    public class Vendor
    {
        #region Property Backing
        private int _VendorId;
        /// <summary>
        /// These stay zero unless the message constructor runs; the parameterless constructor
        /// leaves every field at these defaults and the item set empty.
        /// </summary>
        private int _BuyCategories = 0;
        private float _BuyRate = 0;
        private float _SellRate = 0;
        #endregion Property Backing

        #region Properties
        public int VendorId
        {
            get
            {
                return _VendorId;
            }
        }

        public int BuyCategories
        {
            get
            {
                return _BuyCategories;
            }
        }

        /// <summary>
        /// Returns the value read from the message's "buyRate" field; BuyFromVendorRate below
        /// likewise returns the "sellRate" field.
        /// </summary>
        public float SellToVendorRate
        {
            get
            {
                return _BuyRate;
            }
        }

        public float BuyFromVendorRate
        {
            get
            {
                return _SellRate;
            }
        }

        public HashSet<VendorItem> VendorItems
        {
            get
            {
                return _VendorItems;
            }
        }

        /// <summary>
        /// Items are deduplicated by VendorItem equality, which compares only the object id. A
        /// later entry whose id is already present is dropped and the first one is kept.
        /// </summary>
        private HashSet<VendorItem> _VendorItems = new HashSet<VendorItem>();
        #endregion Properties

        internal Vendor()
        {
        }

        internal Vendor(NetworkMessageEventArgs e)
        {
            _VendorId = e.Message.Value<int>("merchant");
            _BuyCategories = e.Message.Value<int>("buyCategories");
            _BuyRate = e.Message.Value<float>("buyRate");
            _SellRate = e.Message.Value<float>("sellRate");

            // Reads itemCount again on every pass and takes items in order from 0 to itemCount-1;
            // a count of 0 leaves the set empty. Struct("items") is also looked up again on each
            // pass.
            for (int i = 0; i < e.Message.Value<int>("itemCount"); i++)
            {
                VendorItems.Add(new VendorItem(e.Message.Struct("items").Struct(i)));
            }
        }

        #region VendorItem Class
        /// <summary>
        /// Keeps an item's properties as key/value entries instead of fields. Every lookup walks
        /// the whole HashSet with FirstOrDefault, so it is a linear search rather than a hashed
        /// one.
        /// </summary>
        public class VendorItem
        {
            #region Property Backing
            /// <summary>
            /// Entries are added only by the message constructor. The parameterless constructor
            /// leaves all three sets empty, so every lookup on such an item returns 0 or an empty
            /// string.
            /// </summary>
            HashSet<KeyLong> LongVals = new HashSet<KeyLong>();
            HashSet<KeyString> StringVals = new HashSet<KeyString>();
            HashSet<KeyDouble> DoubleVals = new HashSet<KeyDouble>();

            /// <summary>
            /// Cached entries for Type and Value. Null means either not looked up yet or not found,
            /// so a missing key is searched again on every read.
            /// </summary>
            private KeyLong _Type;
            private KeyLong _Value;

            private int _ObjectId;
            private KeyString _ObjectName;
            
            /// <summary>
            /// The value -1 remains only for items made with the parameterless constructor; the
            /// message constructor overwrites it with the "count" field.
            /// </summary>
            private int _QuantityForSale = -1;

            /// <summary>
            /// Starts as Unknown (the enum default) and is filled on first read of ObjectClass.
            /// </summary>
            private AetherEnums.AObjectClass _Class;
            #endregion Property Backing

            #region Constructors
            internal VendorItem()
            {
            }

            /// <summary>
            /// Reads the fixed fields first (name, type, icon, category, behavior), then the
            /// optional ones in ascending bit order of flags1. Each optional field has its own bit
            /// test, so it is read only when its bit says the message carries it.
            /// </summary>
            internal VendorItem(MessageStruct item)
            {
                _QuantityForSale = item.Value<int>("count");
                _ObjectId = item.Value<int>("object");

                MessageStruct objd = item.Struct("game");

                StringVals.Add(new KeyString((int)AetherEnums.AStringValueKeys.Name, objd.Value<string>("name")));

                // Type and icon are read as long, while category and behavior are read as int and
                // widened to long when stored.
                LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Type, objd.Value<long>("type")));

                LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Icon, objd.Value<long>("icon")));

                LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Category, objd.Value<int>("category")));

                LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Behavior, objd.Value<int>("behavior")));

                // A zero flags1 is not stored, and it also skips every optional block below, since
                // each of them tests a bit of this value.
                int Flags1 = objd.Value<int>("flags1");
                if (Flags1 != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Flags1, Flags1));

                // Flags2 stays 0 unless the behavior bit is set, which also keeps the IconUnderlay
                // test at the end false. Behavior is read a second time from the message here
                // rather than taken from LongVals.
                int Flags2 = 0;
                // 0x4000000 == HasIdData
                if ((objd.Value<int>("behavior") & 0x4000000) != 0) Flags2 = objd.Value<int>("flags2");
                if (Flags2 != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Flags2, Flags2));

                if ((Flags1 & 0x1) != 0) StringVals.Add(new KeyString((int)AetherEnums.AStringValueKeys.PluralName, objd.Value<string>("namePlural")));
                if ((Flags1 & 0x2) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.ItemsCapacity, objd.Value<int>("itemSlots")));
                if ((Flags1 & 0x4) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.ContainersCapacity, objd.Value<int>("packSlots")));
                if ((Flags1 & 0x8) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Value, objd.Value<int>("value")));

                if ((Flags1 & 0x10) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UNKNOWN10, objd.Value<int>("unknown10")));

                // approachDistance here and workmanship further down go to DoubleVals and are read
                // as double; all the other optional numbers go to LongVals.
                if ((Flags1 & 0x20) != 0) DoubleVals.Add(new KeyDouble((int)AetherEnums.ADoubleValueKeys.approachDistance, objd.Value<double>("approachDistance")));

                // monarch
                if ((Flags1 & 0x40) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Monarch, objd.Value<int>("monarch")));

                if ((Flags1 & 0x80) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.IconHighlight, objd.Value<int>("iconHighlight")));
                if ((Flags1 & 0x100) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Ammunition, objd.Value<int>("ammunition")));
                if ((Flags1 & 0x200) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.WieldType, objd.Value<int>("wieldType")));

                // number of uses remaining
                if ((Flags1 & 0x400) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UsesCurrent, objd.Value<int>("uses")));

                // max number of uses
                if ((Flags1 & 0x800) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UsesMax, objd.Value<int>("usesLimit")));

                if ((Flags1 & 0x1000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.StackCount, objd.Value<int>("stack")));
                if ((Flags1 & 0x2000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.StackMax, objd.Value<int>("stackLimit")));
                if ((Flags1 & 0x4000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Container, objd.Value<int>("container")));
                // Bits 0x4000 and 0x8000 both store under the Container key, taking their values
                // from the "container" and "equipper" fields respectively.
                if ((Flags1 & 0x8000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Container, objd.Value<int>("equipper")));
                if ((Flags1 & 0x10000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.EquipableSlots, objd.Value<int>("equipPossible")));
                if ((Flags1 & 0x20000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.EquippedSlots, objd.Value<int>("equipActual")));

                // coverage
                if ((Flags1 & 0x40000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.ArmorCoverage, objd.Value<int>("coverage")));

                if ((Flags1 & 0x80000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UsableRestriction, objd.Value<int>("useableOn")));
                if ((Flags1 & 0x100000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UNKNOWN100000, objd.Value<int>("unknown100000")));

                // Weight / Encumberance
                if ((Flags1 & 0x200000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Burden, objd.Value<int>("burden")));

                // Spell IDs
                if ((Flags1 & 0x400000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Spells, objd.Value<int>("spell")));

                if ((Flags1 & 0x800000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UNKNOWN800000, objd.Value<int>("unknown800000")));

                // workmanship
                if ((Flags1 & 0x1000000) != 0) DoubleVals.Add(new KeyDouble((int)AetherEnums.ADoubleValueKeys.ArmorWorkmanship, objd.Value<double>("workmanship")));

                if ((Flags1 & 0x2000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Owner, objd.Value<int>("owner")));
                if ((Flags1 & 0x8000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.UNKNOWN8000000, objd.Value<int>("unknown8000000")));

                // HouseOwner
                if ((Flags1 & 0x10000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.HouseOwner, objd.Value<int>("hookableOn")));

                // HouseRestrictions
                if ((Flags1 & 0x20000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.HouseRestrictions, objd.Value<int>("hookType")));

                if ((Flags1 & 0x40000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.IconOverlay, objd.Value<int>("iconOverlay")));
                // 0x80000000 is a uint literal, so Flags1 & 0x80000000 is computed as a long with
                // Flags1 sign-extended. A negative Flags1 has that bit set, so the test still
                // succeeds.
                if ((Flags1 & 0x80000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.Material, objd.Value<int>("material")));

                // Only bit 0x4000000 of Flags2 is tested, and Flags2 is nonzero only when behavior
                // carried the bit checked above.
                if ((Flags2 & 0x4000000) != 0) LongVals.Add(new KeyLong((int)AetherEnums.ALongValueKeys.IconUnderlay, objd.Value<int>("iconUnderlay")));
            }
            #endregion Constructors

            #region Overrides
            /// <summary>
            /// Hashes only the object id, matching Equals, so two items with the same id land in
            /// the same bucket and compare equal whatever their other entries hold.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                hash += _ObjectId.GetHashCode();

                return hash;
            }

            public override bool Equals(object obj)
            {
                VendorItem lhs = obj as VendorItem;

                if (lhs == null)
                {
                    return false;
                }

                return (this._ObjectId == lhs._ObjectId);
            }

            /// <summary>
            /// Checks reference identity first, so two nulls compare equal. It then returns false
            /// if exactly one side is null, and otherwise defers to Equals; the != operator below
            /// is its negation.
            /// </summary>
            public static bool operator ==(VendorItem lhs, VendorItem rhs)
            {
                if (object.ReferenceEquals(lhs, rhs))
                {
                    return true;
                }

                if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
                {
                    return false;
                }

                return lhs.Equals(rhs);
            }

            public static bool operator !=(VendorItem lhs, VendorItem rhs)
            {
                return !(lhs == rhs);
            }
            #endregion Overrides

            #region Properties
            public int Type
            {
                get
                {
                    if (_Type == null)
                    {
                        // On first read, searches LongVals for the literal key 0xD000000 and
                        // caches the entry it finds. When none is found it returns 0 and searches
                        // again on the next read.
                        _Type = LongVals.FirstOrDefault(x => x.Key == 0xD000000);
                    }

                    if (_Type == null)
                    {
                        return 0;
                    }

                    return (int)_Type.Val;
                }
            }

            public int Value
            {
                get
                {
                    if (_Value == null)
                    {
                        // Same pattern with the literal key 19: the entry is cached when found,
                        // and 0 is returned when it is missing.
                        _Value = LongVals.FirstOrDefault(x => x.Key == 19);
                    }

                    if (_Value == null)
                    {
                        return 0;
                    }

                    return (int)_Value.Val;
                }
            }

            public int QuantityForSale
            {
                get
                {
                    return _QuantityForSale;
                }
            }

            public int Id
            {
                get
                {
                    return _ObjectId;
                }
            }

            public string Name
            {
                get
                {
                    if (_ObjectName == null)
                    {
                        // Uses the literal key 1 and returns string.Empty rather than null when no
                        // entry matches.
                        _ObjectName = StringVals.FirstOrDefault(x => x.Key == 1);
                    }

                    if (_ObjectName == null)
                    {
                        return string.Empty;
                    }

                    return _ObjectName.Val;
                }
            }

            /// <summary>
            /// The three Values overloads do no caching. Each call scans its set for the enum key
            /// and returns 0, 0.0 or string.Empty when the key is absent, so a stored 0 looks the
            /// same as a missing key.
            /// </summary>
            public long Values(AetherEnums.ALongValueKeys key)
            {
                KeyLong kl = LongVals.FirstOrDefault(x => x.Key == (int)key);

                if (kl != null)
                {
                    return kl.Val;
                }

                return 0;
            }

            public double Values(AetherEnums.ADoubleValueKeys key)
            {
                KeyDouble kl = DoubleVals.FirstOrDefault(x => x.Key == (int)key);

                if (kl != null)
                {
                    return kl.Val;
                }

                return 0;
            }

            public string Values(AetherEnums.AStringValueKeys key)
            {
                KeyString kl = StringVals.FirstOrDefault(x => x.Key == (int)key);

                if (kl != null)
                {
                    return kl.Val;
                }

                return string.Empty;
            }

            public AetherEnums.AObjectClass ObjectClass
            {
                get
                {
                    // Unknown doubles as the not-yet-computed marker, so an item that classifies
                    // as Unknown is recomputed on every read, while any other result is cached for
                    // the item's lifetime.
                    if (_Class == AetherEnums.AObjectClass.Unknown)
                    {
                        KeyLong objectCategory = LongVals.FirstOrDefault(x => x.Key == (int)AetherEnums.ALongValueKeys.Category);
                        KeyLong objectType = LongVals.FirstOrDefault(x => x.Key == (int)AetherEnums.ALongValueKeys.Type);
                        KeyLong behaviorFlags = LongVals.FirstOrDefault(x => x.Key == (int)AetherEnums.ALongValueKeys.Behavior);

                        // A missing entry counts as 0, so an item with no category, type or
                        // behavior entries ends up as Unknown.
                        long category = 0;
                        long type = 0;
                        long behavior = 0;

                        if (objectCategory != null) category = objectCategory.Val;
                        if (objectType != null) type = objectType.Val;
                        if (behaviorFlags != null) behavior = behaviorFlags.Val;


                        // Takes the first category bit that is set, lowest bit first, so a value
                        // with both 0x1 and 0x2 set becomes MeleeWeapon. Bit 0x2000 is not matched
                        // in this chain; it is used later for books and scrolls.
                        if ((category & 0x00000001) != 0) _Class = AetherEnums.AObjectClass.MeleeWeapon;
                        else if ((category & 0x00000002) != 0) _Class = AetherEnums.AObjectClass.Armor;
                        else if ((category & 0x00000004) != 0) _Class = AetherEnums.AObjectClass.Clothing;
                        else if ((category & 0x00000008) != 0) _Class = AetherEnums.AObjectClass.Jewelry;
                        else if ((category & 0x00000010) != 0) _Class = AetherEnums.AObjectClass.Monster;
                        else if ((category & 0x00000020) != 0) _Class = AetherEnums.AObjectClass.Food;
                        else if ((category & 0x00000040) != 0) _Class = AetherEnums.AObjectClass.Money;
                        else if ((category & 0x00000080) != 0) _Class = AetherEnums.AObjectClass.Misc;
                        else if ((category & 0x00000100) != 0) _Class = AetherEnums.AObjectClass.MissileWeapon;
                        else if ((category & 0x00000200) != 0) _Class = AetherEnums.AObjectClass.Container;
                        else if ((category & 0x00000400) != 0) _Class = AetherEnums.AObjectClass.Bundle;
                        else if ((category & 0x00000800) != 0) _Class = AetherEnums.AObjectClass.Gem;
                        else if ((category & 0x00001000) != 0) _Class = AetherEnums.AObjectClass.SpellComponent;
                        else if ((category & 0x00004000) != 0) _Class = AetherEnums.AObjectClass.Key;
                        else if ((category & 0x00008000) != 0) _Class = AetherEnums.AObjectClass.WandStaffOrb;
                        else if ((category & 0x00010000) != 0) _Class = AetherEnums.AObjectClass.Portal;
                        else if ((category & 0x00040000) != 0) _Class = AetherEnums.AObjectClass.TradeNote;
                        else if ((category & 0x00080000) != 0) _Class = AetherEnums.AObjectClass.ManaStone;
                        else if ((category & 0x00100000) != 0) _Class = AetherEnums.AObjectClass.Services;
                        else if ((category & 0x00200000) != 0) _Class = AetherEnums.AObjectClass.Plant;
                        else if ((category & 0x00400000) != 0) _Class = AetherEnums.AObjectClass.BaseCooking;
                        else if ((category & 0x00800000) != 0) _Class = AetherEnums.AObjectClass.BaseAlchemy;
                        else if ((category & 0x01000000) != 0) _Class = AetherEnums.AObjectClass.BaseFletching;
                        else if ((category & 0x02000000) != 0) _Class = AetherEnums.AObjectClass.CraftedCooking;
                        else if ((category & 0x04000000) != 0) _Class = AetherEnums.AObjectClass.CraftedAlchemy;
                        else if ((category & 0x08000000) != 0) _Class = AetherEnums.AObjectClass.CraftedFletching;
                        else if ((category & 0x20000000) != 0) _Class = AetherEnums.AObjectClass.Ust;
                        else if ((category & 0x40000000) != 0) _Class = AetherEnums.AObjectClass.Salvage;


                        // A matching type bit overrides the category result, so category 0x1 with
                        // type 0x1 ends as Container, not MeleeWeapon. When no type bit matches,
                        // the category result stands.
                        if ((type & 0x00000001) != 0) _Class = AetherEnums.AObjectClass.Container;
                        else if ((type & 0x00000008) != 0) _Class = AetherEnums.AObjectClass.Player;
                        else if ((type & 0x00000200) != 0) _Class = AetherEnums.AObjectClass.Vendor;
                        else if ((type & 0x00001000) != 0) _Class = AetherEnums.AObjectClass.Door;
                        else if ((type & 0x00002000) != 0) _Class = AetherEnums.AObjectClass.Corpse;
                        else if ((type & 0x00004000) != 0) _Class = AetherEnums.AObjectClass.Lifestone;
                        else if ((type & 0x00008000) != 0) _Class = AetherEnums.AObjectClass.Food;
                        else if ((type & 0x00010000) != 0) _Class = AetherEnums.AObjectClass.HealingKit;
                        else if ((type & 0x00020000) != 0) _Class = AetherEnums.AObjectClass.Lockpick;
                        else if ((type & 0x00040000) != 0) _Class = AetherEnums.AObjectClass.Portal;
                        else if ((type & 0x00800000) != 0) _Class = AetherEnums.AObjectClass.Foci;


                        // Journal, Sign and Book apply only when nothing above matched, category
                        // has bit 0x2000 and type has bit 0x100. For example, category 0x2000 with
                        // type 0x110 gives Book, but type 0x101 would already be Container and
                        // skip this block.
                        if (((category & 0x00002000) != 0)
                            && ((type & 0x00000100) != 0)
                            && (_Class == AetherEnums.AObjectClass.Unknown))
                        {
                            if ((type & 0x00000002) != 0) _Class = AetherEnums.AObjectClass.Journal;
                            else if ((type & 0x00000004) != 0) _Class = AetherEnums.AObjectClass.Sign;
                            else if ((type & 0x00000010) != 0) _Class = AetherEnums.AObjectClass.Book;
                        }

                        // scrolls
                        if (((category & 0x00002000) > 0) && ((behavior & 0x00400000) > 0)) _Class = AetherEnums.AObjectClass.Scroll;

                        // npcs
                        if (_Class == AetherEnums.AObjectClass.Monster 
                            && (type & 0x00000010) == 0) _Class = AetherEnums.AObjectClass.Npc;                            
                    }

                    // The two last checks above override everything before them. Category 0x2000
                    // together with behavior 0x400000 gives Scroll whatever the type, and a
                    // Monster whose type lacks bit 0x10 becomes Npc, so category 0x10 with type 0
                    // returns Npc.
                    return _Class;
                }
            }
            #endregion Properties
        }
        #endregion VendorItem Class
    }
}
