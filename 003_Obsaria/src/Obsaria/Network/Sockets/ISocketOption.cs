using System.Net.Sockets;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// A socket option whatever the type of its value: the level and the name it is set at.
    /// </summary>
    public interface ISocketOption
    {
        /// <summary>
        /// Gets the level of the socket option.
        /// </summary>
        SocketOptionLevel Level { get; }

        /// <summary>
        /// Gets the name of the socket option.
        /// </summary>
        SocketOptionName Name { get; }
    }
}
