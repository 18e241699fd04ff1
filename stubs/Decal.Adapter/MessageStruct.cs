// Stands in for Decal, the host program that loads filters into the game client; Decal itself is not here.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Decal.Adapter
{
    /// <summary>
    /// One structure of a network message, given as JSON: an object's fields are read by name, a
    /// vector's elements by index.
    /// </summary>
    public class MessageStruct
    {
        private readonly JToken _Token;

        internal MessageStruct(JToken token)
        {
            _Token = token;
        }

        /// <summary>
        /// The number of elements of a vector; 0 for anything else.
        /// </summary>
        public int Count
        {
            get { return _Token is JArray array ? array.Count : 0; }
        }

        /// <summary>
        /// The named field converted to T, or default(T) when the structure has no such field. An int
        /// from 2147483648 to 4294967295 is a DWORD: it gives the int of the same 32 bits, as Decal does.
        /// </summary>
        public T Value<T>(string name)
        {
            JToken field = (_Token as JObject)?[name];
            if (field == null)
                return default(T);
            if (typeof(T) == typeof(int) && field.Type == JTokenType.Integer && (long)field > int.MaxValue && (long)field <= uint.MaxValue)
                return (T)(object)unchecked((int)(uint)(long)field);
            return field.ToObject<T>();
        }

        /// <summary>
        /// The named sub-structure; an empty one when the field is missing.
        /// </summary>
        public MessageStruct Struct(string name)
        {
            return new MessageStruct((_Token as JObject)?[name] ?? new JObject());
        }

        /// <summary>
        /// The index-th element of a vector.
        /// </summary>
        public MessageStruct Struct(int index)
        {
            return new MessageStruct(_Token[index]);
        }
    }

    /// <summary>
    /// A whole network message. Its type is the first JSON field "type"; a second "type" is the
    /// message's own field of that name.
    /// </summary>
    public class Message : MessageStruct
    {
        public Message(string json) : this(json, new JObject())
        {
        }

        private Message(string json, JObject fields) : base(fields)
        {
            bool typeRead = false;
            JsonTextReader reader = new JsonTextReader(new StringReader(json));
            reader.Read();
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string name = (string)reader.Value;
                reader.Read();
                JToken value = JToken.ReadFrom(reader);
                if (name == "type" && !typeRead)
                {
                    Type = value.Value<int>();
                    typeRead = true;
                }
                else
                {
                    fields[name] = value;
                }
            }
        }

        public int Type { get; private set; }
    }

    /// <summary>
    /// Carries one message from the host to a filter.
    /// </summary>
    public class NetworkMessageEventArgs : EventArgs
    {
        public NetworkMessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }
}
