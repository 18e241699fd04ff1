/*
 * Names the top-level network message type codes as internal int constants on a class with no
 * state or behavior. The values fall into two bands: small codes below 0x0300, and large codes
 * from 0xF619 upward. Unlike GameEvent, they are not listed in numeric order, so search for an
 * existing value before adding a new name.
 */
using Decal.Adapter;

namespace AetherEnums
{
    internal class MessageType
    {
        /// <summary>
        /// Codes are matched by exact equality, so two names sharing one number could not be told
        /// apart; within this class every value is distinct.
        /// </summary>
        internal const int AC_DESTROY_OBJECT = 0x0024;
        internal const int AC_REMOVE_OBJECT = 0xF747;
        internal const int AC_ADJUST_STACK = 0x0197;
        internal const int AC_WIELD_OBJECT = 0xF749;
        internal const int AC_SET_OBJECT_DWORD = 0x02CE;
        internal const int AC_SET_OBJECT_BOOLEAN = 0x02D2;
        internal const int AC_SET_OBJECT_STRING = 0x02D6;
        internal const int AC_SET_OBJECT_LINK = 0x02DA;
        internal const int AC_SET_OBJECT_RESOURCE = 0x02D8;
        internal const int AC_PLAYER_KILLED = 0x019E;
        internal const int AC_INDIRECT_TEXT = 0x01E0;
        internal const int AC_EMOTE_TEXT = 0x01E2;
        internal const int AC_CREATURE_MESSAGE_RANGED = 0x02BC;
        internal const int AC_LIFESTONE_MATERIALIZE = 0xF619;
        internal const int AC_END_3D_MODE = 0xF653;
        internal const int AC_SET_POSITION_AND_MOTION = 0xF748;
        internal const int AC_TOGGLE_OBJECT_VISIBILITY = 0xF74B;
        internal const int AC_ANIMATION = 0xF74C;
        internal const int AC_JUMPING = 0xF74E;
        internal const int AC_ENTER_PORTAL_MODE = 0xF751;
        internal const int AC_ENTER_GAME = 0xF7C8;
        internal const int AC_START_3D_MODE = 0xF7DF;
        internal const int AC_DAT_FILE_PATCH_LIST = 0xF7E7;
        internal const int AC_APPLY_SOUND_EFFECT = 0xF750;
        internal const int AC_SERVER_NAME = 0xF7E1;
        internal const int AC_CREATURE_MESSAGE = 0x02BB;
        internal const int AC_CREATE_OBJECT = 0xF745;
        internal const int AC_MOVE_OBJECT_INTO_INVENTORY = 0xF74A;
        internal const int AC_SERVER_MESSAGE = 0xF7E0;
        internal const int AC_TURBINE_CHAT = 0xF7DE;
        internal const int AC_APPLY_VISUALSOUND = 0xF755;
        internal const int AC_UPDATE_OBJECT = 0xF7DB;
        /// <summary>
        /// The SET_CHARACTER codes sit right next to the SET_OBJECT ones, for example
        /// AC_SET_CHARACTER_DWORD 0x02CD beside AC_SET_OBJECT_DWORD 0x02CE, so picking the wrong
        /// name when matching is off by only one.
        /// </summary>
        internal const int AC_SET_CHARACTER_DWORD = 0x02CD;
        internal const int AC_SET_CHARACTER_QWORD = 0x02CF;
        internal const int AC_SET_CHARACTER_BOOLEAN = 0x02D1;
        internal const int AC_SET_CHARACTER_LINK = 0x02D9;
        internal const int AC_SET_CHARACTER_POSITION = 0x02DB;
        internal const int AC_SET_CHARACTER_SKILL_LEVEL = 0x02DD;
        internal const int AC_SET_CHARACTER_SKILL_STATE = 0x02E1;
        internal const int AC_SET_CHARACTER_ATTRIBUTE = 0x02E3;
        internal const int AC_SET_CHARACTER_VITAL = 0x02E7;
        internal const int AC_SET_CHARACTER_CURRENT_VITAL = 0x02E9;
        internal const int AC_CHANGE_MODEL = 0xF625;
        internal const int AC_CHARACTER_CREATION_INITALIZED = 0xF643;
        internal const int AC_CHARACTER_DELETION = 0xF655;
        internal const int AC_REQUEST_LOGIN = 0xF657;
        internal const int AC_CHARACTER_LIST = 0xF658;
        internal const int AC_LOGIN_FAILURE = 0xF659;
        internal const int AC_LOGIN_CHARACTER = 0xF746;
        /// <summary>
        /// AC_GAME_EVENT and AC_GAME_ACTION are the adjacent codes 0xF7B0 and 0xF7B1. Even the
        /// largest value here, 0xF7E7 (63463), fits well within a positive int, so none of these
        /// constants needs a cast.
        /// </summary>
        internal const int AC_GAME_EVENT = 0xF7B0;
        internal const int AC_GAME_ACTION = 0xF7B1;
    }
}
