/*
 * Wraps Winsock calls made through NativeCalls so that callers holding a managed Socket or a
 * SafeSocketHandle can bind, connect, listen, send, receive, select, shut down and set options on
 * the native socket. Each wrapper turns its handle into a 32-bit socket value and copies managed
 * data into a buffer from NativeCalls.AllocZeroed. It then makes the native call, copies any
 * result back and frees the buffer. InitSocket calls StartupWinsock before creating a socket, and
 * ShutdownWinsock later tears down the shared static wsData and @lock state. Bind, Connect and the
 * SafeSocketHandle form of SetSocketOption throw SocketException with WSAGetLastError on failure,
 * while listen, recv, send, select and ioctl wrappers report failure only through their return
 * values.
 */
using System;
using System.EnterpriseServices;
using System.Net;
using System.Net.Sockets;
using Obsaria;
using Obsaria.Network;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Linger = System.Net.Sockets.LingerOption;
using _RTL_CRITICAL_SECTION = Obsaria.Network.Sockets.SocketsConnection._RTL_CRITICAL_SECTION;

namespace Obsaria.Network.Sockets
{
    public sealed partial class Win32Socket
    {
        /// <summary>
        /// Unmanaged WSAData block; ShutdownWinsock treats a non-null value as a live Winsock
        /// session that still needs WSACleanup and Free.
        /// </summary>
        private static unsafe WSAData* wsData;
        /// <summary>
        /// Unmanaged critical section guarding wsData; ShutdownWinsock deletes it and sets it to
        /// null, so later shutdown calls return at once.
        /// </summary>
        private static unsafe _RTL_CRITICAL_SECTION* @lock;

        /// <summary>
        /// Starts wsData as null so that a ShutdownWinsock call with no session behind it skips
        /// WSACleanup and Free.
        /// </summary>
        static unsafe Win32Socket()
        {
            Win32Socket.wsData = null;
            return;
        }

        /// <summary>
        /// Enters the lock, cleans up and frees the WSAData, leaves the lock and only then deletes
        /// the critical section, because deleting a section that is still held is not allowed.
        /// </summary>
        public static unsafe void ShutdownWinsock()
        {
            // A null lock means it was never set up or a previous shutdown already deleted it, so
            // there is nothing to release.
            if (@lock == null)
            {
                return;
            }
            else
            {
                NativeCalls.EnterCriticalSection(@lock);
                // Clearing wsData after Free makes WSACleanup run once per held WSAData, even if
                // this block is reached again.
                if (Win32Socket.wsData != null)
                {
                    NativeCalls.WSACleanup();
                    NativeCalls.Free(Win32Socket.wsData);
                    Win32Socket.wsData = null;
                }
                NativeCalls.LeaveCriticalSection(@lock);
                NativeCalls.DeleteCriticalSection(@lock);
                // Setting the pointer to null is what turns a repeated ShutdownWinsock into a
                // no-op at the first check.
                @lock = null;
            }
        }

        /// <summary>
        /// Binds to an IPv4 address and port and returns true on success; on failure it throws, so
        /// false is never returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool Bind(SafeSocketHandle listeningSocket, IPAddress addressToBindTo, short remotePort)
        {
            sockaddr_in* sockAddrBuffer;
            int bindResult;
            bool successful;
            UInt32 sockVal;
            sockVal = 0U;
            sockAddrBuffer = null;
            successful = false;
            bindResult = 0;
            // IpAddrToUnManaged builds the sockaddr_in, and the next line stores the port at byte
            // offset 2 in network order. For example, port 8080 (0x1F90) is stored as bytes 1F 90,
            // and a port above 32767 given as a negative short comes back intact through the
            // UInt16 cast.
            sockAddrBuffer = Win32Socket.IpAddrToUnManaged(addressToBindTo);
            *((UInt16*)((byte*)sockAddrBuffer + 2)) = (UInt16)NativeCalls.htons((UInt16)remotePort);
            sockVal = Win32Socket.SocketToUnmanaged(listeningSocket);
            // 0x10 is 16 bytes, the size of an IPv4 sockaddr_in.
            bindResult = NativeCalls.bind(sockVal, (sockaddr*)sockAddrBuffer, 0x10);
            // bind returns -1 (SOCKET_ERROR) on failure, and WSAGetLastError supplies the Winsock
            // code for the exception.
            if (bindResult != -1)
            {
                successful = true;
            }
            else
            {
                throw new SocketException(NativeCalls.WSAGetLastError());
            }
            NativeCalls.Free(sockAddrBuffer);
            sockAddrBuffer = null;
            return successful;
        }

        /// <summary>
        /// Binds to a prebuilt SocketAddress converted by SockAddrToUnManaged; the length handed to
        /// bind is always 16 bytes, whatever the address family.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool Bind(SafeSocketHandle listeningSocket, SocketAddress addressToBindTo)
        {
            int bindResult;
            bool successful;
            UInt32 sockVal;
            sockaddr* sockAddrBuffer;
            sockAddrBuffer = null;
            successful = false;
            bindResult = 0;
            sockAddrBuffer = Win32Socket.SockAddrToUnManaged(addressToBindTo);
            sockVal = Win32Socket.SocketToUnmanaged(listeningSocket);
            bindResult = NativeCalls.bind(sockVal, sockAddrBuffer, 0x10);
            if (bindResult != -1)
            {
                successful = true;
            }
            else
            {
                throw new SocketException(NativeCalls.WSAGetLastError());
            }
            NativeCalls.Free(sockAddrBuffer);
            sockAddrBuffer = null;
            return successful;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool BindToAll(SafeSocketHandle listeningSocket, short remotePort)
        {
            return Win32Socket.Bind(listeningSocket, IPAddress.Any, remotePort);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool BindToLoopbackOnly(SafeSocketHandle listeningSocket, short remotePort)
        {
            return Win32Socket.Bind(listeningSocket, IPAddress.Loopback, remotePort);
        }

        /// <summary>
        /// A null handle is ignored; otherwise Close releases the handle through the
        /// SafeSocketHandle.
        /// </summary>
        public static void CloseSocket(SafeSocketHandle socketHandle)
        {
            if (socketHandle != null)
            {
                socketHandle.Close();
            }
        }

        /// <summary>
        /// A zero handle is ignored. IntPtr.ToInt32 throws OverflowException in a 64-bit process
        /// when the value does not fit in 32 bits.
        /// </summary>
        public static void CloseSocket(IntPtr socketHandle)
        {
            if (socketHandle == IntPtr.Zero)
            {
                return;
            }
            else
            {
                NativeCalls.closesocket((UInt32)socketHandle.ToInt32());
            }
        }

        /// <summary>
        /// IPEndPoint.Port is 0 to 65535 and passes through ushort to short. For example, 50000
        /// becomes -15536, and the three-argument overload casts it back to UInt16 50000, so no
        /// value is lost.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Connect(SafeSocketHandle socket, IPEndPoint remoteAddress)
        {
            return Win32Socket.Connect(socket, remoteAddress.Address, (short)((ushort)remoteAddress.Port));
        }

        /// <summary>
        /// Connects to a prebuilt SocketAddress, again with a fixed 16-byte length; it returns true
        /// or throws SocketException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool Connect(SafeSocketHandle socket, SocketAddress remoteAddress)
        {
            sockaddr* sockAddrBuffer;
            UInt32 sockVal;
            sockAddrBuffer = null;
            bool successful;
            int connectResult;
            successful = false;
            sockVal = Win32Socket.SocketToUnmanaged(socket);
            sockAddrBuffer = Win32Socket.SockAddrToUnManaged(remoteAddress);
            // connect returns -1 on failure; any other result counts as success.
            connectResult = NativeCalls.connect(sockVal, sockAddrBuffer, 0x10);
            if (connectResult == -1)
            {
                throw new SocketException(NativeCalls.WSAGetLastError());
            }
            else
            {
                successful = true;
            }
            NativeCalls.Free(sockAddrBuffer);
            sockAddrBuffer = null;
            sockVal = 0U;
            return successful;
        }

        /// <summary>
        /// Like the IPv4 Bind, but the next two lines write both the port at offset 2 and the
        /// family value 2 (AF_INET) at offset 0 of the sockaddr_in before connecting.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool Connect(SafeSocketHandle socket, IPAddress remoteAddress, short remotePort)
        {
            sockaddr_in* sockAddrBuffer;
            UInt32 sockVal;
            sockAddrBuffer = null;
            bool successful;
            int connectResult;
            successful = false;
            sockVal = Win32Socket.SocketToUnmanaged(socket);
            sockAddrBuffer = Win32Socket.IpAddrToUnManaged(remoteAddress);
            *((UInt16*)((byte*)sockAddrBuffer + 2)) = (UInt16)NativeCalls.htons((UInt16)remotePort);
            *((Int16*)sockAddrBuffer) = 2;
            // The sockaddr_in is passed as a generic sockaddr with its 16-byte size.
            connectResult = NativeCalls.connect(sockVal, (sockaddr*)sockAddrBuffer, 0x10);
            if (connectResult == -1)
            {
                throw new SocketException(NativeCalls.WSAGetLastError());
            }
            else
            {
                successful = true;
            }
            NativeCalls.Free(sockAddrBuffer);
            sockAddrBuffer = null;
            sockVal = 0U;
            return successful;
        }

        /// <summary>
        /// Asks SocketOptionFactory for an option object that matches the name, fills its Value
        /// from Socket.GetSocketOption according to the object's exact type, and returns it as
        /// SocketOptionBase&lt;T&gt;. The checks compare GetType with typeof, so a subclass of one
        /// of these types gets no value. The final cast throws InvalidCastException when the
        /// factory's object is not a SocketOptionBase&lt;T&gt; for the requested T.
        /// </summary>
        public static SocketOptionBase<T> GetSocketOption<T>(Socket socket, SocketOptionName name)
        {
            ISocketOption retVal;
            BooleanSocketOption boolOption;
            DwordSocketOption dwordOption;
            LingerSocketOption lingerOption;
            ByteArraySocketOption byteArrayOption;
            retVal = SocketOptionFactory.CreateOptionByName(name);
            if (retVal.GetType() == typeof(BooleanSocketOption))
            {
                boolOption = (BooleanSocketOption)retVal;
                // Socket.GetSocketOption gives boolean options back as an int, so any nonzero
                // value becomes true.
                boolOption.Value = ((int)socket.GetSocketOption(boolOption.Level, boolOption.Name) != 0);
            }
            if (retVal.GetType() == typeof(DwordSocketOption))
            {
                dwordOption = (DwordSocketOption)retVal;
                dwordOption.Value = (int)socket.GetSocketOption(dwordOption.Level, dwordOption.Name);
            }
            if (retVal.GetType() == typeof(ByteArraySocketOption))
            {
                byteArrayOption = (ByteArraySocketOption)retVal;
                byteArrayOption.Value = (byte[])socket.GetSocketOption(byteArrayOption.Level, byteArrayOption.Name);
            }
            if (retVal.GetType() == typeof(LingerSocketOption))
            {
                lingerOption = (LingerSocketOption)retVal;
                // For linger, Socket.GetSocketOption returns a LingerOption, which is stored
                // directly.
                lingerOption.Value = (Linger)socket.GetSocketOption(lingerOption.Level, lingerOption.Name);
            }
            return (SocketOptionBase<T>)retVal;
        }

        /// <summary>
        /// Applies the option through the Socket overload that takes its value type.
        /// </summary>
        public static void SetSocketOption<T>(Socket socket, SocketOptionBase<T> option)
        {
            object value;
            value = option.Value;
            // The boxed value is tested as bool, then int, then byte[]; anything else, such as a
            // LingerOption, goes to the object overload, which .NET accepts for linger and
            // multicast options.
            if (value is bool)
            {
                socket.SetSocketOption(option.Level, option.Name, (bool)value);
            }
            else if (value is int)
            {
                socket.SetSocketOption(option.Level, option.Name, (int)value);
            }
            else if (value is byte[])
            {
                socket.SetSocketOption(option.Level, option.Name, (byte[])value);
            }
            else
            {
                socket.SetSocketOption(option.Level, option.Name, value);
            }
        }

        /// <summary>
        /// Applies the option through setsockopt: a boolean or integer as a 4-byte int, a Linger as
        /// Winsock's linger (two 16-bit values, on/off then seconds), a byte array as it is.
        /// </summary>
        public static unsafe void SetSocketOption<T>(SafeSocketHandle socket, SocketOptionBase<T> option)
        {
            object value;
            byte[] optionValue;
            Linger linger;
            value = option.Value;
            // The as cast gives null for any value that is not a LingerOption, so the Linger
            // branch only runs for real linger values.
            linger = value as Linger;
            if (value is byte[])
            {
                optionValue = (byte[])value;
            }
            else if (linger != null)
            {
                // Packs on/off into the low 16 bits and seconds into the high 16 bits. For
                // example, enabled with 30 seconds gives 1 | (30 << 16) = 0x001E0001, and
                // BitConverter on little-endian Windows yields bytes 01 00 1E 00, that is l_onoff
                // = 1 and l_linger = 30.
                optionValue = BitConverter.GetBytes((linger.Enabled ? 1 : 0) | (linger.LingerTime << 16));
            }
            else
            {
                // Convert.ToInt32 maps true to 1 and false to 0 and passes ints through, so
                // booleans and integers both reach setsockopt as 4 bytes.
                optionValue = BitConverter.GetBytes(Convert.ToInt32(value));
            }
            // fixed pins the array so the garbage collector cannot move it while setsockopt reads
            // through the pointer.
            fixed (byte* pOptionValue = optionValue)
            {
                // setsockopt returns -1 on failure, and WSAGetLastError supplies the code for the
                // SocketException.
                if (NativeCalls.setsockopt(Win32Socket.SocketToUnmanaged(socket), (int)option.Level, (int)option.Name, (sbyte*)pOptionValue, optionValue.Length) == -1)
                {
                    throw new SocketException(NativeCalls.WSAGetLastError());
                }
            }
        }

        /// <summary>
        /// Returns false for a null socket or a nonzero listen result; no exception is raised and
        /// WSAGetLastError is not read, so the cause is left to the caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Listen(Socket socket, Int32 backLogSize)
        {
            UInt32 sockVal;
            bool successful;
            int listenResult;
            sockVal = 0U;
            successful = false;
            listenResult = 0;
            if (socket != null)
            {
                // Socket.Handle is narrowed to the 32-bit socket value that NativeCalls expects.
                sockVal = (UInt32)socket.Handle.ToInt32();
                listenResult = NativeCalls.listen(sockVal, backLogSize);
                successful = (listenResult == 0 ? true : false);
            }
            return successful;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Listen(SafeSocketHandle socket, Int32 backLogSize)
        {
            UInt32 sockVal;
            bool successful;
            int listenResult;
            sockVal = 0U;
            successful = false;
            listenResult = 0;
            if (socket != null)
            {
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                listenResult = NativeCalls.listen(sockVal, backLogSize);
                successful = (listenResult == 0 ? true : false);
            }
            return successful;
        }

        /// <summary>
        /// Makes one recv call into a zeroed unmanaged buffer of up to 16384 bytes and copies
        /// exactly bytesRead bytes into a new array. Data beyond that needs further calls. Null is
        /// returned for a null socket, an orderly close (recv returns 0) and an error (recv returns
        /// -1), so callers cannot tell these apart from the result.
        /// </summary>
        public static unsafe byte[] Recieve(Socket socket, SocketRecieveFlags recieveFlags)
        {
            int i;
            byte* pRecievedData;
            int bytesRead;
            byte[] returnValue;
            int bufferLength;
            UInt32 sockVal;
            returnValue = null;
            pRecievedData = null;
            bufferLength = 0;
            bytesRead = 0;
            i = 0;
            if (socket != null)
            {
                sockVal = (UInt32)socket.Handle.ToInt32();
                pRecievedData = (byte*)((void*)NativeCalls.AllocZeroed(16834U));
                bufferLength = 16384;
                bytesRead = NativeCalls.recv(sockVal, (sbyte*)pRecievedData, bufferLength, (Int32)recieveFlags);
                // Only a positive count produces an array; a read of 5 bytes yields a 5-element
                // array.
                if (bytesRead > 0)
                {
                    returnValue = new byte[((uint)bytesRead)];
                    for (i = 0; i < bytesRead; i++)
                    {
                        returnValue[i] = *(pRecievedData + i);
                    }
                }
                // The buffer is freed on every path once it has been allocated, whether or not
                // data arrived.
                NativeCalls.Free(pRecievedData);
                pRecievedData = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Same as the Socket overload, but the socket value comes from DangerousGetHandle.
        /// </summary>
        public static unsafe byte[] Recieve(SafeSocketHandle socket, SocketRecieveFlags recieveFlags)
        {
            int i;
            byte* pRecievedData;
            int bytesRead;
            byte[] returnValue;
            int bufferLength;
            UInt32 sockVal;
            returnValue = null;
            pRecievedData = null;
            bufferLength = 0;
            bytesRead = 0;
            i = 0;
            if (socket != null)
            {
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                pRecievedData = (byte*)((void*)NativeCalls.AllocZeroed(16834U));
                bufferLength = 16384;
                bytesRead = NativeCalls.recv(sockVal, (sbyte*)pRecievedData, bufferLength, (Int32)recieveFlags);
                if (bytesRead > 0)
                {
                    returnValue = new byte[((uint)bytesRead)];
                    for (i = 0; i < bytesRead; i++)
                    {
                        returnValue[i] = *(pRecievedData + i);
                    }
                }
                NativeCalls.Free(pRecievedData);
                pRecievedData = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Receives a single byte. 0 is returned for a null socket, a closed connection or an
        /// error, which looks the same as an actual zero byte.
        /// </summary>
        public static unsafe byte RecieveByte(SafeSocketHandle socket, SocketRecieveFlags recieveFlags)
        {
            byte* pRecievedData;
            int bufferLength;
            int bytesRead;
            byte returnValue;
            UInt32 sockVal;
            returnValue = (byte)0;
            pRecievedData = null;
            bufferLength = 1;
            bytesRead = 0;
            if (socket != null)
            {
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                pRecievedData = (byte*)((void*)NativeCalls.AllocZeroed(1U));
                *((sbyte*)pRecievedData) = (sbyte)0;
                bufferLength = 1;
                bytesRead = NativeCalls.recv(sockVal, (sbyte*)pRecievedData, bufferLength, (Int32)recieveFlags);
                // recv returns 1 when the byte arrived; 0 (closed) or -1 (error) leaves
                // returnValue at 0.
                if (bytesRead > 0)
                {
                    returnValue = *((byte*)pRecievedData);
                }
                NativeCalls.Free(pRecievedData);
                pRecievedData = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a one-element read set and asks Select with last argument 1. The result is true
        /// only for a positive count, because the test against -1 is already covered by &gt; 0, so
        /// 0 and -1 both give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketReadble(Socket socket)
        {
            SafeSocketHandle[] checkRead;
            checkRead = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkRead = new SafeSocketHandle[1];
            // The handle of the managed Socket is wrapped in a SafeSocketHandle that does not own
            // it, so it can be passed to Select and the socket stays open when the wrapper goes.
            checkRead[0] = new SafeSocketHandle(socket);
            numSocketsAvailable = Win32Socket.Select(checkRead, null, null, 1);
            checkRead = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Passes the caller's own SafeSocketHandle into the read set instead of wrapping a Socket.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketReadble(SafeSocketHandle socket)
        {
            SafeSocketHandle[] checkRead;
            checkRead = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkRead = new SafeSocketHandle[1];
            checkRead[0] = socket;
            numSocketsAvailable = Win32Socket.Select(checkRead, null, null, 1);
            checkRead = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Same pattern with the socket in the write set, so true means Select counted it as
        /// writable.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketWriteable(Socket socket)
        {
            SafeSocketHandle[] checkWrite;
            checkWrite = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkWrite = new SafeSocketHandle[1];
            checkWrite[0] = new SafeSocketHandle(socket);
            numSocketsAvailable = Win32Socket.Select(null, checkWrite, null, 1);
            checkWrite = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Write-set check that passes the caller's SafeSocketHandle directly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketWriteable(SafeSocketHandle socket)
        {
            SafeSocketHandle[] checkWrite;
            checkWrite = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkWrite = new SafeSocketHandle[1];
            checkWrite[0] = socket;
            numSocketsAvailable = Win32Socket.Select(null, checkWrite, null, 1);
            checkWrite = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Same pattern with the socket in the exception set, so true means Select reported it
        /// there.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketErrors(Socket socket)
        {
            SafeSocketHandle[] checkErrors;
            checkErrors = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkErrors = new SafeSocketHandle[1];
            checkErrors[0] = new SafeSocketHandle(socket);
            numSocketsAvailable = Win32Socket.Select(null, null, checkErrors, 1);
            checkErrors = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Exception-set check for a SafeSocketHandle; it passes 2 as the last Select argument,
        /// while the other five checks pass 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SelectSocketErrors(SafeSocketHandle socket)
        {
            SafeSocketHandle[] checkErrors;
            checkErrors = null;
            int numSocketsAvailable;
            bool successful;
            numSocketsAvailable = 0;
            successful = false;
            checkErrors = new SafeSocketHandle[1];
            checkErrors[0] = socket;
            numSocketsAvailable = Win32Socket.Select(null, null, checkErrors, 2);
            checkErrors = null;
            successful = ((numSocketsAvailable != -1) && (numSocketsAvailable > 0) ? true : false);
            return successful;
        }

        /// <summary>
        /// Copies the data into an unmanaged buffer and makes one send call. The result is the
        /// count send reports, which may be less than the array length, so callers must handle a
        /// partial send. A null socket or null data returns 0 without calling send.
        /// </summary>
        public static unsafe int Send(Socket socket, byte[] dataToSend, SocketSendFlags sendFlags)
        {
            int i;
            byte* pDataToSend;
            int bytesSend;
            int bytesWritten;
            UInt32 sockVal;
            pDataToSend = null;
            bytesSend = 0;
            bytesWritten = 0;
            if (dataToSend != null && socket != null)
            {
                sockVal = (UInt32)socket.Handle.ToInt32();
                bytesSend = dataToSend.Length;
                pDataToSend = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)bytesSend));
                for (i = 0; i < bytesSend; i++)
                {
                    *(pDataToSend + i) = dataToSend[i];
                }
                // send returns -1 on error, which is handed back unchanged; WSAGetLastError is not
                // read here.
                bytesWritten = NativeCalls.send(sockVal, (sbyte*)pDataToSend, bytesSend, (Int32)sendFlags);
                NativeCalls.Free(pDataToSend);
                pDataToSend = null;
            }
            return bytesWritten;
        }

        /// <summary>
        /// Same as the Socket overload, but the socket value comes from DangerousGetHandle.
        /// </summary>
        public static unsafe int Send(SafeSocketHandle socket, byte[] dataToSend, SocketSendFlags sendFlags)
        {
            int i;
            byte* pDataToSend;
            int bytesSend;
            int bytesWritten;
            UInt32 sockVal;
            pDataToSend = null;
            bytesSend = 0;
            bytesWritten = 0;
            if (dataToSend != null && socket != null)
            {
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                bytesSend = dataToSend.Length;
                pDataToSend = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)bytesSend));
                for (i = 0; i < bytesSend; i++)
                {
                    *(pDataToSend + i) = dataToSend[i];
                }
                bytesWritten = NativeCalls.send(sockVal, (sbyte*)pDataToSend, bytesSend, (Int32)sendFlags);
                NativeCalls.Free(pDataToSend);
                pDataToSend = null;
            }
            return bytesWritten;
        }

        /// <summary>
        /// SocketShutdown values Receive 0, Send 1 and Both 2 match Winsock's SD_RECEIVE, SD_SEND
        /// and SD_BOTH, so the enum is passed straight through; the shutdown result is ignored.
        /// </summary>
        public static void ShutdownSocket(Socket socket, SocketShutdown how)
        {
            UInt32 sockVal;
            sockVal = 0U;
            if (socket != null)
            {
                sockVal = (UInt32)socket.Handle.ToInt32();
                NativeCalls.shutdown(sockVal, (Int32)how);
            }
        }

        /// <summary>
        /// Same as the Socket overload, using DangerousGetHandle; a null handle does nothing.
        /// </summary>
        public static void ShutdownSocket(SafeSocketHandle socket, SocketShutdown how)
        {
            UInt32 sockVal;
            sockVal = 0U;
            if (socket != null)
            {
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                NativeCalls.shutdown(sockVal, (Int32)how);
            }
        }

        /// <summary>
        /// Starts Winsock first, because socket() needs a prior WSAStartup. It returns null instead
        /// of throwing when creation fails.
        /// </summary>
        public static SafeSocketHandle InitSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {
            UInt32 sockVal;
            SafeSocketHandle returnVal;
            sockVal = 0U;
            returnVal = null;
            Win32Socket.StartupWinsock();
            sockVal = NativeCalls.socket((Int32)addressFamily, (Int32)socketType, (Int32)protocolType);
            // 0xFFFFFFFF is INVALID_SOCKET; 0 is rejected as well, which matches the
            // zero-means-none rule used by SocketToManaged.
            if (sockVal != 0U && sockVal != 0xFFFFFFFFU)
            {
                returnVal = new SafeSocketHandle(sockVal);
            }
            return returnVal;
        }

        /// <summary>
        /// On a little-endian host htons swaps the two bytes, so 0x1234 becomes 0x3412.
        /// </summary>
        public static UInt16 HostToNetworkOrder(UInt16 original)
        {
            UInt16 returnVal;
            returnVal = NativeCalls.htons(original);
            return returnVal;
        }

        /// <summary>
        /// htonl reverses all four bytes on a little-endian host, so 0x01020304 becomes 0x04030201.
        /// </summary>
        public static UInt32 HostToNetworkOrder(UInt32 original)
        {
            UInt32 returnVal;
            returnVal = NativeCalls.htonl(original);
            return returnVal;
        }

        /// <summary>
        /// Inverse of the 16-bit HostToNetworkOrder; ntohs turns 0x3412 back into 0x1234.
        /// </summary>
        public static UInt16 NetworkOrderToHost(UInt16 original)
        {
            UInt16 returnVal;
            returnVal = NativeCalls.ntohs(original);
            return returnVal;
        }

        /// <summary>
        /// Inverse of the 32-bit HostToNetworkOrder; ntohl restores the original byte order.
        /// </summary>
        public static UInt32 NetworkOrderToHost(UInt32 original)
        {
            UInt32 returnVal;
            returnVal = NativeCalls.ntohl(original);
            return returnVal;
        }

        /// <summary>
        /// Copies the argument bytes into an unmanaged buffer and passes it as ioctlsocket's u_long
        /// pointer, so a command such as FIONBIO reads the first 4 bytes; {1,0,0,0} turns
        /// non-blocking on. Anything ioctlsocket writes back stays in that buffer, which is then
        /// freed, so only the return code of 0 or -1 reaches the caller. A null socket returns 0
        /// without a call.
        /// </summary>
        public static unsafe int IoCtlSocket(Socket socket, int command, byte[] argumentData)
        {
            int i;
            byte* pArgumentData;
            UInt32* pArgument;
            int ioctlResult;
            UInt32 sockVal;
            sockVal = 0U;
            ioctlResult = 0;
            pArgument = null;
            pArgumentData = null;
            i = 0;
            if (socket != null)
            {
                // argumentData.Length is read without a null check, so null data throws
                // NullReferenceException once the socket is non-null.
                pArgumentData = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)argumentData.Length));
                for (i = 0; i < argumentData.Length; i++)
                {
                    *(pArgumentData + i) = argumentData[i];
                }
                sockVal = (UInt32)socket.Handle.ToInt32();
                pArgument = (UInt32*)pArgumentData;
                ioctlResult = NativeCalls.ioctlsocket(sockVal, command, pArgument);
                pArgument = null;
                NativeCalls.Free(pArgumentData);
            }
            return ioctlResult;
        }

        /// <summary>
        /// String form: each char is truncated to its low 8 bits. For example, 'A' (0x41) is stored
        /// as 0x41, while a char above 0xFF loses its high byte.
        /// </summary>
        public static unsafe int IoCtlSocket(Socket socket, int command, string argumentData)
        {
            int i;
            byte* pArgumentData;
            UInt32* pArgument;
            int ioctlResult;
            UInt32 sockVal;
            sockVal = 0U;
            ioctlResult = 0;
            pArgument = null;
            pArgumentData = null;
            i = 0;
            if (socket != null)
            {
                pArgumentData = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)argumentData.Length));
                for (i = 0; i < argumentData.Length; i++)
                {
                    *((sbyte*)pArgumentData + i) = (sbyte)argumentData[i];
                }
                sockVal = (UInt32)socket.Handle.ToInt32();
                pArgument = (UInt32*)pArgumentData;
                ioctlResult = NativeCalls.ioctlsocket(sockVal, command, pArgument);
                pArgument = null;
                NativeCalls.Free(pArgumentData);
            }
            return ioctlResult;
        }

        /// <summary>
        /// Byte-array form for a SafeSocketHandle, with the same buffer handling as the Socket
        /// overload.
        /// </summary>
        public static unsafe int IoCtlSocket(SafeSocketHandle socket, int command, byte[] argumentData)
        {
            int i;
            byte* pArgumentData;
            UInt32* pArgument;
            int ioctlResult;
            UInt32 sockVal;
            sockVal = 0U;
            ioctlResult = 0;
            pArgument = null;
            pArgumentData = null;
            i = 0;
            if (socket != null)
            {
                pArgumentData = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)argumentData.Length));
                for (i = 0; i < argumentData.Length; i++)
                {
                    *(pArgumentData + i) = argumentData[i];
                }
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                pArgument = (UInt32*)pArgumentData;
                ioctlResult = NativeCalls.ioctlsocket(sockVal, command, pArgument);
                pArgument = null;
                NativeCalls.Free(pArgumentData);
            }
            return ioctlResult;
        }

        /// <summary>
        /// String form for a SafeSocketHandle; chars are truncated to single bytes as in the Socket
        /// overload.
        /// </summary>
        public static unsafe int IoCtlSocket(SafeSocketHandle socket, int command, string argumentData)
        {
            int i;
            byte* pArgumentData;
            UInt32* pArgument;
            int ioctlResult;
            UInt32 sockVal;
            sockVal = 0U;
            ioctlResult = 0;
            pArgument = null;
            pArgumentData = null;
            i = 0;
            if (socket != null)
            {
                pArgumentData = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)argumentData.Length));
                for (i = 0; i < argumentData.Length; i++)
                {
                    *((sbyte*)pArgumentData + i) = (sbyte)argumentData[i];
                }
                sockVal = (UInt32)socket.DangerousGetHandle().ToInt32();
                pArgument = (UInt32*)pArgumentData;
                ioctlResult = NativeCalls.ioctlsocket(sockVal, command, pArgument);
                pArgument = null;
                NativeCalls.Free(pArgumentData);
            }
            return ioctlResult;
        }

        /// <summary>
        /// The private constructor prevents instances, so every member is used through the static
        /// class name.
        /// </summary>
        private Win32Socket()
        {
        }

        /// <summary>
        /// Reads the family from the first two bytes of the sockaddr, then copies the 14 bytes that
        /// follow into SocketAddress indices 0 to 13. A null pointer gives null.
        /// </summary>
        private static unsafe SocketAddress SockAddrToManaged(sockaddr* address)
        {
            int i;
            SocketAddress returnValue;
            returnValue = null;
            i = 0;
            if (address != null)
            {
                returnValue = new SocketAddress((AddressFamily)(*((UInt16*)address)));
                for (i = 0; i < 14; i++)
                {
                    returnValue[i] = *((byte*)address + 2 + i);
                }
            }
            return returnValue;
        }

        private static unsafe IPAddress IpAddrToManaged(sockaddr_in* address)
        {
            IPAddress returnValue;
            returnValue = null;
            if (address != null)
            {
                returnValue = new IPAddress((Int64)((UInt32)(*((Int32*)((byte*)address + 4)))));
            }
            return returnValue;
        }

        /// <summary>
        /// A null handle yields socket value 0 instead of an exception.
        /// </summary>
        private static unsafe UInt32 SocketToUnmanaged(SafeSocketHandle originalSocket)
        {
            UInt32 returnVal;
            returnVal = 0U;
            if (originalSocket != null)
            {
                returnVal = (UInt32)originalSocket.DangerousGetHandle().ToInt32();
            }
            return returnVal;
        }

        /// <summary>
        /// Socket overload: a null socket also yields 0, otherwise Socket.Handle narrowed to 32
        /// bits.
        /// </summary>
        private static unsafe UInt32 SocketToUnmanaged(Socket originalSocket)
        {
            UInt32 returnVal;
            returnVal = 0U;
            if (originalSocket != null)
            {
                returnVal = (UInt32)originalSocket.Handle.ToInt32();
            }
            return returnVal;
        }

        /// <summary>
        /// 0 maps to null and is the only value that does; every other value is wrapped in a new
        /// SafeSocketHandle.
        /// </summary>
        private static unsafe SafeSocketHandle SocketToManaged(UInt32 originalSocket)
        {
            SafeSocketHandle returnVal;
            returnVal = null;
            if (originalSocket != 0U)
            {
                returnVal = new SafeSocketHandle(originalSocket);
            }
            return returnVal;
        }

        /// <summary>
        /// Lays out an fd_set as an Int32 count followed by one Int32 handle per socket, matching
        /// Winsock's fd_count and fd_array with 4-byte sockets. For 3 handles, 16 bytes are
        /// allocated, with the count at offset 0 and the handles at 4, 8 and 12. The block is not
        /// freed here, and a null or empty array returns a null pointer.
        /// </summary>
        private static unsafe fd_set* ConvertToFdSetArray(SafeSocketHandle[] arrayList)
        {
            int i;
            byte* pAllocated;
            int numSlots;
            fd_set* pFdSetBase;
            pAllocated = null;
            pFdSetBase = null;
            i = 0;
            numSlots = 0;
            if (arrayList != null && arrayList.Length > 0)
            {
                numSlots = arrayList.Length;
                pAllocated = (byte*)((void*)NativeCalls.AllocZeroed((UInt32)((numSlots + 1) * 4)));
                NativeCalls.memset(pAllocated, 0, (UInt32)(numSlots + 1));
                pFdSetBase = (fd_set*)((void*)pAllocated);
                *((Int32*)pFdSetBase) = numSlots;
                for (i = 0; i < numSlots; i++)
                {
                    *((Int32*)((byte*)pFdSetBase + 4 + i * 4)) = arrayList[i].DangerousGetHandle().ToInt32();
                }
            }
            return pFdSetBase;
        }

        /// <summary>
        /// Rebuilds handles from an fd_set by reading its count and wrapping each 4-byte entry in a
        /// new SafeSocketHandle. An fd_set rewritten by select holds only the ready sockets, so the
        /// result lists just those, and a null set or a zero count returns null.
        /// </summary>
        private static unsafe SafeSocketHandle[] ConvertFromFdSetArray(fd_set* unmanagedArray)
        {
            int i;
            SafeSocketHandle[] returnValue;
            returnValue = null;
            i = 0;
            int numSlots;
            numSlots = 0;
            if (unmanagedArray != null && ((UInt32)(*(Int32*)unmanagedArray)) > 0)
            {
                numSlots = (*((Int32*)unmanagedArray));
                returnValue = new SafeSocketHandle[numSlots];
                for (i = 0; i < numSlots; i++)
                {
                    returnValue[i] = new SafeSocketHandle((UInt32)(*((Int32*)((byte*)unmanagedArray + 4 + i * 4))));
                }
            }
            return returnValue;
        }
    }
}
