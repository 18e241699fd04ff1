/*
 * Turns one decoded trade event message into a read-only object. The constructor reads the
 * message's "event" number, picks a TradeEvents value for it and pulls only the fields that event
 * carries, leaving the others at zero. Callers read the result through get-only properties and can
 * reach the raw message through MessageEvent.
 */
using Decal.Adapter;

namespace AetherFilter
{
    public class TradeEventArgs
    {
        private NetworkMessageEventArgs _MessageEvent;
        private AetherEnums.TradeEvents _TradeEvent;
        private int _Reason;
        private int _TraderId;
        private int _TradeeId;
        private int _ItemId;
        private int _Side;

        public NetworkMessageEventArgs MessageEvent
        {
            get
            {
                return _MessageEvent;
            }
        }

        public AetherEnums.TradeEvents TradeEvent
        {
            get
            {
                return _TradeEvent;
            }
        }

        public int Reason
        {
            get
            {
                return _Reason;
            }
        }

        public int TraderId
        {
            get
            {
                return _TraderId;
            }
        }

        public int TradeeId
        {
            get
            {
                return _TradeeId;
            }
        }

        public int ItemId
        {
            get
            {
                return _ItemId;
            }
        }

        public int TradeSide
        {
            get
            {
                return _Side;
            }
        }

        /// <summary>
        /// Leaves every field at its default: a null message, zero ids, reason and side, and the
        /// default TradeEvents value.
        /// </summary>
        internal TradeEventArgs() {}

        internal TradeEventArgs(NetworkMessageEventArgs e)
        {
            _MessageEvent = e;

            int eventType = e.Message.Value<int>("event");

            // An event number outside the eight cases matches none of them. TradeEvent then stays
            // at the enum's default value, and every id, the reason and the side stay 0.
            switch (eventType)
            {
                case 509:
                    _TradeEvent = AetherEnums.TradeEvents.OpenTrade;
                    _TraderId = e.Message.Value<int>("trader");
                    _TradeeId = e.Message.Value<int>("tradee");
                    break;

                case 511:
                    _TradeEvent = AetherEnums.TradeEvents.EndTrade;
                    _Reason = e.Message.Value<int>("reason");
                    break;

                // AddToTrade (512) carries no trader id; the item id and the side value, passed
                // through unchanged, are the only data it reads.
                case 512:
                    _TradeEvent = AetherEnums.TradeEvents.AddToTrade;
                    _ItemId = e.Message.Value<int>("item");
                    _Side = e.Message.Value<int>("side");
                    break;

                case 514:
                    _TradeEvent = AetherEnums.TradeEvents.AcceptTrade;
                    _TraderId = e.Message.Value<int>("trader");
                    break;

                case 515:
                    _TradeEvent = AetherEnums.TradeEvents.UnacceptTrade;
                    _TraderId = e.Message.Value<int>("trader");
                    break;

                case 517:
                    _TradeEvent = AetherEnums.TradeEvents.ResetTrade;
                    _TraderId = e.Message.Value<int>("trader");
                    break;

                case 519:
                    _TradeEvent = AetherEnums.TradeEvents.FailureToAdd;
                    _ItemId = e.Message.Value<int>("item");
                    _Reason = e.Message.Value<int>("reason");
                    break;

                // FailureToComplete (520) reads nothing beyond the event number, so Reason and all
                // the ids remain 0.
                case 520:
                    _TradeEvent = AetherEnums.TradeEvents.FailureToComplete;
                    break;
            }
        }
    }
}
