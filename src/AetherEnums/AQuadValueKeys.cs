/*
 * Names integer keys for experience and luminance point values.
 */
namespace AetherEnums
{
    public enum AQuadValueKeys
    {
        TotalExperience = 1,
        UnassignedExperience = 2,
        ItemCurrentExperience = 4,
        ItemLevelExperience = 5,
        LuminancePointsCurrent = 6,
        LuminancePointsMaximum = 7,
    }
}
