/*
 * Holds integer codes for player actions such as setting options, storing, equipping, dropping,
 * giving and using items, raising or training stats, casting spells, and editing shortcuts and the
 * spell bar. As const fields, their values are copied into each caller when it is compiled.
 */
namespace AetherEnums
{
    internal class GameActions
    {
        /// <summary>
        /// The codes are not contiguous, so each one must be named individually rather than derived
        /// by counting.
        /// </summary>
        internal const int GA_SET_SINGLE_CHARACTER_OPTION = 0x5;
        internal const int GA_SET_AFK_MESSAGE = 0x10;
        internal const int GA_STORE_ITEM = 0x19;
        internal const int GA_EQUIP_ITEM = 0x1a;
        internal const int GA_DROP_ITEM = 0x1b;
        internal const int GA_USE_ITEM = 0x36;
        internal const int GA_RAISE_VITAL = 0x44;
        internal const int GA_RAISE_ATTRIBUTE = 0x45;
        internal const int GA_RAISE_SKILL = 0x46;
        internal const int GA_TRAIN_SKILL = 0x47;
        internal const int GA_CAST_SPELL = 0x48;
        internal const int GA_CAST_SPELL_ON_OBJECT = 0x4a;
        internal const int GA_MATERIALIZE = 0xa1;
        internal const int GA_GIVE_ITEM = 0xcd;
        internal const int GA_MAKE_SHORTCUT = 0x19c;
        internal const int GA_REMOVE_SHORTCUT = 0x19d;
        internal const int GA_SET_CHARACTER_OPTIONS = 0x1a1;
        internal const int GA_ADD_SPELL_TO_SPELLBAR = 0x1e3;
        internal const int GA_REMOVE_SPELL_FROM_SPELLBAR = 0x1e4;
        internal const int GA_SET_COMPONENTS = 0x224;
    }
}
