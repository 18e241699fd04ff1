/*
 * Defines the small records AetherObject keeps in its sets and lists, each tagged for
 * protobuf-net. The keyed records override Equals, GetHashCode and == to compare by Key alone,
 * ObjectSpell by SpellId, so a HashSet of them holds one entry per key and a probe with the same
 * key matches whatever its value. KeyLong and KeyQuad derive from KeyBase and hide its double Val
 * with a long one, and KeyResource derives from KeyLong. ObjectDebuff, ObjectMask, txture and
 * model keep reference equality.
 */
using System;
using Decal.Adapter;
using Decal.Adapter.Wrappers;

namespace AetherFilter {    
    using ProtoBuf;

    /// <summary>
    /// Base record holding a double value; AetherObject uses it directly for BaseVals.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyBase {
        public KeyBase() {

        }

        public KeyBase(int InKey, double InValue) {
            Key = InKey;
            Val = InValue;
        }

        [ProtoMember(4005)]
        public double Val {
            get { return _Val; }
            set { _Val = value; }
        }

        [ProtoMember(4006)]
        public int Key { get; set; }

        /// <summary>
        /// The hash is Key's hash alone, consistent with Equals comparing Key only.
        /// </summary>
        public override int GetHashCode() {
            int hash = 0;
            hash += Key.GetHashCode();
            return hash;
        }
        /// <summary>
        /// Uses as KeyBase, so a KeyLong, KeyQuad or KeyResource with the same Key also compares
        /// equal to a KeyBase or to each other.
        /// </summary>
        public override bool Equals(object obj) {
            KeyBase that = obj as KeyBase;
            if (that == null) { return false; }
            return this.Key == that.Key;
        }

        /// <summary>
        /// Reference equality first, so two nulls are equal and one null is not, before Equals
        /// runs.
        /// </summary>
        public static bool operator ==(KeyBase lhs, KeyBase rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyBase lhs, KeyBase rhs) {
            return !(lhs == rhs);
        }

        private double _Val = default(double);
    }

    /// <summary>
    /// Reuses KeyBase's Key and equality but declares its own long Val with new. The two Val fields
    /// are separate storage: code that sees a KeyLong as a KeyBase reads the base double, which
    /// stays 0 because these constructors set only the long.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyLong : KeyBase {
        public KeyLong() {
        }

        public KeyLong(int _key, long _value) {
            Key = _key;
            Val = _value;
        }

        [ProtoMember(4015)]
        new public long Val {
            get { return _Val; }
            set { _Val = value; }
        }

        private long _Val = default(long);
    }

    /// <summary>
    /// Separate type for resource entries; it adds only its name and constructors to KeyLong.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyResource : KeyLong {
        public KeyResource() { }

        public KeyResource(int _key, long _value) : base(_key, _value) { }
    }

    /// <summary>
    /// Key/bool record with key-only equality, so BoolVals holds one entry per key.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyBool {
        public KeyBool() {

        }

        public KeyBool(Int32 _key, bool _value) {
            Key = _key;
            Val = _value;
        }

        public override int GetHashCode() {
            int hash = 0;
            hash += Key.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj) {
            KeyBool that = obj as KeyBool;
            if (that == null) { return false; }
            return this.Key == that.Key;
        }

        public static bool operator ==(KeyBool lhs, KeyBool rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyBool lhs, KeyBool rhs) {
            return !(lhs == rhs);
        }

        [ProtoMember(4024)]
        public bool Val {
            get { return _Val; }
            set { _Val = value; }
        }

        [ProtoMember(4025)]
        public int Key { get; set; }

        private bool _Val = default(bool);
    }

    /// <summary>
    /// Same pattern with a double value, used for DoubleVals.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyDouble {
        public KeyDouble() { }

        public KeyDouble(Int32 _key, double _value) {
            Key = _key;
            Val = _value;
        }

        public override int GetHashCode() {
            int hash = 0;
            hash += Key.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj) {
            KeyDouble that = obj as KeyDouble;
            if (that == null) { return false; }
            return this.Key == that.Key;
        }

        public static bool operator ==(KeyDouble lhs, KeyDouble rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyDouble lhs, KeyDouble rhs) {
            return !(lhs == rhs);
        }

        [ProtoMember(4034)]
        public double Val {
            get { return _Val; }
            set { _Val = value; }
        }

        [ProtoMember(4035)]
        public int Key { get; set; }

        private double _Val = default(double);
    }

    /// <summary>
    /// Same pattern with a string value; _Val starts null.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyString {
        public KeyString() { }

        public KeyString(Int32 _key, string _value) {
            Key = _key;
            Val = _value;
        }

        public override int GetHashCode() {
            int hash = 0;
            hash += Key.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj) {
            KeyString that = obj as KeyString;
            if (that == null) { return false; }
            return this.Key == that.Key;
        }

        public static bool operator ==(KeyString lhs, KeyString rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyString lhs, KeyString rhs) {
            return !(lhs == rhs);
        }

        [ProtoMember(4044)]
        public string Val {
            get { return _Val; }
            set { _Val = value; }
        }

        [ProtoMember(4045)]
        public int Key { get; set; }

        private string _Val;
    }

    /// <summary>
    /// Like KeyLong, it hides KeyBase's double Val with a long of its own and inherits key-only
    /// equality.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyQuad : KeyBase {
        public KeyQuad() { }

        public KeyQuad(Int32 _key, long _value) {
            Key = _key;
            Val = _value;
        }

        [ProtoMember(4055)]
        new public long Val {
            get { return _Val; }
            set { _Val = value; }
        }

        private long _Val = default(long);
    }

    /// <summary>
    /// Vital record with separate Base and Current numbers; AetherObject stores the max as Base for
    /// health, stamina and mana, and the same figure in both for new attribute entries.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class KeyVital {
        public KeyVital() { }

        public KeyVital(Int32 _key, Int32 _base, Int32 _current) {
            Key = _key;
            Base = _base;
            Current = _current;
        }
        public override int GetHashCode() {
            int hash = 0;
            hash += Key.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj) {
            KeyVital that = obj as KeyVital;
            if (that == null) { return false; }
            return this.Key == that.Key;
        }

        public static bool operator ==(KeyVital lhs, KeyVital rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(KeyVital lhs, KeyVital rhs) {
            return !(lhs == rhs);
        }

        [ProtoMember(4064)]
        public int Base {
            get { return _Base; }
            set { _Base = value; }
        }

        [ProtoMember(4065)]
        public int Current {
            get { return _Current; }
            set { _Current = value; }
        }

        [ProtoMember(4066)]
        public int Key { get; set; }

        private int _Base = default(int);
        private int _Current = default(int);
    }

    [ProtoContract(UseProtoMembersOnly = true)]
    public class ObjectSpell {

        public ObjectSpell() { }

        public ObjectSpell(Int32 _spellid, Int32 _spellflags) {
            SpellId = _spellid;
            Flags = _spellflags;
        }

        /// <summary>
        /// Hash and equality use SpellId only, so Flags can change without affecting set
        /// membership.
        /// </summary>
        public override int GetHashCode() {
            int hash = 0;
            hash += SpellId.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj) {
            ObjectSpell that = obj as ObjectSpell;
            if (that == null) { return false; }
            return this.SpellId == that.SpellId;
        }

        public static bool operator ==(ObjectSpell lhs, ObjectSpell rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(ObjectSpell lhs, ObjectSpell rhs) {
            return !(lhs == rhs);
        }

        [ProtoMember(4075)]
        public int Flags {
            get { return _Flags; }
            set { _Flags = value; }
        }

        [ProtoMember(4076)]
        public int SpellId { get; set; }

        private int _Flags = default(int);
    }

    /// <summary>
    /// Debuff timer with no custom equality; AetherObject matches entries by DebuffId in its list
    /// searches.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class ObjectDebuff {

        public ObjectDebuff() { }

        public ObjectDebuff(Int32 _spellid, Double _duration) {
            DebuffId = _spellid;
            SecondsRemaining = _duration;
        }

        [ProtoMember(4085)]
        public int DebuffId { get; set; }

        [ProtoMember(4086)]
        public double SecondsRemaining {
            get { return _SecondsRemaining; }
            set { _SecondsRemaining = value; }
        }

        private double _SecondsRemaining = default(double);
    }

    /// <summary>
    /// There is no parameterless constructor, so protobuf-net skips the constructor on load.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ObjectMask {

        /// <summary>
        /// The int is cast straight to ObjectMaskSlot, and the second argument is stored in
        /// HasMask.
        /// </summary>
        public ObjectMask(Int32 _mask, Boolean _skip) {
            Slot = (ObjectMaskSlot)_mask;
            HasMask = _skip;
        }

        [ProtoMember(4095)]
        public ObjectMaskSlot Slot { get; set; }
        [ProtoMember(4096)]
        public Boolean HasMask { get; set; }

    }

    /// <summary>
    /// Texture swap record: slot index plus old and new texture ids.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class txture {

        [ProtoMember(4105)]
        public int Index { get; set; }
        [ProtoMember(4106)]
        public int Old { get; set; }
        [ProtoMember(4107)]
        public int New { get; set; }

    }

    /// <summary>
    /// Model part record: part index plus replacement model id.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    public class model {

        [ProtoMember(4115)]
        public int Index { get; set; }
        [ProtoMember(4116)]
        public int Model { get; set; }

    }
}
