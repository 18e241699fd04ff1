using WinForms = System.Windows.Forms;
using Decal.Adapter.Wrappers;
using Decal.Adapter;
using ProtoBuf;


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

}
