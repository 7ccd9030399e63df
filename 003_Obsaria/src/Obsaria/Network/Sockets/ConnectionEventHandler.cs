namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Handles the event raised when a connection event has occurred.
    /// </summary>
    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);
}
