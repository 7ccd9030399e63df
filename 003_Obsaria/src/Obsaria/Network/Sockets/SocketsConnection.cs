using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.Win32.SafeHandles;

using Obsaria.Network.Dns;
using Obsaria.Network.Sockets;
using BradeNor;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Represents a socket connection that sends and receives data and raises events for the network activity.
    /// </summary>
    public partial class SocketsConnection : DisposableObjectBase, ISocketConnection
    {
        #region Events
        /// <summary>Event fires when a socket exception is occurring on the thread</summary>
        public event SocketErrorEventHandler SocketException;
        /// <summary>Event reports the data when a packet is received</summary>
        public event DataReceivedEventHandler DataReceived;
        /// <summary>Event raised when a packet is sent through the socket</summary>
        public event DataSentEventHandler DataSent;
        /// <summary>Event raised right before data is sent through the socket</summary>
        public event EventHandler DataSending;
        /// <summary>Event raised when the connection is disconnected</summary>
        public event EventHandler Disconnected;
        /// <summary>Event triggered when a connection is established</summary>
        public event EventHandler ConnectionEstablished;
        #endregion
        #region Private Data Members
        /// <summary>
        /// The handle stays null until a connection is made elsewhere; every read and send checks
        /// Connected first and does nothing while it is null.
        /// </summary>
        private SafeSocketHandle    _socketHandle       = null;
        private Thread              _dataPollingThread  = null;
        private IPEndPoint          _remoteEndPoint     = null;
        private IPEndPoint          _localEndPoint      = null;
        /// <summary>
        /// Polling only runs while this is true and the handle is open, so clearing it stops the
        /// loop within one 10 ms pass.
        /// </summary>
        private bool                _threadExecute      = false;
        /// <summary>
        /// Set by the wait and request methods so the polling thread leaves incoming bytes for them
        /// instead of raising DataReceived.
        /// </summary>
        private bool                _suspendThreadReading=false;
        /// <summary>
        /// Pointer to a native critical section used by Close and the polling thread; it must be
        /// valid before either runs and is deleted once in Dispose.
        /// </summary>
        unsafe private _RTL_CRITICAL_SECTION* _threadLock=null;
        #endregion
        #region Native Declarations
        /// <summary>
        /// The fields must stay in this order and layout because kernel32 reads and writes the
        /// structure directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct _RTL_CRITICAL_SECTION
        {
            public IntPtr   DebugInfo;
            public int      LockCount;
            public int      RecursionCount;
            public IntPtr   OwningThread;
            public IntPtr   LockSemaphore;
            public UIntPtr  SpinCount;
        }

        private static class Win32Kernel
        {
            [DllImport("kernel32.dll")]
            internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
            [DllImport("kernel32.dll")]
            internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
            [DllImport("kernel32.dll")]
            internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
            [DllImport("kernel32.dll")]
            internal static extern void Sleep(uint milliseconds);
        }

        /// <summary>
        /// clock returns processor ticks since process start; the timeout loops treat one tick as
        /// one millisecond, so 10 seconds becomes 10000 ticks.
        /// </summary>
        private static class CRuntime
        {
            [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int clock();
        }
        #endregion
        #region Ctor
        /// <summary>Default constructor</summary>
        public unsafe SocketsConnection() : base()
        {
            _threadLock = (_RTL_CRITICAL_SECTION*)Marshal.AllocHGlobal(sizeof(_RTL_CRITICAL_SECTION));
            NativeCalls.InitializeCriticalSection(_threadLock);
            _socketHandle   = null;
            _dataPollingThread = null;
            _remoteEndPoint = null;
            _localEndPoint  = null;
            _threadExecute  = false;
        }
        #endregion
        #region Overrides
        /// <summary>Dispose the object.</summary>
        /// <param name="disposing"><c>True</c> to dispose managed resources, or <c>False</c> to just 
        /// dispose unmanaged resources.</param>
        protected override unsafe void Dispose(bool disposing)
        {
            // On explicit disposal the connection is closed before its lock is deleted, because
            // Close enters that same lock.
            if (disposing)
            {
                try
                {
                    #region Managed Objects
                    if (!this.Disposed)
                    {
                        this.Close();
                        // Deleting the section while another thread is inside it is undefined, so
                        // Close must have returned first.
                        Win32Kernel.DeleteCriticalSection(_threadLock);
                        Marshal.FreeHGlobal((IntPtr)_threadLock);
                        _threadLock = null;
                    }
                    #endregion
                     _socketHandle      = null;
                    _dataPollingThread  = null;
                    _remoteEndPoint     = null;
                    _localEndPoint      = null;
                    _threadExecute      = false;
                }
                finally
                {base.Dispose(true);}
            }
            else
            {
                try
                {
                    #region Managed Objects
                    // The finalizer path skips Close and only frees the native lock; it checks for
                    // null so a second pass does not delete it twice.
                    if (_threadLock != null)
                    {Win32Kernel.DeleteCriticalSection(_threadLock); Marshal.FreeHGlobal((IntPtr)_threadLock);}
                    _threadLock = null;
                    #endregion
                    _socketHandle       = null;
                    _dataPollingThread  = null;
                    _remoteEndPoint     = null;
                    _localEndPoint      = null;
                    _threadExecute      = false;
                }
                finally
                {base.Dispose(false);}
            }
        }
        #endregion
        #region Properties
        /// <summary>Gets a <see cref="System.Boolean" /> indicating if the socket is connected to the remote endpoint</summary>
        /// <value>A '<c>True</c>' or '<c>False</c>' indicating if the remote endpoint connection is established<seealso cref="System.Boolean" /></value>
        public virtual bool Connected
        { get { return (( (_socketHandle != null) && (!_socketHandle.IsInvalid) && (!_socketHandle.IsClosed) ) ? true : false); } }
        
        /// <summary>Gets a <see cref="System.Boolean" /> indicating if there is pending data waiting to be read on the socket stream</summary>
        /// <value>A '<c>True</c>' or '<c>False</c>' indicating if there is data waiting to be read<seealso cref="System.Boolean" /></value>
        public virtual bool HasData
        {
            // Asks Winsock how many bytes are queued without reading them, so nothing is taken
            // from the stream.
            get 
            {
                int bytesPending = 0;
                bool result = false;
                
                bytesPending = 0;
                if (Connected)
                {
                    bytesPending = Win32Socket.GetPendingReadByteCount(_socketHandle);
                    result = ( (bytesPending > 0) ? true : false );
                }
                return result ;
            }
        }

        /// <summary>Gets a <see cref="System.String" /> indicating Id represented by the underlying handle pointer</summary>
        /// <value>A <c>System.String</c> indicating Id of the underlying connection<seealso cref="System.String" /></value>
        public virtual string Id
        {
            get
            {
                string result = string.Empty;
                // Empty while unconnected; the collection uses this text as its key, so every
                // unconnected entry gets the same key.
                if ((_socketHandle != null) && (!_socketHandle.IsClosed) && (!_socketHandle.IsInvalid))
                {
                    IntPtr ptr = _socketHandle.HandleValue;
                    result = ptr.ToString();
                }
                return result;
            }
        }
        #endregion
        #region Methods
        #region Public Methods
        /// <summary>Closes the socket and associated resource</summary>
        public virtual unsafe void Close()
        {
            // Does nothing when there is no handle, so Close can be called again and Disconnected
            // fires only once per open connection.
            if (_socketHandle != null)
            {
                // Holding the lock keeps the polling thread from reading while the handle is shut
                // down and released.
                Win32Kernel.EnterCriticalSection(_threadLock);
                // The poller stops before the handle is closed so it never queries a closed
                // handle.
                SocketsClient.StopPollingThread(ref _dataPollingThread, ref _threadExecute);
                Win32Socket.ShutdownSocket(_socketHandle,SocketShutdown.Both);
                Win32Socket.CloseSocket(_socketHandle);
                _socketHandle.Close();
                if (_socketHandle != null) {_socketHandle.Dispose();}
                _socketHandle = null;
                if (_remoteEndPoint is IDisposable) {((IDisposable)_remoteEndPoint).Dispose();}
                if (_localEndPoint is IDisposable) { ((IDisposable)_localEndPoint).Dispose(); }
                
                _remoteEndPoint = null;
                _localEndPoint  = null;
                Win32Kernel.LeaveCriticalSection(_threadLock);
                // Raised after the lock is released so handlers that call back into this object
                // cannot block on it.
                this.OnDisconnected(EventArgs.Empty);
            }
        }
        #region Send Methods
        /// <summary>Reads a single byte from the socket</summary>
        /// <returns>The <see cref="System.Byte" /> read, or zero when no data is available</returns>
        public virtual byte ReadByte()
        {
            byte result = 0;

            // Returns 0 both when no data is waiting and when a 0 byte arrives, so callers cannot
            // tell them apart.
            if (this.Connected && HasData)
            { result = Win32Socket.RecieveByte(_socketHandle,SocketRecieveFlags.NoFlags); }
            return result;
        }
        /// <summary>Attempts to read all bytes currently available on the socket. Depending on the platform, the underlying stream may wait for all bytes requested to unblock the thread.</summary>
        /// <returns>A <see cref="System.Byte[]" /> containing the bytes read</returns>
        public virtual byte[] ReadAllBytes()
        {
            byte[] result = null;

            result = null;
            // Returns null when nothing is pending, so callers must check before using the result.
            if (this.Connected && HasData)
            {result = this.TransformAfterReceive(Win32Socket.Recieve(_socketHandle, SocketRecieveFlags.NoFlags));}
            return result;
        }
        /// <summary>Read the number of byte specified on the remote socket</summary>
        /// <param name="numberOfBytes"><see cref="System.Int32" /> indicating the amount of bytes to read off the stream</param>
        /// <returns>A <see cref="System.Byte[]" /> containing the bytes read<seealso cref="System.Int32" /><seealso cref="System.Byte[]" /></returns>
        public virtual byte[] ReadBytes(int numberOfBytes)
        {
            byte[] result = null;

            result = null;
            // Reads numberOfBytes of what is pending, or all of it when less is pending.
            if (this.Connected && HasData)
            {
                result = new byte[Math.Min(numberOfBytes, Win32Socket.GetPendingReadByteCount(_socketHandle))];
                for (int i = 0; i < result.Length; i++)
                { result[i] = Win32Socket.RecieveByte(_socketHandle, SocketRecieveFlags.NoFlags); }
                result = this.TransformAfterReceive(result);
            }
            return result;
        }
        /// <summary>Reads the data available on the socket and returns it as an ASCII string.</summary>
        /// <returns>A <see cref="System.String" /> containing the data read</returns>
        public virtual string ReadString()
        {
            byte[]  data    = null;
            string  result  = null;

            data    = null;
            result  = null;
            if (this.Connected && HasData)
            {
                // WaitForAll can block until the full request is received. Non-ASCII bytes decode
                // as '?'.
                data    = Win32Socket.Recieve( _socketHandle, SocketRecieveFlags.WaitForAll );
                if ((data != null) && (data.Length > 0))
                { result = new string( Encoding.ASCII.GetChars(data)); }
                data    = null;
            }
            return  result;
        }
        /// <summary>Sends an <see cref="System.String" /> value over the socket after transforming the 
        /// <see cref="System.String" /> into a <see cref="System.Byte []" /> in the specified character encodings</summary>
        /// <param name="contentToSend">The <see cref="System.String" /> to send</param>
        /// <param name="sendInAscii">The <see cref="System.Boolean" /> indicating if the ASCII 
        /// encoding of the <see cref="System.String" /> should be used instead of Unicode</param>
        /// <returns>An <see cref="System.Int32" /> indicating the number of bytes successfully sent<seealso cref="System.String" /><seealso cref="System.Boolean" /><seealso cref="System.Byte[]" /><seealso cref="System.Int32" /></returns>
        public virtual int Send( string contentToSend, bool sendInAscii )
        {
            byte[] bytes = null;
            int result = 0;

            bytes = null;
            result = 0;
            if (sendInAscii)
            {
                // ASCII turns characters above 127 into '?'; Unicode writes two bytes per
                // character, so "AB" becomes 4 bytes.
                bytes = Encoding.ASCII.GetBytes(contentToSend);
            }
            else
            {
                bytes = Encoding.Unicode.GetBytes(contentToSend);
            }
            result = this.Send(bytes);
            bytes = null;
            return result;
        }
        /// <summary>Sends an <see cref="System.String" /> value over the socket after transforming the 
        /// <see cref="System.String" /> into a <see cref="System.Byte []" /> in the default character encoding</summary>
        /// <param name="contentToSend">The <see cref="System.String" /> to send</param>
        /// <returns>An <see cref="System.Int32" /> indicating the number of bytes successfully sent<seealso cref="System.String" /><seealso cref="System.Int32" /></returns>
        public virtual int Send(string contentToSend)
        {
            int result = 0;

            // Strings sent without an encoding choice go out as ASCII.
            result = this.Send(contentToSend,true);
            return result;
        }
        /// <summary>Sends a single byte over the socket</summary>
        /// <param name="contentToSend"><see cref="System.Byte" /> value to send</param>
        /// <returns>An <see cref="System.Int32" /> indicating the number of bytes successfully sent<seealso cref="System.Byte" /></returns>
        public virtual int Send(byte contentToSend)
        {
            byte[] dataToSend   = null;
            int result          = 0;

            dataToSend  = null;
            result      = 0;
            if (this.Connected)
            {
                dataToSend  = new byte[1];
                dataToSend[0] = contentToSend;
                result      = this.Send(dataToSend);
                dataToSend  = null;
            }
            return result;
        }
        /// <summary>Sends a single signed byte over the socket</summary>
        /// <param name="contentToSend"><see cref="System.SByte" /> value to send</param>
        /// <returns>An <see cref="System.Int32" /> indicating the number of bytes successfully sent<seealso cref="System.SByte" /></returns>
        public virtual int Send(sbyte contentToSend)
        {
            byte[]  dataToSend  = null;
            int result          = 0;

            dataToSend  = null;
            result      = 0;
            if (this.Connected)
            {
                dataToSend  = new byte[1];
                // The cast keeps the bit pattern, so -1 is sent as 0xFF.
                dataToSend[0] = (byte)contentToSend;
                result      = this.Send(dataToSend);
                dataToSend  = null;
            }
            return result;
        }
        /// <summary>Sends a <see cref="System.Byte []" /> chararacter buffer over the socket</summary>
        /// <param name="contentToSend"><see cref="System.Byte []" /> buffer to send</param>
        /// <returns>An <see cref="System.Int32" /> indicating the number of bytes successfully sent<seealso cref="System.Byte[]" /></returns>
        public virtual int Send( byte[] contentToSend )
        {
            int bytesSent = 0;

            bytesSent = 0;
            if (this.Connected)
            {
                // DataSending fires before the transform, so handlers see the untransformed
                // content.
                this.OnDataSending(EventArgs.Empty);
                contentToSend   = this.TransformBeforeSend(contentToSend);
                bytesSent       = Win32Socket.Send(_socketHandle,contentToSend,SocketSendFlags.NoFlags);
                // DataSent fires only on a complete send; a partial send returns its count with no
                // event.
                if (bytesSent == contentToSend.Length)
                { this.OnDataSent(new DataSentEventArgs(contentToSend)); }
            }
            return bytesSent;
        }
        #endregion
        #region Extended Operation Methods
        /// <summary>
        /// Waits for specified amount of time to recieve data until it timesout.
        /// </summary>
        /// <param name="dataToWaitFor"><see cref="System.Byte[] " /> containing the data to wait for</param>
        /// <param name="timeOutValue"><see cref="System.Int32 " /> containing how long to wait for. This value is in Seconds (i.e. 10 = 10  Seconds)</param>
        /// <returns>A <see cref="System.Byte[]" /> containing all the data received while waiting</returns>
        public virtual byte[] WaitForData(byte[] dataToWaitFor, int timeOutValue)
        {
            byte[] result;
            StringBuilder sb = null;

            result = null;
                int endTime;
                int currentTimeStamp;
                string dataToFind = null;
                dataToFind = Encoding.ASCII.GetString(dataToWaitFor);

                sb = new StringBuilder();
                // Keeps the polling thread from taking bytes this loop is waiting for; it is
                // cleared again only at the end of the method.
                _suspendThreadReading = true;
                currentTimeStamp = CRuntime.clock();
                do
                {
                    if (HasData)
                    {
                        result = this.ReadAllBytes();
                        sb.Append(Encoding.ASCII.GetString(result));
                    }
                    endTime = CRuntime.clock();
                } while (!((endTime - currentTimeStamp) >= (timeOutValue * 1000)) && (!sb.ToString().Contains(dataToFind)));
                result = Encoding.ASCII.GetBytes(sb.ToString());
            
            
            _suspendThreadReading = false;
            return result;
        }

        /// <summary>
        /// Waits for specified amount of time to recieve data until it timesout.
        /// </summary>
        /// <param name="dataToWaitFor"><see cref="System.String" /> containing the data to wait for</param>
        /// <param name="timeOutValue"><see cref="System.Int32" /> containing how long to wait for.This value is in Seconds (i.e. 10 = 10  Seconds)</param>
        /// <returns>A <see cref="System.String" /> containing all the data received while waiting</returns>
        public virtual string WaitForStringData(string dataToWaitFor, int timeOutValue)
        {
            StringBuilder builder = null;
            byte[] data = null;
            string result = null;

            builder     = new StringBuilder();
            this._suspendThreadReading = true;
            int endTime;
            int currentTimeStamp;

            currentTimeStamp = CRuntime.clock();
            // The deadline is fixed once, e.g. start 5000 ticks with 3 seconds gives 8000.
            endTime = currentTimeStamp + (timeOutValue * 1000);
            do
            {
                if (HasData)
                {
                    data = this.ReadAllBytes();
                    builder.Append(Encoding.ASCII.GetString(data));
                }
                currentTimeStamp = CRuntime.clock();
            } while ((currentTimeStamp < endTime) && ((!builder.ToString().Contains(dataToWaitFor)))); 
            _suspendThreadReading = false;
            result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Sends data to remote socket and waits for a response back until the specified time elapses.
        /// </summary>
        /// <param name="dataToSend">Data to send to it's destination</param>
        /// <param name="dataToWaitFor">Data to wait for from sent destination</param>
        /// <param name="timeOutValue">How long to wait for, in seconds</param>
        /// <returns>The data received, or <c>null</c> when the data could not be sent completely</returns>
        public virtual string SendAndReceive(string dataToSend, string dataToWaitFor, int timeOutValue)
        {
            string result       = null;
            int bytesSent       = 0;

            result      = null;
            bytesSent   = 0;
            _suspendThreadReading = true;
            // A short pause so a poll already in progress can finish before this send and its
            // reply read.
            Win32Kernel.Sleep(10);
            bytesSent   = this.Send(dataToSend);
            // Compares the byte count with the character count; that matches only because this
            // Send uses ASCII, one byte per character.
            if (bytesSent == dataToSend.Length)
            {result = this.WaitForStringData(dataToWaitFor, timeOutValue);}
            _suspendThreadReading = false;
            return result;
        }
        #endregion
        #endregion
        #region Protected Methods
        /// <summary>
        /// Raises the <see cref="SocketException">SocketException</see> event.
        /// </summary>
        protected virtual void OnSocketException(SocketErrorEventArgs e)
        { if (SocketException != null){SocketException(this, e);} }
        /// <summary>
        /// Raises the <see cref="DataReceived">DataReceived</see> event.
        /// </summary>
        protected virtual void OnDataReceived(DataReceivedEventArgs e)
        { if (DataReceived != null) { DataReceived(this, e); } }

        /// <summary>
        /// Raises the <see cref="DataSent">DataSent</see> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataSent(DataSentEventArgs e)
        { if (DataSent != null) { DataSent(this, e); } }
        /// <summary>
        /// Raises the <see cref="DataSending">DataSending</see> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataSending(EventArgs e)
        { if (DataSending != null) { DataSending( this, e ); } }
        /// <summary>
        /// Raises the <see cref="Disconnected">Disconnected</see> event.
        /// </summary>
        protected virtual void OnDisconnected(EventArgs e)
        { if (Disconnected != null){ Disconnected(this, e);} }
        /// <summary>Raises the <see cref="ConnectionEstablished">ConnectionEstablished</see> event.</summary>
        /// <param name="e"><see cref="System.EventArgs" /> indicating arguments being passed<seealso cref="System.EventArgs" /></param>
        protected virtual void OnConnectionEstablished(EventArgs e)
        { if (ConnectionEstablished != null){ConnectionEstablished(this, e);} }
		
        /// <summary>Allows the class to transform content in a specific way before sending it. Virtual function designed for overriding.</summary>
        /// <param name="originalData"><see cref="System.Byte[]" /> array containing the original data in network order</param>
        /// <returns>A <see cref="System.Byte[]" /> array to write to the socket stream<seealso cref="System.Byte[]" /></returns>
        protected virtual byte[] TransformBeforeSend(byte[] originalData)
        {
            return originalData;
        }
        /// <summary>Allows the class to transform content in a specific way before returning it to the caller. Virtual function designed for overriding.</summary>
        /// <param name="originalData">Data in network order to transform</param>
        /// <returns>Transformed data in native process order</returns>
        protected virtual byte[] TransformAfterReceive(byte[] originalData)
        {
            return originalData;
        }
        #endregion
        #region Private Methods
        private IPAddress ResolveHostName(string originalName)
        {
            ManagedDnsRecord[] records = null;
            int index;
            IPAddress result    = null;
            
            records = null;
            result  = null;
            index   = 0;
            DnsAddressRecord    tempRecord;
            // OnTheWireOnly queries the DNS server directly rather than a local cache.
            records = DnsQuery_W.PerformDnsQuery(originalName,DnsQueryType.Address,DnsQueryOption.OnTheWireOnly);
            if ((records != null) && (records.Length > 0))
            {
                int length = 0;

                length = records.Length;
                index       = 0;
                // Finds the first record that carries an address; if none does, index ends equal to
                // length and the result stays null.
                while (index < length)
                {
                    DnsAddressRecord currentAddy;

                    currentAddy = records[index].AddressRecord;
                    
                     if (currentAddy.IP != null) {break;}
                    index ++;
                }
                if (index < length)
                {
                    tempRecord = records[index].AddressRecord;
                    if (tempRecord.IP != null)
                    {
                        result = new IPAddress(tempRecord.IP.Address);
                    }
                }
            }
            records = null;
            return result;
        }
        private void LaunchPollingThread()
        {
            ThreadStart threadMethod = null;

            threadMethod = null;
            // Only one polling thread is started per connection; a second call while one exists
            // does nothing.
            if (_dataPollingThread == null)
            {
                _threadExecute          = true;
                threadMethod            = new ThreadStart(ExecutePollingThread);
                _dataPollingThread      = new Thread(threadMethod);
                // A background thread does not keep the process alive at exit.
                _dataPollingThread.IsBackground = true;
                _dataPollingThread.Start();
            }
        }
        private unsafe void ExecutePollingThread()
        {
            byte[]  data        = null;
            int bytesPending    = 0;
            
            data            = null;
            bytesPending    = 0;
            while ((_threadExecute) && (_socketHandle != null) && (!_socketHandle.IsClosed) && (!_socketHandle.IsInvalid))
            {
                bytesPending = Win32Socket.GetPendingReadByteCount(_socketHandle);
                // Checks the suspend flag so replies meant for a waiting call are not taken by the
                // poller.
                if ((bytesPending > 0) && (!this._suspendThreadReading) && (this.HasData))
                {
                    // Waits while Close holds the section, so the read never meets a handle
                    // being released; each Enter has its Leave.
                    Win32Kernel.EnterCriticalSection(_threadLock);
                    data = this.ReadAllBytes();
                    Win32Kernel.LeaveCriticalSection(_threadLock);
                    if (data != null)
                    {
                        // ReadAllBytes has already applied TransformAfterReceive.
                        this.OnDataReceived(new DataReceivedEventArgs(data));
                    }
                }
                // A 10 ms sleep keeps the poll from using a full processor core.
                Thread.Sleep(10);
            }
        }
        #endregion
        #endregion
    }
}
