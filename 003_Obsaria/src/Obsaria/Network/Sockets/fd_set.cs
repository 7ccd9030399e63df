using System.Runtime.InteropServices;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Winsock's socket set for select: a count, then that many 4-byte socket handles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct fd_set
    {
        public uint fd_count;
        public fixed uint fd_array[64];
    }
}
