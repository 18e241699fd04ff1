/*
 * Enumerations shared by the filter code: the kind of window the filter reports as open, combat
 * and trade event kinds, chat text categories with their numeric codes, and internal bit masks and
 * numeric keys. Some enums are bit masks meant to be combined with bitwise OR and tested with AND,
 * while others are plain keys whose numbers must match the values they are compared against. For
 * the enums whose first member has no explicit value, that member is 0 and is therefore the
 * default of an unset field.
 */
using System;

namespace AetherEnums
{
    /// <summary>
    /// Closed is 0, so a field of this type starts as Closed until something assigns it.
    /// </summary>
    public enum WindowState
    {
        Closed,
        Container,
        Vendor,
        Trade,
        Ust
    }
    /// <summary>
    /// None is 0 and is the default for an unset value.
    /// </summary>
    public enum CombatTypes
    {
        None,
        Melee,
        Missile,
        Magic,
        Evade
    }
    /// <summary>
    /// None is 0, so a trade value that nothing has set reads as None.
    /// </summary>
    public enum TradeEvents
    {
        None,
        OpenTrade,
        EndTrade,
        AddToTrade,
        ResetTrade,
        AcceptTrade,
        UnacceptTrade,
        FailureToAdd,
        FailureToComplete
    }
    /// <summary>
    /// Values are explicit and not in numeric order, so members must be matched by value, not
    /// position. The last six are single bits: Fellowship is 1 &lt;&lt; 11 through Monarch at 1
    /// &lt;&lt; 14, then CoVassals at 1 &lt;&lt; 24 and AllegianceBroadcast at 1 &lt;&lt; 25.
    /// </summary>
    public enum ATextTypes
    {
        None = -1,
    MessageBox = 5,
    Broadcast = 0,
    PublicChat = 2,
    PrivateTell = 3,
    OutgoingTell = 4,
    MagicSpellResults = 7,
    NPCChat = 12,
    AFKMessage = 16,
    PlayerSpellcasting = 17,
    CreatureChat = 18,
    CreatureMessage = 699,
    CreatureMessageRanged = 700,
    Tell = 701,
    Status = 747,
    ParameterizedStatusMessage = 651,
    StatusMessage = 650,
    ServerMessage = 63456,
    TurbineChat = 63454,
    CastAndRecall = 23,
    YourDeath = 428,
    KillDeath = 429,
    Age = 451,
    IndirectText = 480,
    Emote = 482,
    Fellowship = 2048,
    Vassals = 4096,
    Patron = 8192,
    Monarch = 16384,
    CoVassals = 16777216,
    AllegianceBroadcast = 33554432,
    }
    /// <summary>
    /// Each attribute and vital owns one bit, 1 &lt;&lt; 0 through 1 &lt;&lt; 8, so a set can be
    /// combined, e.g. Strength | Focus = 1 + 16 = 17.
    /// </summary>
    internal enum CharAttributeFlags
    {
        Strength = 1 << 0,
        Endurance = 1 << 1,
        Quickness = 1 << 2,
        Coordination = 1 << 3,
        Focus = 1 << 4,
        Self = 1 << 5,
        Health = 1 << 6,
        Stamina = 1 << 7,
        Mana = 1 << 8
    }
    /// <summary>
    /// These are sequential keys, not bits: attribute n in this order has Base = 2n - 1 and Current
    /// = 2n, e.g. Focus is the fifth, giving BaseFocus 9 and CurrentFocus 10.
    /// </summary>
    internal enum ObjectAttribFlags
    {
        BaseStrength = 1,
        CurrentStrength = 2,
        BaseEndurance = 3,
        CurrentEndurance = 4,
        BaseQuickness = 5,
        CurrentQuickness = 6,
        BaseCoordination = 7,
        CurrentCoordination = 8,
        BaseFocus = 9,
        CurrentFocus = 10,
        BaseSelf = 11,
        CurrentSelf = 12,
        BaseHealth = 13,
        CurrentHealth = 14,
        BaseStamina = 15,
        CurrentStamina = 16,
        BaseMana = 17,
        CurrentMana = 18
    }
    internal enum ObjectIdentFlags
    {
        LongValues = 1 << 0,
        BooleanValues = 1 << 1,
        DoubleValues = 1 << 2,
        StringValues = 1 << 3,
        SpellValues = 1 << 4,
        Flags1AttributeValues = 1 << 3,
        DamageValues = 1 << 5,
        DoubleProts = 1 << 7,
        AttributeValues = 1 << 8,
        ResourceValues = 1 << 12,
        QuadValues = 1 << 13,
    }
    internal enum DecalFlags
    {
        ResourceValues = 1 << 12,
        QuadValues = 1 << 13,
        Flag1Values = 1 << 8
    }
    internal enum LinkPropertyIds
    {
        Container = 2,
        EquippedBy = 3,
        LastAttacker = 11,
        AllegianceObject = 24,
        Patron = 25,
        Monarch = 26,
        OwnedBy = 32
    }
    /// <summary>
    /// Bits 2 to 7 are left unused here, so SpellBookValues and EnchantmentValues sit at 256 and
    /// 512.
    /// </summary>
    internal enum CharVectorFlags
    {
        AttributeValues = 1 << 0,
        SkillValues = 1 << 1,
        SpellBookValues = 1 << 8,
        EnchantmentValues = 1 << 9
    }
    internal enum CharDecalFlags
    {
        LongValues = 1 << 0,
        BooleanValues = 1 << 1,
        DoubleValues = 1 << 2,
        LinkValues = 1 << 3,
        StringValues = 1 << 4,
        PositionValues = 1 << 5,
        ResourceValues = 1 << 6,
        QuadValues = 1 << 7
    }
    internal enum CharacterOptionsFlags
    {
        FillSpellComps = 1 << 3
    }
    /// <summary>
    /// Keys run consecutively from 10 to 21, one per member.
    /// </summary>
    internal enum VitalFlagsKeys
    {
        CurrentHealth = 10,
        MaxHealth = 11,
        Strenght = 12,
        Endurance = 13,
        Quickness = 14,
        Coordination = 15,
        Focus = 16,
        Self = 17,
        CurrentStamina = 18,
        CurrentMana = 19,
        MaxStamina = 20,
        MaxMana = 21
    }
    internal enum EnchantmentMaskFlags
    {
        LifeSpells = 1 << 0,
        CreatureSpells = 1 << 1,
        Vitae = 1 << 2
    }
    internal enum EnchantmentEffect
    {
        Attribute = 1,
        Vital = 1 << 1,
        Skill = 1 << 4,
        /// <summary>
        /// 0x2001 includes the Attribute bit (1) plus 0x2000, so a test with &amp; Attribute is
        /// also true for AllAttributes.
        /// </summary>
        AllAttributes = 0x2001
    }
    internal enum Ratings
    {
        Dam = 370,
        Dam_Resist = 371,
        Crit_Dam = 374,
        Crit_Dam_Resist = 375,
        Heal_Boost = 376,
        Vitality = 379
    }
}
