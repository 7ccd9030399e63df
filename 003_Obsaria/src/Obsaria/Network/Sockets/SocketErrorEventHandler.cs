namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Handles the event raised when a socket operation has failed.
    /// </summary>
    public delegate void SocketErrorEventHandler(object sender, SocketErrorEventArgs e);
}
