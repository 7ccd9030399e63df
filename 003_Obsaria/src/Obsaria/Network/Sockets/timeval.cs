using System.Runtime.InteropServices;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Winsock's select timeout: whole seconds and microseconds, each a 32-bit long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct timeval
    {
        public int tv_sec;
        public int tv_usec;
    }
}
