using System.Runtime.InteropServices;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Winsock's IPv4 socket address: family, port and address in network order, and 8 bytes of
    /// padding, 16 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sockaddr_in
    {
        public short sin_family;
        public ushort sin_port;
        public uint sin_addr;
        public fixed byte sin_zero[8];
    }
}
