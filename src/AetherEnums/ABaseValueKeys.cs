namespace AetherEnums
{
    /// <summary>
    /// Keys under which CreateBaseValues stores each unbuffed value, as used with KeyBase.
    /// </summary>
    public enum ABaseValueKeys
    {
        ArmorLevel = 28,
        MeleeDefenseBonus = 29,
        ManaCBonus = 144,
        ElementalDamageVersusMonsters = 152,
        SlashProt = 167772160,
        PierceProt = 167772161,
        BludgeonProt = 167772162,
        AcidProt = 167772163,
        LightningProt = 167772164,
        FireProt = 167772165,
        ColdProt = 167772166,
        AttackBonus = 167772172,
        MaxDamage = 218103842,
    }
}
