using System;
using System.Net;
using System.Net.Sockets;
using _RTL_CRITICAL_SECTION = Obsaria.Network.Sockets.SocketsConnection._RTL_CRITICAL_SECTION;

namespace Obsaria.Network.Sockets
{
    public sealed partial class Win32Socket
    {
        /// <summary>
        /// Winsock's FIONREAD: the number of bytes that recv can read without blocking.
        /// </summary>
        private const int FIONREAD = 0x4004667F;

        /// <summary>
        /// Starts Winsock 2.2 once, before the first socket is made and again after
        /// ShutdownWinsock; the critical section that ShutdownWinsock enters is made here.
        /// </summary>
        private static unsafe void StartupWinsock()
        {
            lock (typeof(Win32Socket))
            {
                if (@lock == null)
                {
                    @lock = (_RTL_CRITICAL_SECTION*)((void*)NativeCalls.AllocZeroed((UInt32)sizeof(_RTL_CRITICAL_SECTION)));
                    NativeCalls.InitializeCriticalSection(@lock);
                }
            }
            NativeCalls.EnterCriticalSection(@lock);
            if (Win32Socket.wsData == null)
            {
                Win32Socket.wsData = (WSAData*)((void*)NativeCalls.AllocZeroed((UInt32)sizeof(WSAData)));
                // A failed start-up leaves wsData null, so the next socket tries again.
                if (NativeCalls.WSAStartup(0x0202, Win32Socket.wsData) != 0)
                {
                    NativeCalls.Free(Win32Socket.wsData);
                    Win32Socket.wsData = null;
                }
            }
            NativeCalls.LeaveCriticalSection(@lock);
        }

        /// <summary>
        /// Gives the number of bytes waiting to be read, or -1 when Winsock cannot tell.
        /// </summary>
        public static unsafe int GetPendingReadByteCount(SafeSocketHandle socket)
        {
            UInt32 pendingBytes;
            pendingBytes = 0U;
            if (NativeCalls.ioctlsocket(Win32Socket.SocketToUnmanaged(socket), FIONREAD, &pendingBytes) == -1)
            {
                return -1;
            }
            return (int)pendingBytes;
        }

        /// <summary>
        /// Gives the address and port of the peer of a connected socket, or null.
        /// </summary>
        public static unsafe IPEndPoint GetRemoteHostAddress(SafeSocketHandle socket)
        {
            sockaddr_in address;
            int length;
            length = sizeof(sockaddr_in);
            if (NativeCalls.getpeername(Win32Socket.SocketToUnmanaged(socket), (sockaddr*)&address, &length) == -1)
            {
                return null;
            }
            return new IPEndPoint(Win32Socket.IpAddrToManaged(&address), NativeCalls.ntohs(address.sin_port));
        }

        /// <summary>
        /// Gives the local address and port that a socket is bound to, or null.
        /// </summary>
        public static unsafe IPEndPoint GetLocalHostAddress(SafeSocketHandle socket)
        {
            sockaddr_in address;
            int length;
            length = sizeof(sockaddr_in);
            if (NativeCalls.getsockname(Win32Socket.SocketToUnmanaged(socket), (sockaddr*)&address, &length) == -1)
            {
                return null;
            }
            return new IPEndPoint(Win32Socket.IpAddrToManaged(&address), NativeCalls.ntohs(address.sin_port));
        }

        /// <summary>
        /// Waits up to timeOut microseconds until a socket of the read list can be read, one of the
        /// write list written, or one of the error list has an error; null lists are not watched.
        /// Gives the number of sockets ready, 0 when the time ran out, or -1 on an error.
        /// </summary>
        public static unsafe int Select(SafeSocketHandle[] checkRead, SafeSocketHandle[] checkWrite, SafeSocketHandle[] checkError, int timeOut)
        {
            fd_set* readSet;
            fd_set* writeSet;
            fd_set* errorSet;
            timeval waitTime;
            int result;
            readSet = Win32Socket.ConvertToFdSetArray(checkRead);
            writeSet = Win32Socket.ConvertToFdSetArray(checkWrite);
            errorSet = Win32Socket.ConvertToFdSetArray(checkError);
            waitTime.tv_sec = timeOut / 1000000;
            waitTime.tv_usec = timeOut % 1000000;
            // The first argument is ignored by Winsock.
            result = NativeCalls.select(0, readSet, writeSet, errorSet, &waitTime);
            NativeCalls.Free(readSet);
            NativeCalls.Free(writeSet);
            NativeCalls.Free(errorSet);
            return result;
        }

        /// <summary>
        /// Copies an IPv4 address into a new zeroed sockaddr_in of family AF_INET and port 0. The
        /// caller owns the buffer and must free it.
        /// </summary>
        private static unsafe sockaddr_in* IpAddrToUnManaged(IPAddress address)
        {
            sockaddr_in* returnValue;
            byte[] addressBytes;
            int i;
            returnValue = (sockaddr_in*)((void*)NativeCalls.AllocZeroed((UInt32)sizeof(sockaddr_in)));
            NativeCalls.memset(returnValue, 0, (UInt32)sizeof(sockaddr_in));
            returnValue->sin_family = (short)AddressFamily.InterNetwork;
            addressBytes = address.GetAddressBytes();
            for (i = 0; i < 4; i++)
            {
                *((byte*)&returnValue->sin_addr + i) = addressBytes[i];
            }
            return returnValue;
        }

        /// <summary>
        /// Copies a socket address, family included, into a new zeroed buffer of at least the 16
        /// bytes of a sockaddr. The caller owns the buffer and must free it.
        /// </summary>
        private static unsafe sockaddr* SockAddrToUnManaged(SocketAddress address)
        {
            byte* returnValue;
            int size;
            int i;
            size = Math.Max(address.Size, sizeof(sockaddr));
            returnValue = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)size));
            NativeCalls.memset(returnValue, 0, (UInt32)size);
            for (i = 0; i < address.Size; i++)
            {
                *(returnValue + i) = address[i];
            }
            return (sockaddr*)returnValue;
        }
    }
}
