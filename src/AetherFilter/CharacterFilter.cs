/*
 * Decal network filter that keeps a running model of the game world from traffic in both
 * directions. Startup hooks two handlers: the server handler keeps a dictionary of known objects
 * and their positions, creates the character stats at login and updates them afterwards, follows
 * trade, vendor, container, allegiance and friends messages, and raises events for plug-ins that
 * read the model. After each server message it raises ObjectProcessed for a known object,
 * recomputes the remaining time of every debuff on every object, and raises MessageProcessed last.
 * The client handler watches outgoing game actions, recording a debuff on the target of a targeted
 * spell and marking the window state when a Ust item is used. Character data is null until the
 * login event, and every character update before then is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinForms = System.Windows.Forms;
using Decal.Adapter.Wrappers;
using Decal.Adapter;
using ProtoBuf;
using AetherEnums;


namespace AetherFilter
{
    public delegate void ActionEmpty(object sender);
    public delegate void ActionSpellCast(object sender, int SpellId, int Target);
    public delegate void ActionTarget(object sender, int Target);
    public delegate void ChangeEventEmpty(object sender);
    public delegate void ChangeEventId (object sender, int ObjectId);
    public delegate void CombatEvent(object sender, CombatEventArgs cbt);
    public delegate void EchoIdEvent(object sender, int ObjectId);
    public delegate void EchoMessageProcessedEvent(object sender, NetworkMessageEventArgs e);
    /// <summary>
    /// Carries the object id together with the raw message, so a listener can read fields the
    /// filter does not store.
    /// </summary>
    public delegate void EchoObjectProcessedEvent(object sender, int ObjectId, NetworkMessageEventArgs e);
    public delegate void TradeEvent(object sender, TradeEventArgs trade);

    /// <summary>
    /// The filter that Decal starts: it hands each network message to the object, position and
    /// event classes and raises the events other plug-ins read.
    /// </summary>
    [FriendlyName("AetherFilter")]
    public class CharacterFilter : FilterBase
    {
        /// <summary>
        /// Keyed by object id; entries are added on create or update and removed only on destroy.
        /// </summary>
        private Dictionary<int, AetherObject> _WorldObjects = new Dictionary<int, AetherObject>();
        /// <summary>
        /// Keys are only ever added for objects in _WorldObjects and are removed with them on
        /// destroy, so within this class they stay a subset of the object keys.
        /// </summary>
        private Dictionary<int, PositionData> _Positions = new Dictionary<int, PositionData>();
        /// <summary>
        /// Starts as Closed (value 0); trade, vendor, container and Ust-use messages change it, and
        /// trade end or container close sets it back to Closed.
        /// </summary>
        private WindowState _WindowState;
        /// <summary>
        /// Null until GE_LOGIN_CHARACTER; each later character update checks for null and is
        /// skipped until then.
        /// </summary>
        private AetherStats _CharacterStats;
        /// <summary>
        /// One instance lives for the filter's lifetime; trade messages reset its contents rather
        /// than replacing it.
        /// </summary>
        private TradeStatus _TradeStatus = new TradeStatus();
        /// <summary>
        /// Replaced by a new Vendor on each approach, so it holds only the most recently approached
        /// vendor.
        /// </summary>
        private Vendor _Vendor;
        /// <summary>
        /// Null until the first allegiance info message; login and logout notices are ignored until
        /// then.
        /// </summary>
        private AllegianceInfo _Allegiance;
        private Friends _Friends;
        /// <summary>
        /// Created eagerly so CharacterList can read its list before any character list message has
        /// arrived.
        /// </summary>
        private ServerInfoClass _ServerInfo = new ServerInfoClass();

        /// <summary>
        /// The target argument is 0 for a spell cast without a target object.
        /// </summary>
        public event ActionSpellCast ActionCastSpell;
        public event ActionTarget ActionUseItem;
        public event ActionEmpty ActionMaterialize;
        public event ChangeEventEmpty CharacterChanged;
        public event EchoText TextMessage;
        public event CombatEvent CombatMessage;
        public event TradeEvent TradeMessage;
        public event ChangeEventId InventoryChanged;
        /// <summary>
        /// Raised only when a destroy message removes an id that was known.
        /// </summary>
        public event EchoIdEvent ObjectReleased;
        public event EchoObjectProcessedEvent ObjectProcessed;
        /// <summary>
        /// Raised at the end of every server message, after the debuff timers have been refreshed.
        /// </summary>
        public event EchoMessageProcessedEvent MessageProcessed;

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later updates and any change
        /// they make alters the filter's own state.
        /// </summary>
        public Dictionary<int, AetherObject> WorldObjects
        {
            get { return _WorldObjects; }
        }

        public Dictionary<int, PositionData> Positions
        {
            get { return _Positions; }
        }

        public WindowState WindowState
        {
            get { return _WindowState; }
        }

        public AetherStats CharacterStats
        {
            get { return _CharacterStats; }
        }

        public TradeStatus TradeStatus
        {
            get { return _TradeStatus; }
        }

        public Vendor Vendor
        {
            get { return _Vendor; }
        }

        public AllegianceInfo Allegiance
        {
            get { return _Allegiance; }
        }

        public Friends Friends
        {
            get { return _Friends; }
        }

        /// <summary>
        /// The list is cleared and refilled on each character list message.
        /// </summary>
        public List<Characters> CharacterList
        {
            get { return _ServerInfo.ServerCharacterList; }
        }

        /// <summary>
        /// Until these handlers are attached, no message updates any state, so every property keeps
        /// its initial value.
        /// </summary>
        protected override void Startup()
        {
            ServerDispatch += FilterCore_ServerDispatch;
            ClientDispatch += FilterCore_ClientDispatch;
        }

        protected override void Shutdown()
        {
            // Removes exactly the handlers added in Startup, so no message reaches the filter
            // after shutdown.
            ServerDispatch -= FilterCore_ServerDispatch;
            ClientDispatch -= FilterCore_ClientDispatch;
        }

        /// <summary>
        /// A message about an object the filter does not know is ignored, create and update
        /// excepted; so is a message about the character before its login.
        /// </summary>
        private void FilterCore_ServerDispatch(object sender, NetworkMessageEventArgs e)
        {
            // Stays 0 for messages that name no object (text, trade, character updates), so the
            // ObjectProcessed check at the end fires only for id-bearing branches.
            int objectId = 0;
            AetherObject obj;
            switch (e.Message.Type)
            {
                case MessageType.AC_CREATE_OBJECT:
                case MessageType.AC_UPDATE_OBJECT:
                    // A known object is updated in place so references held by listeners stay
                    // valid; an unknown one is created from the same message.
                    objectId = e.Message.Value<int>("object");
                    if (_WorldObjects.TryGetValue(objectId, out obj))
                        obj.Update(e);
                    else
                        _WorldObjects[objectId] = new AetherObject(e);
                    // The physics block is read for every create and update, whether the object
                    // was new or already known.
                    MessageStruct physics = e.Message.Struct("physics");
                    int physicsFlags = physics.Value<int>("flags");
                    if ((physicsFlags & (int)PhysicsDataFlags.Position) != 0)
                    {
                        // A new PositionData replaces the old one each time, so velocity from an
                        // earlier message is not carried over; it is set only when the Velocity
                        // bit is also present.
                        _Positions[objectId] = new PositionData(physics.Struct("position"));
                        if ((physicsFlags & (int)PhysicsDataFlags.Velocity) != 0)
                        {
                            MessageStruct velocity = physics.Struct("velocity");
                            _Positions[objectId].Velocity(velocity.Value<float>("x"), velocity.Value<float>("y"), velocity.Value<float>("z"));
                        }
                    }
                    break;
                // Positions for objects never created are dropped, which keeps position keys
                // matched to known objects. No velocity is set on this path.
                case MessageType.AC_SET_POSITION_AND_MOTION:
                    objectId = e.Message.Value<int>("object");
                    if (_WorldObjects.ContainsKey(objectId))
                        _Positions[objectId] = new PositionData(e.Message.Struct("position"));
                    break;
                case MessageType.AC_DESTROY_OBJECT:
                    // A separate variable leaves objectId at 0, so the removed object does not
                    // also get an ObjectProcessed event.
                    int releasedId = e.Message.Value<int>("object");
                    // Remove returns false for an unknown id, so the position removal and the
                    // release event happen only for objects that existed.
                    if (_WorldObjects.Remove(releasedId))
                    {
                        _Positions.Remove(releasedId);
                        ObjectReleased?.Invoke(this, releasedId);
                    }
                    break;
                case MessageType.AC_ADJUST_STACK:
                    // This message names the object in its "item" field, not "object".
                    objectId = e.Message.Value<int>("item");
                    if (_WorldObjects.TryGetValue(objectId, out obj))
                        obj.SetStack(e);
                    break;
                case MessageType.AC_SET_OBJECT_DWORD:
                case MessageType.AC_SET_OBJECT_BOOLEAN:
                case MessageType.AC_SET_OBJECT_STRING:
                case MessageType.AC_SET_OBJECT_RESOURCE:
                case MessageType.AC_SET_OBJECT_LINK:
                    objectId = e.Message.Value<int>("object");
                    if (_WorldObjects.TryGetValue(objectId, out obj))
                        obj.Set(e);
                    break;
                case MessageType.AC_SET_CHARACTER_DWORD:
                case MessageType.AC_SET_CHARACTER_QWORD:
                case MessageType.AC_SET_CHARACTER_BOOLEAN:
                case MessageType.AC_SET_CHARACTER_LINK:
                case MessageType.AC_SET_CHARACTER_SKILL_LEVEL:
                case MessageType.AC_SET_CHARACTER_SKILL_STATE:
                case MessageType.AC_SET_CHARACTER_ATTRIBUTE:
                case MessageType.AC_SET_CHARACTER_VITAL:
                case MessageType.AC_SET_CHARACTER_CURRENT_VITAL:
                    // Character updates that arrive before login are discarded rather than queued.
                    if (_CharacterStats != null)
                    {
                        _CharacterStats.Set(e);
                        CharacterChanged?.Invoke(this);
                    }
                    break;
                case MessageType.AC_INDIRECT_TEXT:
                case MessageType.AC_EMOTE_TEXT:
                case MessageType.AC_CREATURE_MESSAGE:
                case MessageType.AC_CREATURE_MESSAGE_RANGED:
                case MessageType.AC_TURBINE_CHAT:
                case MessageType.AC_SERVER_MESSAGE:
                    TextMessage?.Invoke(this, new TextEventArgs(e));
                    break;
                case MessageType.AC_CHARACTER_LIST:
                    // Clearing first makes the list match only the latest message; a message with
                    // a count of 0 leaves it empty.
                    _ServerInfo.ClearCharacters();
                    MessageStruct characters = e.Message.Struct("characters");
                    // Entry i of the characters struct is read for each i below characterCount;
                    // the count is read again on each loop pass.
                    for (int i = 0; i < e.Message.Value<int>("characterCount"); i++)
                    {
                        _ServerInfo.ServerCharacterList.Add(new Characters(characters.Struct(i).Value<int>("character"), characters.Struct(i).Value<string>("name")));
                    }
                    break;
                case MessageType.AC_GAME_EVENT:
                    switch (e.Message.Value<int>("event"))
                    {
                        case GameEvent.GE_LOGIN_CHARACTER:
                            // Each login builds a fresh stats object, so nothing from a previous
                            // character remains.
                            _CharacterStats = new AetherStats(e);
                            CharacterChanged?.Invoke(this);
                            break;
                        case GameEvent.GE_TITLE_LIST:
                        case GameEvent.GE_SET_TITLE:
                        case GameEvent.GE_ADD_CHARACTER_ENCHANTMENT:
                        case GameEvent.GE_REMOVE_CHARACTER_ENCHANTMENT:
                        case GameEvent.GE_REMOVE_MULTIPLE_CHARACTER_ENCHANTMENTS:
                        case GameEvent.GE_SILENT_REMOVE_ALL_CHARACTER_ENCHANTMENTS:
                        case GameEvent.GE_SILENT_REMOVE_CHARACTER_ENCHANTMENT:
                        case GameEvent.GE_SILENT_REMOVE_MULTIPLE_CHARACTER_ENCHANTMENTS:
                            if (_CharacterStats != null)
                            {
                                _CharacterStats.Set(e);
                                CharacterChanged?.Invoke(this);
                            }
                            break;
                        case GameEvent.GE_ADD_SPELL_TO_SPELLBOOK:
                            if (_CharacterStats != null)
                            {
                                _CharacterStats.SpellBookAdd(e);
                                CharacterChanged?.Invoke(this);
                            }
                            break;
                        case GameEvent.GE_DELETE_SPELL_FROM_SPELLBOOK:
                            if (_CharacterStats != null)
                            {
                                _CharacterStats.SpellBookDelete(e);
                                CharacterChanged?.Invoke(this);
                            }
                            break;
                        case GameEvent.GE_MESSAGE_BOX:
                        case GameEvent.GE_GROUP_CHAT:
                        case GameEvent.GE_YOUR_DEATH:
                        case GameEvent.GE_KILL_DEATH_MESSAGE:
                        case GameEvent.GE_STATUS_MESSAGE:
                        case GameEvent.GE_AGE_COMMAND_RESULT:
                        case GameEvent.GE_DISPLAY_STATUS_MESSAGE:
                        case GameEvent.GE_DISPLAY_PARAMETERIZED_STATUS_MESSAGE:
                        case GameEvent.GE_TELL:
                            TextMessage?.Invoke(this, new TextEventArgs(e));
                            break;
                        case GameEvent.GE_ATTACK_COMPLETED:
                        case GameEvent.GE_INFLICT_MELEE_DAMAGE:
                        case GameEvent.GE_RECEIVE_MELEE_DAMAGE:
                        case GameEvent.GE_OTHER_MELEE_EVADE:
                        case GameEvent.GE_SELF_MELEE_EVADE:
                        case GameEvent.GE_START_MELEE_ATTACk:
                            CombatMessage?.Invoke(this, new CombatEventArgs(e));
                            break;
                        case GameEvent.GE_ENTER_TRADE:
                        case GameEvent.GE_END_TRADE:
                        case GameEvent.GE_ADD_TRADE_ITEM:
                        case GameEvent.GE_ACCEPT_TRADE:
                        case GameEvent.GE_UNACCEPT_TRADE:
                        case GameEvent.GE_RESET_TRADE:
                        case GameEvent.GE_FAIULRE_TO_ADD_TRADE_ITEM:
                        case GameEvent.GE_FAILURE_TO_COMPLETE_TRADE:
                            // Every trade event is parsed once here; the inner switch updates the
                            // stored trade state, and the event is raised afterwards for all of
                            // them.
                            TradeEventArgs trade = new TradeEventArgs(e);
                            switch (trade.TradeEvent)
                            {
                                // Slot 1 takes the trader id and slot 2 the tradee id; lists and
                                // accept flags are cleared so nothing from an earlier trade
                                // carries over.
                                case TradeEvents.OpenTrade:
                                    _TradeStatus.SetInTrade(true);
                                    _TradeStatus.SetTrader(1, trade.TraderId);
                                    _TradeStatus.SetTrader(2, trade.TradeeId);
                                    _TradeStatus.ResetTradeLists();
                                    _TradeStatus.ResetAccepted();
                                    _WindowState = WindowState.Trade;
                                    break;
                                case TradeEvents.AddToTrade:
                                    // Items that the filter has no object for are not added to the
                                    // trade window, although the trade event is still raised.
                                    if (_WorldObjects.TryGetValue(trade.ItemId, out obj))
                                        _TradeStatus.AddToTradeWindow(trade.TradeSide, obj);
                                    break;
                                case TradeEvents.AcceptTrade:
                                case TradeEvents.UnacceptTrade:
                                    // One case handles both: the flag for that trader becomes true
                                    // on AcceptTrade and false on UnacceptTrade.
                                    _TradeStatus.SetAccept(trade.TraderId, trade.TradeEvent == TradeEvents.AcceptTrade);
                                    break;
                                case TradeEvents.ResetTrade:
                                    _TradeStatus.ResetTradeLists();
                                    _TradeStatus.ResetAccepted();
                                    break;
                                // Clears every part of the trade state and closes the window.
                                // FailureToAdd and FailureToComplete have no case, so they change
                                // nothing and only raise the event.
                                case TradeEvents.EndTrade:
                                    _TradeStatus.SetInTrade(false);
                                    _TradeStatus.ResetTraders();
                                    _TradeStatus.ResetTradeLists();
                                    _TradeStatus.ResetAccepted();
                                    _WindowState = WindowState.Closed;
                                    break;
                            }
                            TradeMessage?.Invoke(this, trade);
                            break;
                        case GameEvent.GE_APPROACH_VENDOR:
                            _Vendor = new Vendor(e);
                            _WindowState = WindowState.Vendor;
                            break;
                        case GameEvent.GE_ALLEGIANCE_INFO:
                            _Allegiance = new AllegianceInfo(e);
                            break;
                        case GameEvent.GE_ALLEGIANCE_MEMBER_LOGIN_LOGOUT:
                            _Allegiance?.LoginLogout(e);
                            break;
                        case GameEvent.GE_FRIENDS_LIST_UPDATE:
                            // Type 0 replaces the whole list; any other type updates the existing
                            // list, creating an empty one first if no full list has arrived.
                            if (e.Message.Value<int>("type") == 0)
                                _Friends = new Friends(e);
                            else
                                (_Friends ?? (_Friends = new Friends())).UpdateFriends(e);
                            break;
                        case GameEvent.GE_IDENTIFY_OBJECT:
                            objectId = e.Message.Value<int>("object");
                            if (_WorldObjects.TryGetValue(objectId, out obj))
                                obj.Identify(e);
                            break;
                        case GameEvent.GE_UPDATE_HEALTH:
                        case GameEvent.GE_UPDATE_MANA_BAR:
                            objectId = e.Message.Value<int>("object");
                            if (_WorldObjects.TryGetValue(objectId, out obj))
                                obj.Set(e);
                            break;
                        case GameEvent.GE_INSERT_INVENTORY_ITEM:
                        case GameEvent.GE_WEAR_ITEM:
                        case GameEvent.GE_DROP_FROM_INVENTORY:
                            // The item is named in "item"; unknown items change nothing and raise
                            // no InventoryChanged event.
                            objectId = e.Message.Value<int>("item");
                            if (_WorldObjects.TryGetValue(objectId, out obj))
                            {
                                int gameEvent = e.Message.Value<int>("event");
                                // Wearing sets only the slot and keeps the current container.
                                // Insert sets the container from the message and clears the slot;
                                // drop sets container 0 and clears the slot.
                                if (gameEvent == GameEvent.GE_WEAR_ITEM)
                                {
                                    obj.SetEquippedSlot(e.Message.Value<int>("slot"));
                                }
                                else
                                {
                                    obj.SetContainer(gameEvent == GameEvent.GE_INSERT_INVENTORY_ITEM ? e.Message.Value<int>("container") : 0);
                                    obj.SetEquippedSlot(0);
                                }
                                // Raised after the container and slot are updated, so listeners
                                // read the new values.
                                InventoryChanged?.Invoke(this, objectId);
                            }
                            break;
                        case GameEvent.GE_SETPACK_CONTENTS:
                            // Every known item listed is moved into this container; unknown item
                            // ids are skipped, and the window state changes even when none are
                            // known.
                            int container = e.Message.Value<int>("container");
                            MessageStruct items = e.Message.Struct("items");
                            for (int i = 0; i < e.Message.Value<int>("itemCount"); i++)
                            {
                                if (_WorldObjects.TryGetValue(items.Struct(i).Value<int>("item"), out obj))
                                    obj.SetContainer(container);
                            }
                            _WindowState = WindowState.Container;
                            break;
                        case GameEvent.GE_CLOSE_CONTAINER:
                            _WindowState = WindowState.Closed;
                            break;
                    }
                    break;
            }
            // For known objects this fires after the object's state has been changed by the
            // message.
            if (_WorldObjects.ContainsKey(objectId))
                ObjectProcessed?.Invoke(this, objectId, e);

            // Runs on every server message of any type, so debuff times are refreshed only as
            // often as messages arrive.
            foreach (AetherObject worldObject in _WorldObjects.Values)
            {
                // Enumerates a snapshot from ToList, so RemoveDebuff inside the loop does not
                // change the sequence being enumerated.
                foreach (ObjectDebuff debuff in worldObject.DebuffSpells.ToList())
                {
                    // Duration is taken as seconds. Example: Duration 30 cast 12.5 s ago gives
                    // 17.5, which is stored; at 30 s or more the result is 0 or less and the
                    // debuff is removed.
                    double remaining = debuff.Duration - (DateTime.Now - debuff.CastTime).TotalSeconds;
                    if (remaining <= 0)
                        worldObject.RemoveDebuff(debuff.DebuffId);
                    else
                        worldObject.UpdateDebuff(debuff.DebuffId, remaining);
                }
            }
            MessageProcessed?.Invoke(this, e);
        }

        private void FilterCore_ClientDispatch(object sender, NetworkMessageEventArgs e)
        {
            // Only game actions are looked at; every other outgoing message is ignored.
            if (e.Message.Type != MessageType.AC_GAME_ACTION)
                return;
            switch (e.Message.Value<int>("action"))
            {
                case GameActions.GA_CAST_SPELL_ON_OBJECT:
                    int target = e.Message.Value<int>("target");
                    int spell = e.Message.Value<int>("spell");
                    // The debuff is recorded only on a known target, but the cast event is raised
                    // for any target id.
                    if (_WorldObjects.TryGetValue(target, out AetherObject obj))
                        obj.ApplyDebuff(spell);
                    ActionCastSpell?.Invoke(this, spell, target);
                    break;
                case GameActions.GA_CAST_SPELL:
                    // Untargeted casts report target 0 and record no debuff.
                    ActionCastSpell?.Invoke(this, e.Message.Value<int>("spell"), 0);
                    break;
                case GameActions.GA_SET_AFK_MESSAGE:
                    TextMessage?.Invoke(this, new TextEventArgs(e));
                    break;
                case GameActions.GA_SET_CHARACTER_OPTIONS:
                    if (_CharacterStats != null)
                    {
                        _CharacterStats.Set(e);
                        CharacterChanged?.Invoke(this);
                    }
                    break;
                case GameActions.GA_USE_ITEM:
                    // The event is raised for every used id, but only a known object of class Ust
                    // switches the window state.
                    int used = e.Message.Value<int>("object");
                    if (_WorldObjects.TryGetValue(used, out AetherObject item) && item.ObjectClass == AObjectClass.Ust)
                        _WindowState = WindowState.Ust;
                    ActionUseItem?.Invoke(this, used);
                    break;
                case GameActions.GA_MATERIALIZE:
                    ActionMaterialize?.Invoke(this);
                    break;
            }
        }
    }

}
