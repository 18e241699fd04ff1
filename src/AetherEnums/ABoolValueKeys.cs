/*
 * Gives names to integer keys for boolean values, so code can refer to them by name instead of by
 * raw number.
 */
namespace AetherEnums
{
    public enum ABoolValueKeys
    {
        Open = 2,
        Locked = 3,
        HookVisibility = 24,
        UnlimitedUses = 63,
        CanBeSold = 69,
        Retained = 91,
        Ivoryable = 99,
        Dyeable = 100,
        AwayFromKeyboard = 110,
        Lockable = 201326592,
        Inscribable = 201326593,
    }
}
