/*
 * Names three vital keys, which use the odd numbers 1, 3 and 5.
 */
namespace AetherEnums
{
    public enum ACharVitalKeys
    {
        Health = 1,
        Stamina = 3,
        Mana = 5,
    }
}
