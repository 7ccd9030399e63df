using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Obsaria.Network.Dns;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// This class implements the ISocketConnection interface and facilitates 
    /// client connections over sockets.
    /// </summary>
    public partial class SocketsClient : BradeNor.DisposableObjectBase, ISocketConnection
    {
        #region - ISocketConnection Events -

        public event SocketErrorEventHandler SocketException;
        protected virtual void OnSocketException(SocketErrorEventArgs e)
        {
            if (this.SocketException != null)
            {
                SocketException(this, e);
            }
        }


        public event DataReceivedEventHandler DataReceived;
        protected virtual void OnDataReceived(DataReceivedEventArgs e)
        {
            if (this.DataReceived != null)
            {
                DataReceived(this, e);
            }
        }


        public event DataSentEventHandler DataSent;
        protected virtual void OnDataSent(DataSentEventArgs e)
        {
            if (this.DataSent != null)
            {
                DataSent(this, e);
            }
        }


        public event EventHandler DataSending;
        protected virtual void OnDataSending(EventArgs e)
        {
            if (this.DataSending != null)
            {
                DataSending(this, e);
            }
        }


        public event EventHandler Disconnected;
        protected virtual void OnDisconnected(EventArgs e)
        {
            if (this.Disconnected != null)
            {
                Disconnected(this, e);
            }
        }


        public event EventHandler ConnectionEstablished;
        protected virtual void OnConnectionEstablished(EventArgs e)
        {
            if (this.ConnectionEstablished != null)
            {
                ConnectionEstablished(this, e);
            }
        }

        #endregion

        #region - Private Members -

        private SafeSocketHandle _socketHandle = null;
        private Thread _dataPollingThread = null;
        private IPEndPoint _remoteEndPoint = null;
        private IPEndPoint _localEndPoint = null;
        private Boolean _threadExecute = false;
        private Boolean _suspendThreadReading = false;
        private Object _threadLock = new Object();

        #endregion


        #region - ISocketConnection Implementation -

        #region - Properties -

        public virtual Boolean Connected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return ((_socketHandle != null) &&
                          (!_socketHandle.IsInvalid) &&
                           (!_socketHandle.IsClosed));
            }
        }

        public virtual Boolean HasData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean dataAvailable = false;
                Int32 pendingBytes = 0;
                if (Connected == true)
                {
                    // Asks Winsock how many bytes can be read without blocking; being connected
                    // alone does not mean data is waiting.
                    pendingBytes = Win32Socket.GetPendingReadByteCount(_socketHandle);
                    dataAvailable = (pendingBytes > 0);
                }

                return dataAvailable;
            }
        }

        public virtual String Id
        {
            get
            {
                if ((_socketHandle != null) &&
                      (!_socketHandle.IsClosed) &&
                       (!_socketHandle.IsInvalid))
                {
                    // The Id is the raw socket handle value, so it becomes empty once the socket
                    // is closed and may be reused by a later connection.
                    return (_socketHandle.HandleValue.ToString());
                }
                else
                {
                    return (String.Empty);
                }
            }
        }

        #endregion

        #region - Methods -

        public virtual void Close()
        {
            if (_socketHandle != null)
            {
                // Taking the lock first keeps the polling thread from reading while the handle is
                // being shut down and released.
                Monitor.Enter(_threadLock);

                // Polling is stopped before the socket is shut down so the thread does not query a
                // handle that is already closed.
                StopPollingThread(ref _dataPollingThread, ref _threadExecute);
                Win32Socket.ShutdownSocket(_socketHandle, SocketShutdown.Both);
                Win32Socket.CloseSocket(_socketHandle);

                _socketHandle.Close();
                _socketHandle.Dispose();
                _socketHandle = null;

                if (_remoteEndPoint != null)
                {
                    IDisposable disposableRemote = _remoteEndPoint as IDisposable;
                    if (disposableRemote != null)
                    {
                        disposableRemote.Dispose();
                    }
                }
                if (_localEndPoint != null)
                {
                    IDisposable disposableLocal = _localEndPoint as IDisposable;
                    if (disposableLocal != null)
                    {
                        disposableLocal.Dispose();
                    }
                }
                _remoteEndPoint = null;
                _localEndPoint = null;

                Monitor.Exit(_threadLock);

                // Disconnected is raised after the lock is released, so handlers that call Connect
                // again do not run while the lock is held.
                OnDisconnected(EventArgs.Empty);
            }
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean Connect()
        {
            Boolean connected = false;
            Exception exc = null;

            // The lock is released in a finally block, so an exception from an event handler
            // leaves it free for later calls and the polling thread.
            Monitor.Enter(_threadLock);
            try
            {
                // A second Connect call on a client that is already connected does nothing and returns
                // false.
                if (_socketHandle == null)
                {
                    try
                    {
                        _socketHandle = Win32Socket.InitSocket(AddressFamily.InterNetwork,
                                                                SocketType.Stream, ProtocolType.Tcp);
                    }
                    catch (Exception excTemp)
                    {
                        exc = excTemp;
                        // The failure is reported through SocketException instead of being thrown; the
                        // caller only sees a false return.
                        OnSocketException(new SocketErrorEventArgs(exc));
                        _socketHandle = null;
                    }

                    if (_socketHandle != null)
                    {
                        try
                        {
                            connected = Win32Socket.Connect(_socketHandle,
                                                                     _remoteEndPoint);
                        }
                        catch (Exception excTemp)
                        {
                            exc = excTemp;
                            OnSocketException(new SocketErrorEventArgs(exc));
                            connected = false;
                        }


                        if (connected == true)
                        {
                            // The endpoints are read back from the socket once it is connected,
                            // replacing the copy passed in by the caller.
                            _remoteEndPoint = Win32Socket.GetRemoteHostAddress(_socketHandle);
                            _localEndPoint = Win32Socket.GetLocalHostAddress(_socketHandle);
                            // The polling thread is started before ConnectionEstablished is raised, so
                            // data may arrive through DataReceived while handlers are still running.
                            LaunchPollingThread();
                            OnConnectionEstablished(EventArgs.Empty);
                        }
                        else
                        {
                            // A failed connect releases the handle, so the next Connect call creates a
                            // fresh socket.
                            _socketHandle.Close();
                            ((IDisposable)_socketHandle).Dispose();
                            _socketHandle = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(_threadLock);
            }

            return (connected);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean Connect(IPEndPoint remoteEndPoint)
        {
            // A copy is stored so that a later change to the caller's endpoint cannot change the
            // target.
            _remoteEndPoint = new IPEndPoint(remoteEndPoint.Address, remoteEndPoint.Port);
            Boolean connected = Connect();

            return (connected);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean Connect(IPAddress remoteAddress, Int16 remotePort)
        {
            _remoteEndPoint = new IPEndPoint(remoteAddress, (ushort)remotePort);
            Boolean connected = Connect();

            return (connected);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean Connect(String remoteHostName, Int16 remotePort)
        {
            IPAddress remoteHostIP = null;

            remoteHostIP = null;
            // If the name does not resolve, false is returned without raising SocketException.
            remoteHostIP = ResolveHostName(remoteHostName);
            if (remoteHostIP != null)
            {
                _remoteEndPoint = new IPEndPoint(remoteHostIP, (ushort)remotePort);
                return Connect();
            }
            else
            {
                return false;
            }
        }


        public virtual Byte ReadByte()
        {
            Byte dataByte = 0;
            // Returns 0 when nothing is pending, so a zero byte from the stream cannot be told
            // apart from no data.
            if ((Connected == true) && (HasData == true))
            {
                dataByte = Win32Socket.RecieveByte(_socketHandle, SocketRecieveFlags.NoFlags);
            }

            return (dataByte);
        }

        public virtual Byte[] ReadAllBytes()
        {
            Byte[] dataBytes = null;

            dataBytes = null;
            if ((Connected == true) && (HasData == true))
            {
                dataBytes = TransformAfterReceive(Win32Socket.Recieve(_socketHandle, SocketRecieveFlags.NoFlags));
            }

            return (dataBytes);
        }

        /// <summary>
        /// Reads numberOfBytes of the data that is pending, or all of it when less is pending; the
        /// rest stays for later reads.
        /// </summary>
        public virtual Byte[] ReadBytes(Int32 numberOfBytes)
        {
            Byte[] dataBytes = null;

            dataBytes = null;
            if ((Connected == true) && (HasData == true))
            {
                dataBytes = new Byte[Math.Min(numberOfBytes, Win32Socket.GetPendingReadByteCount(_socketHandle))];
                for (Int32 i = 0; i < dataBytes.Length; i++)
                {
                    dataBytes[i] = Win32Socket.RecieveByte(_socketHandle, SocketRecieveFlags.NoFlags);
                }
                dataBytes = TransformAfterReceive(dataBytes);
            }

            return (dataBytes);
        }

        public virtual String ReadString()
        {
            Byte[] dataBytes = null;
            String dataString = null;

            dataBytes = null;
            dataString = null;
            if ((Connected == true) && (HasData == true))
            {
                // The result is decoded as ASCII without going through TransformAfterReceive.
                dataBytes = Win32Socket.Recieve(_socketHandle, SocketRecieveFlags.NoFlags);
                if ((dataBytes != null) && (dataBytes.Length > 0))
                {
                    dataString = Encoding.ASCII.GetString(dataBytes);
                }
                dataBytes = null;
            }

            return (dataString);
        }
        /// <summary>
	    /// Sends the specified string to the client.  The simplest way of sending data over the 
	    /// socket.  No byte or code page conversion is necessary.
	    /// </summary>
	    /// <param name="contentToSend">The content to send.</param>
	    /// <param name="sendInAscii">If true, send the data in ASCII, otherwise, send the data
        /// using the default Unicode code page.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual Int32 Send(String contentToSend, [MarshalAs(UnmanagedType.U1)] Boolean sendInAscii)
        {
		    Byte[]		sendBytes = null;
		    Int32		totalBytes = 0;

		    sendBytes = null;
		    totalBytes = 0;
		    if (sendInAscii == true)
		    {
			    sendBytes = Encoding.ASCII.GetBytes(contentToSend);
		    }
		    else
		    {
			    // The Unicode encoding is UTF-16 little-endian, two bytes per character, so the
			    // count returned is twice the string length.
			    sendBytes = Encoding.Unicode.GetBytes(contentToSend);
		    }
		    totalBytes = Send(sendBytes);
		    sendBytes = null;

		    return (totalBytes);
	    }

	    /// <summary>
	    /// Sends the specified string to the client.  The simplest way of sending data over the 
	    /// socket.  No byte or code page conversion is necessary.  7-bit ASCII characters only!
	    /// </summary>
	    /// <param name="contentToSend">The content to send.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual Int32 Send(String contentToSend)
	    {
	        Int32		numberOfBytesWritten = 0;
		
		    numberOfBytesWritten = Send(contentToSend, true);

		    return (numberOfBytesWritten);
	    }

	    /// <summary>
	    /// Sends a single byte over the socket.
	    /// </summary>
	    /// <param name="contentToSend">The byte to send.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual Int32 Send(Byte contentToSend)
	    {
	        Byte[]		contentToSendBytes = null;
	        Int32		totalBytesSent = 0;

	        contentToSendBytes = null;
	        totalBytesSent = 0;
	        if (Connected == true)
	        {
		        contentToSendBytes = new Byte[1];
		        contentToSendBytes[0] = contentToSend;
		        totalBytesSent = Send(contentToSendBytes);
		        contentToSendBytes = null;
	        }

	        return (totalBytesSent);
	    }

	    /// <summary>
	    /// Sends a single byte over the socket.
	    /// </summary>
	    /// <param name="contentToSend">The byte to send.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual Int32 Send(SByte contentToSend)
        {
	        Byte[]		contentToSendBytes = null;
	        Int32		totalBytesSent = 0;

	        contentToSendBytes = null;
	        totalBytesSent = 0;
	        if (Connected == true)
	        {
		        contentToSendBytes = new Byte[1];
		        contentToSendBytes[0] = (Byte)contentToSend;
		        totalBytesSent = Send(contentToSendBytes);
		        contentToSendBytes = null;
	        }

	        return (totalBytesSent);
        }

	    /// <summary>
	    /// Sends the bytes over the socket.
	    /// </summary>
	    /// <param name="contentToSend">The bytes to send.</param>	    
        public virtual Int32 Send(Byte[] contentToSend)
        {
		    Int32		totalBytesSent = 0;

		    totalBytesSent = 0;
		    if (Connected == true)
		    {
                OnDataSending(EventArgs.Empty);
                contentToSend = TransformBeforeSend(contentToSend);

                // TransformBeforeSend runs before sending, so the count returned and DataSent both
                // refer to the transformed bytes and not to the caller's.
                totalBytesSent = Win32Socket.Send(_socketHandle, contentToSend, SocketSendFlags.NoFlags);

			    // DataSent is raised only when every byte went out in a single call; a partial
			    // send returns its count silently.
			    if (totalBytesSent == contentToSend.Length)
			    {
				    OnDataSent(new DataSentEventArgs(contentToSend));
			    }
		    }

		    return (totalBytesSent);
	    }

        /// <summary>
        /// Waits for the specified data to arrive, for no longer than the given number of seconds.
        /// Returns all of the data that has been read.
        /// </summary>
        /// <param name="dataToWaitFor">The data to wait for in ASCII format.</param>
        /// <param name="timeOutValue">The time to wait before giving up (seconds).</param>
        /// <returns>Byte containing ASCII encoded data.  This includes all of the data read during this method execution.</returns>
        public virtual Byte[] WaitForData(Byte[] dataToWaitFor, Int32 timeOutValue)
        {
            Byte[]          dataBytes = null;
            StringBuilder   data = null;
            Int32           currentTime = 0;
            Int32           startTime = 0;
            String          dataToWaitForString = null;

            dataBytes = null;
            data = null;
            startTime = 0;
            currentTime = 0;
            // The expected bytes are turned into ASCII text so the match can be made against the
            // ASCII-decoded buffer built up in the loop.
            dataToWaitForString = Encoding.ASCII.GetString(dataToWaitFor);
            data = new StringBuilder();

            // Setting this flag makes the polling thread skip its reads, so the bytes that arrive
            // during the wait are collected here instead of being raised through DataReceived. It is
            // set under the lock that the thread reads under, so a read already begun ends first.
            lock (_threadLock) { _suspendThreadReading = true; }

            // TickCount is sampled once here; the loop runs until currentTime - startTime reaches
            // timeOutValue * 1000 ms, so a timeOutValue of 5 gives a 5000 ms window and 0 or a
            // negative value gives a single pass.
            startTime = Environment.TickCount;
            do
            {
                if (HasData == true)
                {
                    dataBytes = ReadAllBytes();
                    data.Append(Encoding.ASCII.GetString(dataBytes));
                }
                currentTime = Environment.TickCount;
            } while (((currentTime - startTime) < (timeOutValue * 1000)) && (data.ToString().Contains(dataToWaitForString) == false));
            // The result is re-encoded from the ASCII text, so any received byte above 0x7F comes
            // back as '?' rather than as its original value.
            dataBytes = Encoding.ASCII.GetBytes(data.ToString());

            _suspendThreadReading = false;

            return (dataBytes);        
        }

        /// <summary>
        /// Waits for the specified string to arrive, for no longer than the given number of seconds.
        /// Returns all of the data that has been read as a string.
        /// </summary>
        /// <param name="dataToWaitFor"> String value being waited on during the execution of the method.</param>
        /// <param name="timeOutValue"> The amount of time given for the method to wait for the target string (seconds).</param>
        /// <returns>All of the data read during this method execution.</returns>
        public virtual String WaitForStringData(String dataToWaitFor, Int32 timeOutValue)
        {
            Byte[]          dataBytes = null;
            StringBuilder   data = null;
            Int32           currentTime = 0;
            Int32           startTime = 0;

            dataBytes = null;
            data = null;
            startTime = 0;
            currentTime = 0;
            data = new StringBuilder();

            // As in WaitForData, the flag is set under the polling thread's lock.
            lock (_threadLock) { _suspendThreadReading = true; }

            startTime = Environment.TickCount;
            do
            {
                if (HasData == true)
                {
                    dataBytes = ReadAllBytes();
                    data.Append(Encoding.ASCII.GetString(dataBytes));
                }
                currentTime = Environment.TickCount;
            } while (((currentTime - startTime) < (timeOutValue * 1000)) && (data.ToString().Contains(dataToWaitFor) == false));

            _suspendThreadReading = false;

            return (data.ToString());
        }

        public virtual String SendAndReceive(String dataToSend, String dataToWaitFor, Int32 timeOutValue)
        {
            String  receiveString = null;

            receiveString = null;

		    Int32		numberOfBytesWritten = 0;

		    // The flag is raised before sending so the reply cannot be taken by the polling
		    // thread; the 10 ms sleep matches that thread's polling interval.
		    _suspendThreadReading = true;
		    Thread.Sleep(10);
		    numberOfBytesWritten = Send(dataToSend);
		    // The count from Send is compared to the string length, which matches only because the
		    // ASCII overload produces one byte per character; on a short send no wait is done and
		    // null is returned.
		    if (numberOfBytesWritten == dataToSend.Length){
			    receiveString = WaitForStringData(dataToWaitFor, timeOutValue);
		    }	
		    // WaitForStringData has already cleared the flag on its own way out; it is cleared
		    // here again so the path that skips the wait also resumes polling.
		    _suspendThreadReading = false;

		    return (receiveString);
        }

        #endregion

        #region - Supporting Methods -

        /// <summary>
        /// Override to encode outgoing bytes; the default returns the same array.
        /// </summary>
        protected virtual Byte[] TransformBeforeSend(Byte[] originalData)
        {
            return (originalData);
        }

        protected virtual Byte[] TransformAfterReceive(Byte[] originalData)
        {
            return (originalData);
        }

        #endregion
        #endregion

        #region - Private Methods -

        private IPAddress ResolveHostName(String originalName)
        {
		    ManagedDnsRecord[]			dnsRecords = null;
            Int32                   currentIndex;
		    IPAddress					remoteHostIP = null;

		    dnsRecords = null;
		    remoteHostIP = null;
            currentIndex = 0;

            int totalRecords = 0;

		    // Only A records from the wire are requested, and the cache is skipped; the first
		    // record that has an IP is the one used.
		    dnsRecords = DnsQuery_W.PerformDnsQuery(originalName, DnsQueryType.Address, DnsQueryOption.OnTheWireOnly);
		    if ((dnsRecords != null) && (dnsRecords.Length > 0))
		    {
                totalRecords = dnsRecords.Length;
                currentIndex = 0;

			    while (currentIndex < totalRecords)
			    {
                    if (dnsRecords[currentIndex].AddressRecord.IP != null){
                        break;
                    }
				    currentIndex++;
                }

			    if ((currentIndex < totalRecords) && (dnsRecords[currentIndex].AddressRecord.IP != null))
			    {
				    remoteHostIP = new IPAddress(dnsRecords[currentIndex].AddressRecord.IP.Address);
			    }
		    }
		    dnsRecords = null;

		    return (remoteHostIP);


        }

        private void LaunchPollingThread()
        {
            ThreadStart _threadProc = null;

            _threadProc = null;
            if (_dataPollingThread == null)
            {
                _threadExecute = true;

                _threadProc = new ThreadStart(ExecutePollingThread);
                _dataPollingThread = new Thread(_threadProc);
                _dataPollingThread.IsBackground = true;
                _dataPollingThread.Start();
            }
        }

        private void ExecutePollingThread()
        {
            Byte[] _dataBytes = null;

            _dataBytes = null;
            Int32 _dataBytesPending = 0;

            // The loop ends once Close or Dispose clears _threadExecute or releases the handle;
            // the thread is a background thread, so it never keeps the process alive.
            while ((_threadExecute == true) &&
                     (_socketHandle != null) &&
                      (_socketHandle.IsClosed == false) &&
                       (_socketHandle.IsInvalid == false))
            {
                _dataBytesPending = Win32Socket.GetPendingReadByteCount(_socketHandle);

                // The pending count is read without holding the lock, and reading is skipped while
                // a wait or SendAndReceive owns the incoming data, or while nothing is subscribed to
                // DataReceived, so the data stays for the reads; the flag is checked again under
                // the lock, so the thread never reads beside a wait (the later reader would block).
                if ((_dataBytesPending > 0) && (_suspendThreadReading == false) && (DataReceived != null))
                {
                    if (HasData == true)
                    {
                        // The lock is held only around the read, so Close cannot free the handle
                        // in the middle of a receive on this thread.
                        Monitor.Enter(_threadLock);
                        _dataBytes = (_suspendThreadReading == false) ? ReadAllBytes() : null;
                        Monitor.Exit(_threadLock);

                        if (_dataBytes != null)
                        {
                            // ReadAllBytes has already applied TransformAfterReceive.
                            OnDataReceived(new DataReceivedEventArgs(_dataBytes));
                        }
                    }
                }
                // The 10 ms sleep keeps the loop from spinning; it also sets how late DataReceived
                // can fire after data arrives.
                Thread.Sleep(10);
            }
        }

        private void DestroyInstance()
        {
            if (!Disposed)
            {
                // Close runs only on the first dispose. The lock is kept, since a polling thread
                // that Close stopped waiting for may still leave it; Winsock stays started for the
                // other sockets of the process.
                Close();
            }
            _socketHandle = null;
            _dataPollingThread = null;
            _remoteEndPoint = null;
            _localEndPoint = null;
            _threadExecute = false;
        }

        private void FinalizeInstance()
        {
            _threadLock = null;
            _socketHandle = null;
            _dataPollingThread = null;
            _remoteEndPoint = null;
            _localEndPoint = null;
            _threadExecute = false;
        }


        #endregion


        #region - Protected Methods -

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing == true)
            {
                try
                {
                    DestroyInstance();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                try
                {
                    // On the finalizer path only references are dropped; the socket and thread are
                    // left to their own finalization.
                    FinalizeInstance();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        #endregion
    }
}
