/*
 * Single-bit enum values, so any set of them can be OR-ed together and tested independently.
 */
namespace AetherEnums
{
    internal enum PhysicsDataFlags
    {
        Position = 0x8000,
        Model = 0x1,
        Animation = 0x2,
        Sounds = 0x800,
        EquipperAndSlot = 0x20,
        Scale = 0x80,
        Velocity = 0x4,
        Rotation = 0x10,
    }
}
