namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Flags passed to Winsock's recv, with Winsock's values.
    /// </summary>
    public enum SocketRecieveFlags
    {
        /// <summary>Returns what has arrived, up to the buffer size.</summary>
        NoFlags = 0,
        /// <summary>MSG_WAITALL: waits until the whole buffer is filled or the connection ends.</summary>
        WaitForAll = 8
    }
}
