using System;
using System.Threading;

using BradeNor;

namespace Obsaria.Network.Sockets
{
	/// <summary>
	/// Contains a collection of <see cref="ISocketConnection">ISocketConnection</see>
	/// instances, used for managing multiple sockets.
	/// </summary>
	public class SocketsConnectionManager : AiObjectBase
	{
		#region Events
		/// <summary>Event fired when data is received.</summary>
		public event DataReceivedEventHandler DataReceived;
		/// <summary>
		/// Event fired when data is sent.
		/// </summary>
		public event DataSentEventHandler DataSent;

        public event ConnectionEventHandler ClientDisconnect;
		#endregion
		#region Private Data Members
        private SocketsConnectionCollection _connections;
        /// <summary>
        /// Held by Add, CloseAll and Dispose, so a CloseAll on AsyncCloseAll's thread and a call on
        /// another thread never move the list's cursor or change the list together.
        /// </summary>
        private object _listLock = new object();
		#endregion
		#region Ctor
		/// <summary>
		/// Constructor for the socket connection manager.
		/// </summary>
		public SocketsConnectionManager() : base()
		{
            bool _complete = false;
            try
            {
                _connections = new SocketsConnectionCollection();
                _complete = true;
            }
            finally
            { if (!_complete) { base.Dispose(true); } }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the total number of seessions in the manager
        /// </summary>
        public int Count
        {
            get
            {
                int result = 0;
                if (_connections != null)
                { result = _connections.Count; }
                return result;
            }
        }
        #endregion
        #region Methods
        #region Public Methods
        /// <summary>
		/// Add a new session to the manager.
		/// </summary>
		/// <param name="newInstance">new <see cref="ISocketConnection">ISocketConnection</see> instance to add.</param>
		public void Add(ISocketConnection newInstance)
		{
            if (newInstance != null)
            {
                lock (_listLock)
                {
                    // Marks this region so the runtime knows an abort here could leave the list and
                    // event wiring out of step.
                    System.Threading.Thread.BeginCriticalRegion();
                    _connections.Add(newInstance);
                    // Matches the exact type only; a subclass is added but its events are not
                    // forwarded.
                    if (newInstance.GetType() == typeof(SocketsClient))
                    {
                        ((SocketsClient)newInstance).DataReceived += new DataReceivedEventHandler(HandleDataReception);
                        ((SocketsClient)newInstance).DataSent += new DataSentEventHandler(HandleDataSend);
                        ((SocketsClient)newInstance).Disconnected += new EventHandler( HandleDisconnect );
                    }
                    else if (newInstance.GetType() == typeof(SocketsConnection))
                    {
                        ((SocketsConnection)newInstance).DataReceived += new DataReceivedEventHandler(HandleDataReception);
                        ((SocketsConnection)newInstance).DataSent += new DataSentEventHandler(HandleDataSend);
                        ((SocketsConnection)newInstance).Disconnected += new EventHandler( HandleDisconnect );
                    }
                    System.Threading.Thread.EndCriticalRegion();
                }
            }
		}
        /// <summary>
        /// Adds a range of socket to the connections list
        /// </summary>
        /// <param name="newInstanceList">New list of <see cref="ISocketConnection">ISocketConnection</see> instances to add</param>
        public void AddRange(ISocketConnection[] newInstanceList)
        {
            foreach (ISocketConnection currentPair in newInstanceList)
            {Add(currentPair);}
        }
        /// <summary>
        /// Closes all the <see cref="Obsaria.Network.Sockets.SocketsClient">SocketsClient</see> sessions in the collection.
        /// </summary>
        public void CloseAll()
        {
            SocketsConnection connection         = null;
            SocketsClient client                 = null;

            connection              = null;
            client                  = null;

            System.Threading.Thread.BeginCriticalRegion();
            lock (_listLock)
            {
                if (_connections != null)
                {
                    _connections.MoveFirst();
                    // Closes every connection first, so each raises Disconnected while the manager is
                    // still subscribed.
                    while (!_connections.Eof) { _connections.Value.Close(); _connections.MoveNext(); }
                    _connections.MoveFirst();
                    while (!_connections.Eof)
                    {
                        if (_connections.Value.GetType() == typeof(SocketsClient))
                        {
                            client = (SocketsClient)_connections.Value;
                            // Removing a new delegate works because delegates with the same target and
                            // method compare equal.
                            client.DataReceived -= new DataReceivedEventHandler(HandleDataReception);
                            client.DataSent -= new DataSentEventHandler(HandleDataSend);
                            client.Disconnected -= new EventHandler(HandleDisconnect);
                            if (client != null) { client.Dispose(); }
                        }
                        else if (_connections.Value.GetType() == typeof(SocketsConnection))
                        {
                            connection = (SocketsConnection)_connections.Value;
                            connection.DataReceived -= new DataReceivedEventHandler(HandleDataReception);
                            connection.DataSent -= new DataSentEventHandler(HandleDataSend);
                            connection.Disconnected -= new EventHandler(HandleDisconnect);
                            if (connection != null) { connection.Dispose(); }
                        }
                         // Close is called again after Dispose; it has no effect once the handle is
                         // null.
                         _connections.Value.Close(); _connections.MoveNext();
                    }
                    // Empties the list so a later CloseAll or Dispose finds nothing to close.
                    _connections.ClearAndDispose();
                }
            }
            System.Threading.Thread.EndCriticalRegion();
        }
        /// <summary>Launches CloseAll method in a its own thread and returns.</summary>
        public void AsyncCloseAll()
        {
			Thread newThread = null;

			newThread = null;
			// Runs on a background thread so the caller does not wait for sockets to shut down.
			newThread = new Thread( new ThreadStart(CloseAll) );
			newThread.IsBackground = true;
			newThread.Priority = System.Threading.ThreadPriority.AboveNormal;
			newThread.Start();
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Virtual method that can be overridden in derived classes to perform processing
        /// when data has been received from a client.
        /// </summary>
        /// <param name="e">A <see cref="Obsaria.Network.Sockets.DataReceivedEventArgs">DataReceivedEventArgs</see> containing event data.</param>
        protected virtual void OnDataReceived(ISocketConnection client, DataReceivedEventArgs e)
        { if (DataReceived != null) { DataReceived(client, e); } }
        /// <summary>
        /// Virtual method that can be overridden in derived classes to perform processing
        /// when data has been sent to a client.
        /// </summary>
        /// <param name="e">A <see cref="Obsaria.Network.Sockets.DataSentEventArgs">DataSentEventArgs</see> containing event data.</param>
        protected virtual void OnDataSent( ISocketConnection client, DataSentEventArgs e )
        { if (DataSent != null) { DataSent(client, e); } }
        /// <summary>Virtual method that can be overridden in derived classes to perform processing
        /// when a client has disconnected from the server.</summary>
        protected virtual void OnClientDisconnect(ConnectionEventArgs e)
        { if (ClientDisconnect != null) { ClientDisconnect(this, e); } }
        #endregion
        #region Private Methods
        private void HandleDataReception( object sender, DataReceivedEventArgs e )
        { OnDataReceived((ISocketConnection)sender, e); }
        private void HandleDataSend(object sender, DataSentEventArgs e)
        { OnDataSent((ISocketConnection)sender, e); }
        private void HandleDisconnect( object sender, EventArgs e)
        {
            ConnectionEventArgs args = null;

            args = null;
            args = new ConnectionEventArgs( (ISocketConnection)sender);
            OnClientDisconnect(args);
            // The arguments are disposed right after handlers return, so handlers must not keep
            // them.
            if (args != null) { args.Dispose(); }
        }
        #endregion
        #endregion
        #region Overrides
        /// <summary>
        /// Overridden method that is called by the Dispose method.
        /// </summary>
        /// <param name="disposing"><c>True</c> when explicity disposed by user code, <c>false</c> when
        /// called through destructor.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                try
                {
                    lock (_listLock)
                    {
                        #region Managed Objects
                        if (!Disposed)
                        {
                            // CloseAll already empties and disposes the list; the calls below then
                            // only dispose the empty collection.
                            this.CloseAll();
                            if (_connections != null)
                            {
                                _connections.ClearAndDispose();
                                if (_connections != null) { _connections.Dispose(); }
                            }
                        }
                        #endregion
                        _connections = null;
                    }
                }
                finally
                {base.Dispose(true);}
            }
            else
            {
                try
                {
                    #region Managed Objects
                    // The finalizer path also closes all connections, which may already have been
                    // finalized themselves.
                    if (!Disposed)
                    {
                        this.CloseAll();
                        if (_connections != null)
                        {
                            _connections.ClearAndDispose();
                            if (_connections != null) { _connections.Dispose(); }
                        }
                    }
                    #endregion
                    _connections = null;
                }
                finally
                {base.Dispose(false);}
            }
        }
        #endregion
    }
}
