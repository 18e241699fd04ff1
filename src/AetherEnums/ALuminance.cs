/*
 * Names integer keys for luminance entries; the values run without gaps from 0x14D to 0x158, with
 * Skill below that range and AuraOfTheWorld above it.
 */
namespace AetherEnums
{
    public enum ALuminance
    {
        Skill                   = 0x13C,
        AuraOfValor             = 0x14D,
        AuraOfProtection        = 0x14E,
        AuraOfGlory             = 0x14F,
        AuraOfTemperance        = 0x150,
        UnknownAug6             = 0x151,
        AuraOfAethericVision    = 0x152,    
        AuraOfManaFlow          = 0x153,
        UnknownAug7             = 0x154,
        UnknownAug8             = 0x155,
        AuraOfPurity            = 0x156,
        AuraOfTheCraftsman      = 0x157,
        AuraOfSpecialization    = 0x158,
        AuraOfTheWorld          = 0x16D,
    }
}
