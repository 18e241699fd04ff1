namespace AetherEnums
{
    /// <summary>
    /// Numbered keys for fractional item properties, as used with KeyDouble.
    /// </summary>
    public enum ADoubleValueKeys
    {
        approachDistance = 167772168,
        SalvageWorkmanship = 167772169,
        ArmorWorkmanship = 167772169,
        Variance = 167772171,
        DamageBonus = 167772174,
        MissileDBonus = 149,
        MagicDBonus = 150,
    }
}
