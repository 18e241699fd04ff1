namespace AetherEnums
{
    /// <summary>
    /// Character augmentation keys, read from the character's whole-number values.
    /// </summary>
    public enum AAugmentations
    {
        MasterOfTheSteelCircle = 300,
        MasterOfTheFocusedEyed = 301,
        MasterOfTheFiveFoldPath = 302,
        JackOfAllTrades = 326,
    }
}
