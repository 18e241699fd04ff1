namespace AetherEnums
{
    /// <summary>
    /// Numbered keys for text properties, as used with KeyString.
    /// </summary>
    public enum AStringValueKeys
    {
        Name = 1,
        PluralName = 184549376,
    }
}
