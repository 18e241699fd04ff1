/*
 * Skill ids that the character's skill records and the stats lookups use as keys. The numbering
 * has gaps: ids not listed have no name here and print as plain numbers when cast. The tests'
 * login message uses 6, 21, 39 and 44.
 */
namespace AetherEnums
{
    /// <summary>
    /// The game's skill ids, as used with CharKeySkill.
    /// </summary>
    public enum ASkillKeyValues
    {
        /// <summary>
        /// Key 6 in the tests' skill messages, with raised and state values.
        /// </summary>
        MeleeDefense = 6,
        MissileDefense = 7,
        ArcaneLore = 14,
        MagicDefense = 15,
        ManaConversion = 16,
        ItemTinkering = 18,
        Healing = 21,
        Jump = 22,
        Lockpick = 23,
        Run = 24,
        WeaponTinkering = 28,
        ArmorTinkering = 29,
        MagicItemTinkering = 30,
        CreatureEnchantment = 31,
        ItemEnchantment = 32,
        LifeMagic = 33,
        WarMagic = 34,
        Fletching = 37,
        Alchemy = 38,
        Cooking = 39,
        TwoHandedCombat = 41,
        VoidMagic = 43,
        HeavyWeapons = 44,
        LightWeapons = 45,
        FinesseWeapons = 46,
        MissileWeapons = 47,
        Shield = 48,
        DualWield = 49,
        Recklessness = 50,
        SneakAttack = 51,
        DirtyFighting = 52,
        Summoning = 54,
    }
}
