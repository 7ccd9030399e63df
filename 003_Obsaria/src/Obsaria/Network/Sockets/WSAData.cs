using System;
using System.Runtime.InteropServices;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Winsock's WSADATA, filled by WSAStartup with the version of Winsock in use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WSAData
    {
        public ushort wVersion;
        public ushort wHighVersion;
        public fixed sbyte szDescription[257];
        public fixed sbyte szSystemStatus[129];
        public ushort iMaxSockets;
        public ushort iMaxUdpDg;
        public IntPtr lpVendorInfo;
    }
}
