// Stands in for Decal, the host program that loads filters into the game client; Decal itself is not here.
using System;

namespace Decal.Adapter
{
    /// <summary>
    /// Names a filter to the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
        }
    }

    /// <summary>
    /// A filter the host starts, hands every network message and ends.
    /// </summary>
    public abstract class FilterBase
    {
        public event EventHandler<NetworkMessageEventArgs> ServerDispatch;
        public event EventHandler<NetworkMessageEventArgs> ClientDispatch;

        protected abstract void Startup();
        protected abstract void Shutdown();

        public void Initialize()
        {
            Startup();
        }

        public void Terminate()
        {
            Shutdown();
        }

        /// <summary>
        /// Hands a message from the server to the filter.
        /// </summary>
        public void DispatchServer(Message message)
        {
            ServerDispatch?.Invoke(this, new NetworkMessageEventArgs(message));
        }

        /// <summary>
        /// Hands a message from the client to the filter.
        /// </summary>
        public void DispatchClient(Message message)
        {
            ClientDispatch?.Invoke(this, new NetworkMessageEventArgs(message));
        }
    }
}
