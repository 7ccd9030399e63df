namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Flags passed to Winsock's send, with Winsock's values.
    /// </summary>
    public enum SocketSendFlags
    {
        /// <summary>Sends the data as it is.</summary>
        NoFlags = 0
    }
}
