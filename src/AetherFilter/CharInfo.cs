/*
 * Defines protobuf-net records of a character's stats: vitals, attributes, skills, active
 * enchantments and spell component counts. Vitals, attributes and skills take their identity from
 * Key alone, spell components from ComponentId alone, and enchantments from spell, layer and start
 * time. A collection can therefore find an entry by that identity while the Update methods change
 * its other values. ProtoMember tags name each field in the serialized data. With SkipConstructor
 * set, deserialization builds instances without running a constructor or a field initializer.
 */
using dw = Decal.Adapter.Wrappers;
using System;
using ProtoBuf;
using Decal.Adapter;

namespace AetherFilter
{
    #region CharKeyVital
    /// <summary>
    /// Only ProtoMember-marked properties are serialized. Because the constructor is skipped on
    /// read, any field missing from the stream stays at zero.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class CharKeyVital
    {
        /// <summary>
        /// Identity of the vital. Equals and GetHashCode look at this value and nothing else.
        /// </summary>
        private int _Key = 0;
        [ProtoMember(3200)]
        public int Key { get { return _Key; } set { _Key = value; } }
        private int _Raised = 0;
        [ProtoMember(3201)]
        public int Raised { get { return _Raised; } set { _Raised = value; } }
        private long _XP = 0;
        [ProtoMember(3203)]
        public long XP { get { return _XP; } set { _XP = value; } }
        private int _Current = 0;
        [ProtoMember(3204)]
        public int Current { get { return _Current; } set { _Current = value; } }

        /// <summary>
        /// Hashes only the key, matching Equals, which compares only the key. For example, Key 5
        /// with Raised 10 and Key 5 with Raised 20 hash the same and compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            hash = this._Key.GetHashCode();
            return hash;
        }

        public override bool Equals(Object obj)
        {
            CharKeyVital stat = obj as CharKeyVital;
            // The cast to object makes this a plain reference check rather than a call to the
            // overloaded == operator below.
            if ((System.Object)stat == null)
                return false;

            return this._Key == stat._Key;
        }

        /// <summary>
        /// The same reference, including both null, is equal. Exactly one null is unequal.
        /// Otherwise the key comparison in Equals decides.
        /// </summary>
        public static bool operator ==(CharKeyVital lhs, CharKeyVital rhs)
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

        public static bool operator !=(CharKeyVital lhs, CharKeyVital rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Only code in this assembly can create instances. This form leaves every field at zero.
        /// </summary>
        internal CharKeyVital()
        {
        }

        internal CharKeyVital(int key)
        {
            Key = key;
        }

        /// <summary>
        /// Sets key, raised value and XP. Current stays zero until UpdateCurrent or the
        /// three-argument Update sets it.
        /// </summary>
        internal CharKeyVital(int key, int raised, Int64 xp)
        {
            Key = key;
            Raised = raised;
            XP = xp;
        }

        internal void Update(int raised, Int64 xp, int current)
        {
            _Raised = raised;
            _XP = xp;
            _Current = current;
        }

        /// <summary>
        /// Leaves Current unchanged, so the current value can be updated separately through
        /// UpdateCurrent.
        /// </summary>
        internal void Update(int raised, Int64 xp)
        {
            _Raised = raised;
            _XP = xp;
        }

        /// <summary>
        /// Changes only Current and leaves Raised and XP as they were.
        /// </summary>
        internal void UpdateCurrent(int current)
        {
            _Current = current;
        }
    }
    #endregion CharKeyVital 3200

    #region CharKeyAttribute
    /// <summary>
    /// Uses the same key-only identity as CharKeyVital. Current is marked ProtoIgnore, so it is not
    /// written out and reads back as zero after deserialization.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class CharKeyAttribute
    {
        private int _Key = 0;
        private int _Raised = 0;
        private int _Innate = 0;
        private long _XP = 0;
        private int _Current = 0;


        public override int GetHashCode()
        {
            int hash = 0;
            hash = this._Key.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Attributes with the same key are equal even when their raised, innate or XP values
        /// differ.
        /// </summary>
        public override bool Equals(Object obj)
        {
            CharKeyAttribute stat = obj as CharKeyAttribute;
            if ((System.Object)stat == null)
                return false;

            return this._Key == stat._Key;
        }

        /// <summary>
        /// The same reference or both null is equal, exactly one null is unequal, and otherwise
        /// Equals compares keys.
        /// </summary>
        public static bool operator ==(
            CharKeyAttribute lhs,
            CharKeyAttribute rhs)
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

        public static bool operator !=(CharKeyAttribute lhs, CharKeyAttribute rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Tags 3006 to 3009 identify these fields in stored data. Renumbering them would stop
        /// previously written data from mapping back to the same properties.
        /// </summary>
        [ProtoMember(3006)]
        public int Key { get { return _Key; } set { _Key = value; } }

        [ProtoMember(3007)]
        public int Raised { get { return _Raised; } set { _Raised = value; } }

        [ProtoMember(3008)]
        public int Innate { get { return _Innate; } set { _Innate = value; } }

        [ProtoMember(3009)]
        public long XP { get { return _XP; } set { _XP = value; } }
        /// <summary>
        /// Kept in memory only and never serialized.
        /// </summary>
        [ProtoIgnore]
        public int Current { get { return _Current; } set { _Current = value; } }

        internal CharKeyAttribute(int key, int raised, int innate, Int64 xp, int current)
        {
            this._Key = key;
            this._Raised = raised;
            this._Innate = innate;
            this._XP = xp;
            this._Current = current;
        }

        /// <summary>
        /// Leaves Current at zero.
        /// </summary>
        internal CharKeyAttribute(int key, int raised, int innate, Int64 xp)
        {
            this._Key = key;
            this._Raised = raised;
            this._Innate = innate;
            this._XP = xp;
        }

        internal CharKeyAttribute(int key)
        {
            this._Key = key;
        }

        internal CharKeyAttribute()
        {
        }

        internal void Update(int raised, int innate, Int64 xp, int current)
        {
            _Raised = raised;
            _Innate = innate;
            _XP = xp;
            _Current = current;
        }

        /// <summary>
        /// Leaves Current as it was, so UpdateCurrent can be used for that value on its own.
        /// </summary>
        internal void Update(int raised, int innate, Int64 xp)
        {
            _Raised = raised;
            _Innate = innate;
            _XP = xp;
        }

        internal void UpdateCurrent(int current)
        {
            _Current = current;
        }
    }
    #endregion CharKeyAttribute 3000

    #region CharKeySkill
    /// <summary>
    /// Skill record identified by Key alone. Every property, including State, Bonus and Diff, is
    /// serialized.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class CharKeySkill
    {
        private int _Key = 0;
        [ProtoMember(3100)]
        public int Key { get { return _Key; } set { _Key = value; } }

        private int _Raised = 0;
        [ProtoMember(3101)]
        public int Raised { get { return _Raised; } set { _Raised = value; } }

        private int _State = 0;
        [ProtoMember(3102)]
        public int State { get { return _State; } set { _State = value; } }

        private long _XP = 0;
        [ProtoMember(3103)]
        public long XP { get { return _XP; } set { _XP = value; } }

        private int _Bonus = 0;
        [ProtoMember(3104)]
        public int Bonus { get { return _Bonus; } set { _Bonus = value; } }

        private int _Diff = 0;
        [ProtoMember(3105)]
        public int Diff { get { return _Diff; } set { _Diff = value; } }

        /// <summary>
        /// Hashes only the key, consistent with Equals below.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            hash = this._Key.GetHashCode();
            return hash;
        }

        public override bool Equals(Object obj)
        {
            CharKeySkill stat = obj as CharKeySkill;
            if ((System.Object)stat == null)
                return false;

            return this._Key == stat._Key;
        }

        public static bool operator ==(CharKeySkill lhs, CharKeySkill rhs)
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

        public static bool operator !=(CharKeySkill lhs, CharKeySkill rhs)
        {
            return !(lhs == rhs);
        }

        internal CharKeySkill()
        {
        }

        internal CharKeySkill(int key)
        {
            _Key = key;
        }

        /// <summary>
        /// Fills every field at once, for a skill seen for the first time.
        /// </summary>
        internal CharKeySkill(int key, int raised, int state, Int64 xp, int bonus, int diff)
        {
            _Key = key;
            _Raised = raised;
            _State = state;
            _XP = xp;
            _Bonus = bonus;
            _Diff = diff;
        }

        /// <summary>
        /// Replaces every value except the key, so the record's identity in any collection does not
        /// change.
        /// </summary>
        internal void Update(int raised, int state, Int64 xp, int bonus, int diff)
        {
            _Raised = raised;
            _State = state;
            _XP = xp;
            _Bonus = bonus;
            _Diff = diff;
        }

        /// <summary>
        /// Changes only State and leaves raised value, XP, bonus and difficulty untouched.
        /// </summary>
        internal void UpdateState(int state)
        {
            _State = state;
        }
    }
    #endregion CharKeySkill 3100

    #region Enchantment
    /// <summary>
    /// One active spell effect. It is built from a network message by the MessageStruct
    /// constructor, or left blank for deserialization to fill.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class Enchantment
    {
        private int _SpellId = 0;
        private int _Layer = 0;
        private int _Family = 0;
        private int _Difficulty = 0;
        private double _ElapsedTime = 0;
        private double _Duration = 0;
        private int _Caster = 0;
        private double _StartTime = 0;
        private int _Flags = 0;
        private int _Key = 0;
        private double _Value = 0;
        private int _Unknown0 = 0;
        private int _Unknown1 = 0;
        private int _Unknown2 = 0;
        private int _Unknown3 = 0;

        /// <summary>
        /// The hash sums SpellId, Layer and StartTime, the same fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            // Summing lets different combinations collide. For example, SpellId 1 with Layer 2 and
            // SpellId 2 with Layer 1 share a hash when start times match, and Equals still tells
            // them apart. Integer sums wrap on overflow.
            hash += _SpellId.GetHashCode();
            hash += _Layer.GetHashCode();
            hash += _StartTime.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Two enchantments of the same spell on different layers or start times are different
        /// entries.
        /// </summary>
        public override bool Equals(Object obj)
        {
            Enchantment stat = obj as Enchantment;
            if ((System.Object)stat == null)
                return false;

            // StartTime is compared with exact double equality, so 100.0 and 100.0000001 count as
            // different entries.
            return this._SpellId == stat._SpellId && this._Layer == stat._Layer && this._StartTime == stat._StartTime;
        }

        /// <summary>
        /// Reference identity and nulls are settled here before Equals compares spell, layer and
        /// start time.
        /// </summary>
        public static bool operator ==(Enchantment lhs, Enchantment rhs)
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

        public static bool operator !=(Enchantment lhs, Enchantment rhs)
        {
            return !(lhs == rhs);
        }


        /// <summary>
        /// Tags 3600 to 3614 identify these fields in stored data, so each tag must stay with its
        /// property.
        /// </summary>
        [ProtoMember(3600)]
        public int SpellId { get { return _SpellId; } set { _SpellId = value; } }

        [ProtoMember(3601)]
        public int Layer { get { return _Layer; } set { _Layer = value; } }

        [ProtoMember(3602)]
        public int Family { get { return _Family; } set { _Family = value; } }

        [ProtoMember(3603)]
        public int Difficulty { get { return _Difficulty; } set { _Difficulty = value; } }

        [ProtoMember(3604)]
        public double ElapsedTime { get { return _ElapsedTime; } set { _ElapsedTime = value; } }

        [ProtoMember(3605)]
        public double Duration { get { return _Duration; } set { _Duration = value; } }

        [ProtoMember(3606)]
        public int Caster { get { return _Caster; } set { _Caster = value; } }

        [ProtoMember(3607)]
        public double StartTime { get { return _StartTime; } set { _StartTime = value; } }

        [ProtoMember(3608)]
        public int Flags { get { return _Flags; } set { _Flags = value; } }

        [ProtoMember(3609)]
        public int Key { get { return _Key; } set { _Key = value; } }

        [ProtoMember(3610)]
        public double Value { get { return _Value; } set { _Value = value; } }

        [ProtoMember(3611)]
        public int Unknown0 { get { return _Unknown0; } set { _Unknown0 = value; } }

        [ProtoMember(3612)]
        public int Unknown1 { get { return _Unknown1; } set { _Unknown1 = value; } }

        [ProtoMember(3613)]
        public int Unknown2 { get { return _Unknown2; } set { _Unknown2 = value; } }

        [ProtoMember(3614)]
        public int Unknown3 { get { return _Unknown3; } set { _Unknown3 = value; } }

        internal Enchantment()
        { }

        /// <summary>
        /// Copies each field from the message by name. Each field is requested with the type
        /// declared here: double for the elapsed, duration, start and value fields, and int for the
        /// rest.
        /// </summary>
        internal Enchantment(MessageStruct enchantment)
        {
            _SpellId = enchantment.Value<int>("spell");
            _Layer = enchantment.Value<int>("layer");
            _Family = enchantment.Value<int>("family");
            _Difficulty = enchantment.Value<int>("difficulty");
            _ElapsedTime = enchantment.Value<double>("elapsedTime");
            _Duration = enchantment.Value<double>("duration");
            _Caster = enchantment.Value<int>("caster");
            _StartTime = enchantment.Value<double>("startTime");
            _Flags = enchantment.Value<int>("flags");
            _Key = enchantment.Value<int>("key");
            _Value = enchantment.Value<double>("value");
            _Unknown0 = enchantment.Value<int>("unknown0");
            _Unknown1 = enchantment.Value<int>("unknown1");
            _Unknown2 = enchantment.Value<int>("unknown2");
            _Unknown3 = enchantment.Value<int>("unknown3");
        }
    }
    #endregion Enchantment

    #region SpellComp
    /// <summary>
    /// Count of one spell component, identified by ComponentId only, so entries with the same id
    /// and different totals compare equal.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class SpellComp
    {
        private int _ComponentId = 0;
        private int _Total = 0;

        public override int GetHashCode()
        {
            int hash = 0;
            hash = this._ComponentId.GetHashCode();
            return hash;
        }

        public override bool Equals(Object obj)
        {
            SpellComp stat = obj as SpellComp;
            if ((System.Object)stat == null)
                return false;

            return this._ComponentId == stat._ComponentId;
        }

        public static bool operator ==(SpellComp lhs, SpellComp rhs)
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

        public static bool operator !=(SpellComp lhs, SpellComp rhs)
        {
            return !(lhs == rhs);
        }

        [ProtoMember(3150)]
        public int ComponentId { get { return _ComponentId; } set { _ComponentId = value; } }
        [ProtoMember(3151)]
        public int Total { get { return _Total; } set { _Total = value; } }

        internal SpellComp()
        { }

        /// <summary>
        /// Sets both the component id and its count.
        /// </summary>
        internal SpellComp(int id, int total)
        {
            _ComponentId = id;
            _Total = total;
        }
    }
    #endregion SpellComp
}
