/*
 * Gives each equipment slot a bit value for testing with bitwise masks; every member is a single
 * bit except Bracelet and Ring.
 */
namespace AetherEnums
{
    public enum ASlotMasks
    {

        Head        = 1,

        Shirt       = 2,
        Hands       = 32,
        Pants       = 64,
        Feet        = 256,

        BreastPlate = 512,
        Girth       = 1024,
        Pauldrons   = 2048,
        Bracers     = 4096,
        Tassets     = 8192,
        Greaves     = 16384,



        Necklace    = 32768,
        /// <summary>
        /// 131072 + 65536 sets bits 0x20000 and 0x10000, so Bracelet is 0x30000 and a mask test
        /// matches either bit.
        /// </summary>
        Bracelet    = 131072 + 65536,
        Ring        = 262144 + 524288,

        Shield      = 2097152,

        Trinket     = 67108864,


        Cloak       = 0x8000000,

        BlueAetheria  = 0x10000000,

        YellowAetheria = 0x20000000,

        RedAetheria   = 0x40000000
    }
}
