using System.Runtime.InteropServices;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Winsock's generic socket address: a 2-byte family and 14 bytes of address, 16 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct sockaddr
    {
        public ushort sa_family;
        public fixed byte sa_data[14];
    }
}
