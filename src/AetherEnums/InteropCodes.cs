/*
 * Holds two integer identifiers, one per named link.
 */
namespace AetherEnums
{
    internal class InteropCodes
    {
        internal const int NOTIFYLINK_ID = 0x35fb8;
        internal const int GOARROWLINK_ID = 0x1adbb;
    }
}
