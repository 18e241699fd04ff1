/*
 * Names the three skill training states, numbered 1 to 3.
 */
namespace AetherEnums
{
    public enum ASkillState
    {
        Untrained = 1,
        Trained = 2,
        Specialized = 3,
    }
}
