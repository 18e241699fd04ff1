/*
 * Names game event codes as internal int constants on a class with no state or behavior. Because
 * they are constants, they can be compared directly with plain int values read from network
 * messages and used as case labels in a switch. Each code is a distinct hexadecimal literal. They
 * are listed in ascending numeric order, which makes a gap or a duplicate easy to spot when adding
 * one.
 */
namespace AetherEnums
{
    internal class GameEvent
    {
        /// <summary>
        /// Being const, each value is inlined into the code that uses it, so there is no lookup at
        /// run time and nothing to initialise.
        /// </summary>
        internal const int GE_MESSAGE_BOX = 0x0004;
        internal const int GE_LOGIN_CHARACTER = 0x0013;
        internal const int GE_ALLEGIANCE_INFO = 0x0020;
        internal const int GE_FRIENDS_LIST_UPDATE = 0x0021;
        internal const int GE_INSERT_INVENTORY_ITEM = 0x0022;
        internal const int GE_WEAR_ITEM = 0x0023;
        internal const int GE_TITLE_LIST = 0x0029;
        internal const int GE_SET_TITLE = 0x002B;
        internal const int GE_CLOSE_CONTAINER = 0x0052;
        internal const int GE_APPROACH_VENDOR = 0x0062;
        internal const int GE_FAILURE_TO_GIVE_ITEM = 0x00A0;
        internal const int GE_FELLOWSHIP_MEMBER_QUIT = 0x00A3;
        internal const int GE_FELLOWSHIP_MEMBER_DISMISSED = 0x00A4;
        internal const int GE_READ_TABLE_OF_CONTENTS = 0x00B4;
        internal const int GE_READ_PAGE = 0x00B8;
        internal const int GE_IDENTIFY_OBJECT = 0x00C9;
        internal const int GE_GROUP_CHAT = 0x0147;
        internal const int GE_SETPACK_CONTENTS = 0x0196;
        internal const int GE_DROP_FROM_INVENTORY = 0x019A;
        internal const int GE_ATTACK_COMPLETED = 0x01A7;
        internal const int GE_DELETE_SPELL_FROM_SPELLBOOK = 0x01A8;
        internal const int GE_YOUR_DEATH = 0x01AC;
        internal const int GE_KILL_DEATH_MESSAGE = 0x01AD;
        internal const int GE_INFLICT_MELEE_DAMAGE = 0x01B1;
        internal const int GE_RECEIVE_MELEE_DAMAGE = 0x01B2;
        internal const int GE_OTHER_MELEE_EVADE = 0x01B3;
        internal const int GE_SELF_MELEE_EVADE = 0x01B4;
        internal const int GE_START_MELEE_ATTACk = 0x01B8;
        internal const int GE_UPDATE_HEALTH = 0x01C0;
        internal const int GE_AGE_COMMAND_RESULT = 0x01C3;
        internal const int GE_READY_PREV_ACTION_COMPLETE = 0x01C7;
        internal const int GE_UPDATE_ALLEGIANCE_INFO = 0x01C8;
        internal const int GE_CLOSE_ASSESS_PANEL = 0x01CB;
        internal const int GE_PING_REPLY = 0x01EA;
        internal const int GE_SQUELCHED_USERS_LIST = 0x01F4;
        /// <summary>
        /// The trade codes from here through GE_FAILURE_TO_COMPLETE_TRADE equal, in decimal, the
        /// literal cases 509, 511, 512, 514, 515, 517, 519 and 520 that TradeEventArgs switches on;
        /// for example 0x01FD is 1*256 + 15*16 + 13 = 509. That switch uses literals rather than
        /// these constants, so a change to one of these numbers has to be mirrored there by hand.
        /// </summary>
        internal const int GE_ENTER_TRADE = 0x01FD;
        internal const int GE_END_TRADE = 0x01FF;
        internal const int GE_ADD_TRADE_ITEM = 0x0200;
        internal const int GE_ACCEPT_TRADE = 0x0202;
        internal const int GE_UNACCEPT_TRADE = 0x0203;
        internal const int GE_RESET_TRADE = 0x0205;
        internal const int GE_FAIULRE_TO_ADD_TRADE_ITEM = 0x0207;
        internal const int GE_FAILURE_TO_COMPLETE_TRADE = 0x0208;
        internal const int GE_DISPLAY_DWELLING_PURCHASE_MAINTENANCE_PANEL = 0x021D;
        internal const int GE_HOUSE_INFORMATION_FOR_OWNERS = 0x0225;
        internal const int GE_HOUSE_INFORMATION_FOR_NONOWNERS = 0x0226;
        internal const int GE_HOUSE_GUEST_LIST = 0x0257;
        internal const int GE_UPDATE_MANA_BAR = 0x0264;
        internal const int GE_HOUSES_AVAILABLE = 0x0271;
        internal const int GE_CONFIRMATION_PANEL = 0x0274;
        internal const int GE_CONFIRMATION_PANEL_CLOSED = 0x0276;
        internal const int GE_ALLEGIANCE_MEMBER_LOGIN_LOGOUT = 0x027A;
        internal const int GE_DISPLAY_STATUS_MESSAGE = 0x028A;
        internal const int GE_DISPLAY_PARAMETERIZED_STATUS_MESSAGE = 0x028B;
        internal const int GE_SET_TURBINE_CHAT_CHANNELS = 0x0295;
        internal const int GE_TELL = 0x02BD;
        internal const int GE_CREATE_FELLOWSHIP = 0x02BE;
        internal const int GE_DISBAND_FELLOWSHIP = 0x02BF;
        internal const int GE_ADD_FELLOWMEMBER = 0x02C0;
        internal const int GE_ADD_SPELL_TO_SPELLBOOK = 0x02C1;
        internal const int GE_ADD_CHARACTER_ENCHANTMENT = 0x02C2;
        internal const int GE_REMOVE_CHARACTER_ENCHANTMENT = 0x02C3;
        internal const int GE_REMOVE_MULTIPLE_CHARACTER_ENCHANTMENTS = 0x02C5;
        internal const int GE_SILENT_REMOVE_ALL_CHARACTER_ENCHANTMENTS = 0x02C6;
        internal const int GE_SILENT_REMOVE_CHARACTER_ENCHANTMENT = 0x02C7;
        internal const int GE_SILENT_REMOVE_MULTIPLE_CHARACTER_ENCHANTMENTS = 0x02C8;
        /// <summary>
        /// The four portal storm codes are consecutive, 0x02C9 through 0x02CC, so one range check
        /// covers them, while each still has its own name for use as a case label.
        /// </summary>
        internal const int GE_MILD_PORTAL_STORM = 0x02C9;
        internal const int GE_HEAVY_PORTAL_STORM = 0x02CA;
        internal const int GE_PORTAL_STORMED = 0x02CB;
        internal const int GE_END_PORTAL_STORM = 0x02CC;
        internal const int GE_STATUS_MESSAGE = 0x02EB;
    }
}
