/*
 * Holds two spell-related records. ObjectSpell pairs a spell id with an integer flags value for
 * protobuf under members 2520 and 2521, and is matched by SpellId only. ObjectDebuff is not a
 * protobuf contract. It tracks one debuff's id, total duration, cast time and a remaining-seconds
 * count that callers refresh through Update.
 */
using System;
using ProtoBuf;

namespace AetherFilter
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ObjectSpell
    {
        private int _SpellId;
        private int _Flags;

        [ProtoMember(2520)]
        public int SpellId
        {
            get { return _SpellId; }
            set { _SpellId = value; }
        }
        [ProtoMember(2521)]
        public int Flags
        {
            get { return _Flags; }
            set { _Flags = value; }
        }
        /// <summary>
        /// Hashing and equality by SpellId mean that two entries for one spell with different Flags
        /// are treated as the same.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            result = SpellId.GetHashCode();
            return result;
        }

        public override bool Equals(Object obj)
        {
            var comp = obj as ObjectSpell;

            if (comp == null)
                return false;

            return (this.SpellId == comp.SpellId);
        }

        public static bool operator ==(ObjectSpell lhs, ObjectSpell rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ObjectSpell lhs, ObjectSpell rhs)
        {
            return !(lhs == rhs);
        }
        internal ObjectSpell(int spellid, int flags)
        {
            _SpellId = spellid;
            _Flags = flags;
        }

        /// <summary>
        /// Flags stays 0 when only the spell id is given.
        /// </summary>
        internal ObjectSpell(int spellid)
        {
            _SpellId = spellid;
        }

        internal ObjectSpell()
        {
        }
    }

    /// <summary>
    /// Debuff Object
    /// </summary>
    public class ObjectDebuff
    {
        private int _DebuffId;
        private double _SecondsRemaining;
        /// <summary>
        /// Defaults to the time the object is created; the two-argument constructor sets it again
        /// to DateTime.Now.
        /// </summary>
        private DateTime _CastTime = DateTime.Now;
        private double _Duration;

        /// <summary>
        /// ID of the Debuff
        /// </summary>
        public int DebuffId { get { return _DebuffId; } set { _DebuffId = value; } }
        /// <summary>
        /// Remaining Time on the Debuff
        /// </summary>
        public double SecondsRemaining { get { return _SecondsRemaining; } set { _SecondsRemaining = value; } }

        /// <summary>
        /// Time the Debuff was cast
        /// </summary>
        public DateTime CastTime { get { return _CastTime; } set { _CastTime = value; } }
        /// <summary>
        /// Total duration of the Debuff in seconds
        /// </summary>
        public double Duration{ get { return _Duration; } set { _Duration = value; } }
        /// <summary>
        /// duration seeds both SecondsRemaining and Duration, so a debuff made with 30 starts at 30
        /// of 30 seconds. The int widens to double on assignment.
        /// </summary>
        internal ObjectDebuff(int spellid, int duration)
        {
            DebuffId = spellid;
            SecondsRemaining = duration;
            Duration = duration;
            CastTime = DateTime.Now;
        }
        internal ObjectDebuff()
        {
        }
        /// <summary>
        /// Only SecondsRemaining changes, while Duration and CastTime keep their values. For
        /// example, Update(12) on a 30-second debuff leaves Duration 30 and SecondsRemaining 12.
        /// </summary>
        internal void Update(int sec)
        {
            SecondsRemaining = sec;
        }
    }

}
