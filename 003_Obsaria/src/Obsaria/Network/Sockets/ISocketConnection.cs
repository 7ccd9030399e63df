namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// A socket connection as the connection manager and its event arguments see it: an Id that
    /// keys it in a collection, and Close.
    /// </summary>
    public interface ISocketConnection
    {
        /// <summary>
        /// Gets the identity of the connection, the text of its socket handle; empty while it is
        /// not connected.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        void Close();
    }
}
