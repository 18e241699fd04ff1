/*
 * Flattens a Decal network message into one text event: the constructor switches on the message
 * type, and for some types on a nested event, action or channel value, copying only the fields
 * that message carries. Fields it does not set stay at their defaults, empty strings and zeros.
 * AtextType comes from the message type number, from the message's own type field, or from the
 * nested event or action number, each cast to ATextTypes. EchoText is the handler signature for
 * raising these arguments.
 */
using Decal.Adapter;
using AetherEnums;

namespace AetherFilter
{
    public delegate void EchoText(object sender, TextEventArgs e);

    public class TextEventArgs
    {
        private ATextTypes _AtextType;
        public ATextTypes AtextType
        {
            get { return _AtextType; }
        }

        private int _ChatMessageType;
        public int ChatMessageType
        {
            get { return _ChatMessageType; }
        }

        private string _Text = string.Empty;
        public string Text
        {
            get { return _Text; }
        }

        private int _SenderId;
        public int SenderId
        {
            get { return _SenderId; }
        }

        private string _SenderName = string.Empty;
        public string SenderName
        {
            get { return _SenderName; }
        }

        private NetworkMessageEventArgs _NetworkMessage;
        public NetworkMessageEventArgs NetworkMessage
        {
            get { return _NetworkMessage; }
        }

        private float _Range;
        public float Range
        {
            get { return _Range; }
        }

        private int _StatusMessageType;
        public int StatusMessageType
        {
            get { return _StatusMessageType; }
        }

        private int _Channel;
        public int Channel
        {
            get { return _Channel; }
        }

        /// <summary>
        /// Leaves every field at its default, including a null NetworkMessage.
        /// </summary>
        internal TextEventArgs()
        {
        }

        internal TextEventArgs(NetworkMessageEventArgs e)
        {
            // Stored first so that even messages the switch skips or returns from early still
            // expose the raw message to handlers.
            _NetworkMessage = e;

            switch (e.Message.Type)
            {
                // Types 480 and 482 share one branch, and the message type number itself becomes
                // AtextType.
                case 480:

                case 482:

                    _AtextType = (ATextTypes)e.Message.Type;
                    _Text = e.Message.Value<string>("text");
                    _SenderId = e.Message.Value<int>("sender");
                    _SenderName = e.Message.Value<string>("senderName");
                    break;

                case 699:

                    // Here the kind is read from the message's type field rather than from the
                    // message type.
                    _AtextType = (ATextTypes)e.Message.Value<int>("type");
                    _Text = e.Message.Value<string>("text");
                    _SenderId = e.Message.Value<int>("sender");
                    _SenderName = e.Message.Value<string>("senderName");
                    break;

                case 700:
                    _AtextType = (ATextTypes)e.Message.Value<int>("type");
                    _Text = e.Message.Value<string>("text");
                    _SenderId = e.Message.Value<int>("sender");
                    _SenderName = e.Message.Value<string>("senderName");
                    // Only type 700 carries a range value; elsewhere Range stays 0.
                    _Range = e.Message.Value<float>("range");
                    break;

                case 63408:
                    int _Event = e.Message.Value<int>("event");
                    // Events not listed below leave AtextType at the zero value and Text empty.
                    switch (_Event)
                    {
                        case 4:

                            // Event 4 uses a fixed kind instead of a value from the message.
                            _AtextType = ATextTypes.MessageBox;
                            _Text = e.Message.Value<string>("text");
                            break;

                        case 327:

                            _AtextType = (ATextTypes)e.Message.Value<int>("type");
                            _SenderName = e.Message.Value<string>("senderName");
                            _Text = e.Message.Value<string>("text");
                            break;

                        case 429:

                        case 428:

                        case 747:

                            _AtextType = (ATextTypes)_Event;
                            _Text = e.Message.Value<string>("text");
                            break;

                        case 451:

                            _AtextType = (ATextTypes)_Event;
                            // For event 451, Text holds the age field rather than a text field.
                            _Text = e.Message.Value<string>("age");
                            break;

                        case 650:

                            _AtextType = (ATextTypes)_Event;
                            // Event 650 carries no text, only the status message type.
                            _StatusMessageType = e.Message.Value<int>("type");
                            break;

                        case 651:

                            _AtextType = (ATextTypes)_Event;
                            _StatusMessageType = e.Message.Value<int>("type");
                            _Text = e.Message.Value<string>("text");
                            break;

                        case 701:

                            _AtextType = (ATextTypes)_Event;
                            _Text = e.Message.Value<string>("text");
                            _SenderName = e.Message.Value<string>("senderName");
                            _SenderId = e.Message.Value<int>("sender");
                            _ChatMessageType = e.Message.Value<int>("type");
                            break;
                    }
                    break;

                case 63409:

                    var _Action = e.Message.Value<int>("action");

                    // Only action 0x10 is handled; any other action returns with just
                    // NetworkMessage set, and for 0x10 AtextType becomes 16 cast to ATextTypes.
                    if (_Action != 0x10)
                        return;

                    _AtextType = (ATextTypes)_Action;
                    _Text = e.Message.Value<string>("text");
                    break;

                case 63454:
                    _AtextType = (ATextTypes)e.Message.Type;
                    // The message's type field picks the channel: 1 gives sender and text, 3 reads
                    // outText, 5 sets a fixed acknowledgement text, and any other value leaves
                    // Text empty.
                    _Channel = e.Message.Value<int>("type");
                    if (_Channel == 1)
                    {
                        _SenderId = e.Message.Value<int>("sender");
                        _SenderName = e.Message.Value<string>("senderName");
                        _Text = e.Message.Value<string>("text");
                    }
                    if (_Channel == 3)
                    {
                        _Text = e.Message.Value<string>("outText");
                    }
                    if (_Channel == 5)
                    {
                        _Text = "Acknowledged";
                    }
                    break;

                case 63456:
                    _AtextType = (ATextTypes)e.Message.Type;
                    _Text = e.Message.Value<string>("text");
                    break;

                // Unknown message types produce arguments holding only the raw message.
                default:
                    break;
            }
        }
    }
}
