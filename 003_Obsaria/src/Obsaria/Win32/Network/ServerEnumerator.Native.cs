/*
 * Lists network machines through netapi32's NetServerEnum. UnmanagedEnumerate asks for level-101
 * records and copies each one from the returned buffer into a ServerInformation. It then frees the
 * buffer with NetApiBufferFree. The strings are copied during marshaling, so the buffer can be
 * freed before the array is returned.
 */
using System;
using System.Runtime.InteropServices;

namespace Obsaria.Win32.Network
{
    public sealed partial class ServerEnumerator
    {
        /// <summary>
        /// Information level 101 of NetServerEnum, read as SERVER_INFO_101.
        /// </summary>
        private const int InfoLevel = 101;
        /// <summary>
        /// -1 (MAX_PREFERRED_LENGTH) has the API allocate a buffer large enough for every entry.
        /// </summary>
        private const int MaxPreferredLength = -1;
        private const int Success = 0;
        /// <summary>
        /// ERROR_MORE_DATA still comes with entriesRead valid records, and those are kept.
        /// </summary>
        private const int MoreData = 234;

        /// <summary>
        /// Field order and Unicode strings must match SERVER_INFO_101, since records are read by
        /// offset. On 64-bit, padding makes each record 40 bytes; on 32-bit, 24.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ServerInfo101
        {
            public int PlatformId;
            public string Name;
            public int VersionMajor;
            public int VersionMinor;
            public int Type;
            public string Comment;
        }

        /// <summary>
        /// Lists the machines of the domain, or of the primary domain when it is null, whose
        /// SV_TYPE bits meet serverType. An empty array when the browser service answers nothing.
        /// </summary>
        private static ServerInformation[] UnmanagedEnumerate(int serverType, string domain)
        {
            IntPtr buffer = IntPtr.Zero;
            int entriesRead = 0;
            int totalEntries = 0;
            int result = NetServerEnum(null, InfoLevel, out buffer, MaxPreferredLength, out entriesRead, out totalEntries, serverType, domain, IntPtr.Zero);
            ServerInformation[] servers = new ServerInformation[(result == Success || result == MoreData) ? entriesRead : 0];
            int entrySize = Marshal.SizeOf(typeof(ServerInfo101));
            for (int i = 0; i < servers.Length; i++)
            {
                // Record i lies at buffer + i * entrySize; on 64-bit the third record (i = 2)
                // starts 80 bytes in.
                ServerInfo101 entry = (ServerInfo101)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * entrySize), typeof(ServerInfo101));
                servers[i] = new ServerInformation(entry.Name, entry.Comment, (ServerType)entry.Type, entry.PlatformId, entry.VersionMajor, entry.VersionMinor);
            }
            // Checked apart from the result, so a buffer returned together with an error code is
            // still freed.
            if (buffer != IntPtr.Zero)
            {
                NetApiBufferFree(buffer);
            }
            return (servers);
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetServerEnum(string serverName, int level, out IntPtr buffer, int preferredMaximumLength, out int entriesRead, out int totalEntries, int serverType, string domain, IntPtr resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);
    }
}
