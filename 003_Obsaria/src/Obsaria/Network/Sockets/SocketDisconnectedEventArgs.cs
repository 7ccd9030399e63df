namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// This event argument is designed to be used to raise 
    /// a SocketDisconnected event on a Socket Server or Socket Client.  
    /// The event originator creates this event argument with the 
    /// ISocketConnection instance that they want raise the event for 
    /// and pass it into the constructor.
    /// </summary>
    public class SocketDisconnectedEventArgs: ConnectionEventArgs
    {
        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newSocket">ISocketConnection instance that was just disconnected from a Server or a Client.</param>
        public SocketDisconnectedEventArgs(ISocketConnection newSocket) : base(newSocket) 
        {
        }

        #endregion
    }
}
