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
    /// <summary>
    /// Callback signatures for reporting actions, combat, trades and processed server messages.
    /// Handlers receive the raising object as sender.
    /// </summary>
    public delegate void ActionEmpty(object sender);
    public delegate void ActionSpellCast(object sender, int SpellId, int Target);
    public delegate void ActionTarget(object sender, int Target);
    public delegate void ChangeEventEmpty(object sender);
    public delegate void ChangeEventId (object sender, int ObjectId);
    public delegate void CombatEvent(object sender, CombatEventArgs cbt);
    public delegate void EchoIdEvent(object sender, int ObjectId);
    /// <summary>
    /// Passes the network message event so a handler can read the processed message.
    /// </summary>
    public delegate void EchoMessageProcessedEvent(object sender, NetworkMessageEventArgs e);
    public delegate void EchoObjectProcessedEvent(object sender, int ObjectId, NetworkMessageEventArgs e);
    public delegate void TradeEvent(object sender, TradeEventArgs trade);

    /// <summary>
    /// The filter that Decal starts: it hands each network message to the object, position and
    /// event classes and raises the events other plug-ins read.
    /// </summary>
    [FriendlyName("AetherFilter")]
    public class CharacterFilter : FilterBase
    {
        private Dictionary<int, AetherObject> _WorldObjects = new Dictionary<int, AetherObject>();
        private Dictionary<int, PositionData> _Positions = new Dictionary<int, PositionData>();
        private WindowState _WindowState;

        public event ActionSpellCast ActionCastSpell;
        public event ChangeEventId InventoryChanged;
        public event EchoIdEvent ObjectReleased;
        public event EchoObjectProcessedEvent ObjectProcessed;
        public event EchoMessageProcessedEvent MessageProcessed;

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

        protected override void Startup()
        {
            ServerDispatch += FilterCore_ServerDispatch;
            ClientDispatch += FilterCore_ClientDispatch;
        }

        protected override void Shutdown()
        {
            ServerDispatch -= FilterCore_ServerDispatch;
            ClientDispatch -= FilterCore_ClientDispatch;
        }

        /// <summary>
        /// A message about an object the filter does not know is ignored, create and update
        /// excepted.
        /// </summary>
        private void FilterCore_ServerDispatch(object sender, NetworkMessageEventArgs e)
        {
            int objectId = 0;
            AetherObject obj;
            switch (e.Message.Type)
            {
                case MessageType.AC_CREATE_OBJECT:
                case MessageType.AC_UPDATE_OBJECT:
                    objectId = e.Message.Value<int>("object");
                    if (_WorldObjects.TryGetValue(objectId, out obj))
                        obj.Update(e);
                    else
                        _WorldObjects[objectId] = new AetherObject(e);
                    MessageStruct physics = e.Message.Struct("physics");
                    int physicsFlags = physics.Value<int>("flags");
                    if ((physicsFlags & (int)PhysicsDataFlags.Position) != 0)
                    {
                        _Positions[objectId] = new PositionData(physics.Struct("position"));
                        if ((physicsFlags & (int)PhysicsDataFlags.Velocity) != 0)
                        {
                            MessageStruct velocity = physics.Struct("velocity");
                            _Positions[objectId].Velocity(velocity.Value<float>("x"), velocity.Value<float>("y"), velocity.Value<float>("z"));
                        }
                    }
                    break;
                case MessageType.AC_SET_POSITION_AND_MOTION:
                    objectId = e.Message.Value<int>("object");
                    if (_WorldObjects.ContainsKey(objectId))
                        _Positions[objectId] = new PositionData(e.Message.Struct("position"));
                    break;
                case MessageType.AC_DESTROY_OBJECT:
                    int releasedId = e.Message.Value<int>("object");
                    if (_WorldObjects.Remove(releasedId))
                    {
                        _Positions.Remove(releasedId);
                        ObjectReleased?.Invoke(this, releasedId);
                    }
                    break;
                case MessageType.AC_ADJUST_STACK:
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
                case MessageType.AC_GAME_EVENT:
                    switch (e.Message.Value<int>("event"))
                    {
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
                            objectId = e.Message.Value<int>("item");
                            if (_WorldObjects.TryGetValue(objectId, out obj))
                            {
                                int gameEvent = e.Message.Value<int>("event");
                                if (gameEvent == GameEvent.GE_WEAR_ITEM)
                                {
                                    obj.SetEquippedSlot(e.Message.Value<int>("slot"));
                                }
                                else
                                {
                                    obj.SetContainer(gameEvent == GameEvent.GE_INSERT_INVENTORY_ITEM ? e.Message.Value<int>("container") : 0);
                                    obj.SetEquippedSlot(0);
                                }
                                InventoryChanged?.Invoke(this, objectId);
                            }
                            break;
                        case GameEvent.GE_SETPACK_CONTENTS:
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
            if (_WorldObjects.ContainsKey(objectId))
                ObjectProcessed?.Invoke(this, objectId, e);

            foreach (AetherObject worldObject in _WorldObjects.Values)
            {
                foreach (ObjectDebuff debuff in worldObject.DebuffSpells.ToList())
                {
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
            if (e.Message.Type != MessageType.AC_GAME_ACTION)
                return;
            switch (e.Message.Value<int>("action"))
            {
                case GameActions.GA_CAST_SPELL_ON_OBJECT:
                    int target = e.Message.Value<int>("target");
                    int spell = e.Message.Value<int>("spell");
                    if (_WorldObjects.TryGetValue(target, out AetherObject obj))
                        obj.ApplyDebuff(spell);
                    ActionCastSpell?.Invoke(this, spell, target);
                    break;
                case GameActions.GA_CAST_SPELL:
                    ActionCastSpell?.Invoke(this, e.Message.Value<int>("spell"), 0);
                    break;
            }
        }
    }

}
