namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// This event argument is designed to be used to raise 
    /// a SocketConnected event on a Socket Server or Socket Client.  
    /// The event originator creates this event argument with the 
    /// ISocketConnection instance that they want raise the event for 
    /// and pass it into the constructor.
    /// </summary>
    public class SocketConnectedEventArgs: ConnectionEventArgs
    {
        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newSocket">ISocketConnection instance that just connected to a Server or a Client.</param>
        public SocketConnectedEventArgs(ISocketConnection newSocket) : base(newSocket) 
        {
        }

        #endregion
    }
}
