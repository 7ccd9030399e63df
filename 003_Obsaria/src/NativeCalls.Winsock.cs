/*
 * Declares the native entry points behind the socket and DNS code. Winsock expects WSAStartup to
 * succeed before any other ws2_32 call and WSACleanup once the sockets are closed. The handle that
 * socket returns is passed to every later per-socket call, and sockaddr pointers travel with their
 * byte lengths. A DnsQuery_A result stays in native memory until DnsRecordListFree releases it.
 */
using System;
using System.Runtime.InteropServices;
using Obsaria.Network.Sockets;
using _RTL_CRITICAL_SECTION = Obsaria.Network.Sockets.SocketsConnection._RTL_CRITICAL_SECTION;

/// <summary>
/// The Winsock half of the native calls: ws2_32's sockets, dnsapi's DNS query and the kernel32
/// critical section that guards the Winsock start-up. Socket handles are 32-bit values.
/// </summary>
internal static unsafe partial class NativeCalls
{
    #region ws2_32

    /// <summary>
    /// versionRequested holds the major version in the low byte and the minor in the high byte, so
    /// 2.2 is 0x0202. It returns 0 on success and the error code itself otherwise.
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern int WSAStartup(UInt16 versionRequested, WSAData* wsaData);

    [DllImport("ws2_32.dll")]
    internal static extern int WSACleanup();

    /// <summary>
    /// After a call returns -1 (SOCKET_ERROR), the reason is read here. These imports do not set
    /// SetLastError, so Marshal.GetLastWin32Error would not see it.
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern int WSAGetLastError();

    /// <summary>
    /// On failure this returns INVALID_SOCKET, all bits set (0xFFFFFFFF).
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern UInt32 socket(Int32 af, Int32 type, Int32 protocol);

    [DllImport("ws2_32.dll")]
    internal static extern int bind(UInt32 s, sockaddr* name, int nameLength);

    [DllImport("ws2_32.dll")]
    internal static extern int connect(UInt32 s, sockaddr* name, int nameLength);

    [DllImport("ws2_32.dll")]
    internal static extern int listen(UInt32 s, int backlog);

    [DllImport("ws2_32.dll")]
    internal static extern int send(UInt32 s, sbyte* buffer, int length, int flags);

    /// <summary>
    /// Returns the byte count, 0 when the peer has closed gracefully, or -1 on error.
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern int recv(UInt32 s, sbyte* buffer, int length, int flags);

    [DllImport("ws2_32.dll")]
    internal static extern int shutdown(UInt32 s, int how);

    [DllImport("ws2_32.dll")]
    internal static extern int closesocket(UInt32 s);

    [DllImport("ws2_32.dll")]
    internal static extern int ioctlsocket(UInt32 s, int command, UInt32* argument);

    /// <summary>
    /// Winsock ignores nfds. A null timeOut blocks, and a zeroed timeval only polls. The result is
    /// the count of ready sockets, or 0 on timeout.
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern int select(int nfds, fd_set* readSet, fd_set* writeSet, fd_set* errorSet, timeval* timeOut);

    [DllImport("ws2_32.dll")]
    internal static extern int setsockopt(UInt32 s, int level, int name, sbyte* value, int length);

    [DllImport("ws2_32.dll")]
    internal static extern int getpeername(UInt32 s, sockaddr* name, int* nameLength);

    [DllImport("ws2_32.dll")]
    internal static extern int getsockname(UInt32 s, sockaddr* name, int* nameLength);

    /// <summary>
    /// Swaps x86 host order to network order, so port 80 (0x0050) becomes 0x5000.
    /// </summary>
    [DllImport("ws2_32.dll")]
    internal static extern UInt16 htons(UInt16 value);

    [DllImport("ws2_32.dll")]
    internal static extern UInt32 htonl(UInt32 value);

    [DllImport("ws2_32.dll")]
    internal static extern UInt16 ntohs(UInt16 value);

    [DllImport("ws2_32.dll")]
    internal static extern UInt32 ntohl(UInt32 value);

    #endregion

    #region dnsapi

    /// <summary>
    /// Returns 0 on success and points results at the first record of the list.
    /// </summary>
    [DllImport("dnsapi.dll", CharSet = CharSet.Ansi)]
    internal static extern int DnsQuery_A(string name, UInt16 type, UInt32 options, IntPtr extra, out IntPtr results, IntPtr reserved);

    [DllImport("dnsapi.dll")]
    internal static extern void DnsRecordListFree(IntPtr recordList, int freeType);

    #endregion

    #region kernel32

    /// <summary>
    /// Must run before Enter or Leave. Enter and Leave pair on one thread and may nest there.
    /// Delete comes after the last use.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [DllImport("kernel32.dll")]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [DllImport("kernel32.dll")]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [DllImport("kernel32.dll")]
    internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    #endregion
}
