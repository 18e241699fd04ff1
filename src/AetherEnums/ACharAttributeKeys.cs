/*
 * Names the six attribute keys, numbered 1 to 6 in order.
 */
namespace AetherEnums
{
    public enum ACharAttributeKeys
    {
        Strength = 1,
        Endurance = 2,
        Quickness = 3,
        Coordination = 4,
        Focus = 5,
        Self = 6
    }
}
