/*
 * Runs SQL through an IDataProvider, opening a fresh connection for every public call and
 * reporting failures through events instead of throwing them. Each call goes TryConnect, then the
 * work, then TryClose. TryConnect first opens a TCP socket to the host named by the connect
 * string's Server value, when that name resolves, and then tries the database connection, a second
 * time if the first fails. TryClose closes the connection, then that socket, then the session
 * object. On failure callers get null, 0, false or a failed StoredProcedureResult, so the events
 * are the only way to learn why.
 */
using System;
using System.Data;

namespace BradeNor.Data
{
    public abstract class DataActorBase : DisposableObjectBase
    {
        #region Member declarations and definitions

        /// <summary>
        /// Source of connections, builders, commands, adapters and transactions. Dispose clears it,
        /// after which the data calls fail on it with NullReferenceException.
        /// </summary>
        private IDataProvider _provider;
        private String _connectString = String.Empty;
        /// <summary>
        /// Created in both constructors. TryClose calls CloseSession on it after every close, and
        /// Dispose disposes it.
        /// </summary>
        private Obsaria.Win32.ImpersonationSession _session;
        /// <summary>
        /// Set by OpenBackgroundConnection during each TryConnect and reset by
        /// CloseBackgroundConnection in TryClose. It stays null when the Server value is absent,
        /// doesn't resolve, or refuses the connection.
        /// </summary>
        private System.Net.Sockets.Socket _backgroundConnection;
        /// <summary>
        /// ConnectionSuccess fires once per opened connection. ConnectionFailure fires for each
        /// failed open attempt, so a TryConnect that fails both attempts raises it twice.
        /// </summary>
        public event ConnectionEventHandler ConnectionSuccess;
        public event ExceptionEventHandler ConnectionFailure;
        public event DataExceptionEventHandler DataException;
        public event ExceptionEventHandler ExceptionCaught;

        #endregion

        #region Construction / Finalization logic

        /// <summary>
        /// Leaves the connect string empty, so ConnectString must be set before any data call. A
        /// null provider throws ArgumentNullException carrying the resource-held parameter name.
        /// </summary>
        protected DataActorBase(IDataProvider provider) : base()
        {
            if (provider == null) throw new ArgumentNullException(Properties.Resources.ProviderArgumentName);
            _provider = provider;
            _session = new Obsaria.Win32.ImpersonationSession();
        }

        /// <summary>
        /// Same as the one-argument constructor, but stores connectionString exactly as given,
        /// including null or empty.
        /// </summary>
        protected DataActorBase(IDataProvider provider, String connectionString)
            : base()
        {
            if (provider == null) throw new ArgumentNullException(Properties.Resources.ProviderArgumentName);
            _provider = provider;
            _connectString = connectionString;
            _session = new Obsaria.Win32.ImpersonationSession();
        }

        #endregion

        #region Dispose logic

        /// <summary>
        /// The session is disposed only on the first call made with disposing true. The fields are
        /// cleared on every call, whatever disposing is, before the base runs its own logic.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if ((base.Disposed == false))
            {
                if (disposing == true)
                {
                    if (_session != null) _session.Dispose();
                }
            }

            _session = null;
            _provider = null;
            _connectString = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Property definitions

        public String ConnectString
        {
            get { return _connectString; }

            set { _connectString = value; }
        }

        #endregion

        #region Utility members

        /// <summary>
        /// Returns an open connection, or null after both attempts fail. The caller owns the result
        /// and hands it to TryClose.
        /// </summary>
        protected virtual IDbConnection TryConnect()
        {
            IDbConnection dbConnection = null;
            System.Data.Common.DbConnectionStringBuilder builder = null;
            String source = null;

            // The builder only serves to read the Server value; the connection itself is created
            // from the raw string.
            builder = _provider.CreateConnectStringBuilder(_connectString);
            // The Server value, if the string has one, is the host name for the background socket.
            source = builder.ContainsKey("Server") ? (String)builder["Server"] : null;

            // Open background connection to server, if one exists.
            OpenBackgroundConnection(source);

            dbConnection = _provider.CreateConnection(_connectString);
            try
            {
                dbConnection.Open();
                OnConnectionSuccess(new ConnectionEventArgs(dbConnection));
            }
            catch (Exception e)
            {
                // Pauses 100 ms and pumps the Windows Forms message queue on the calling thread
                // before raising ConnectionFailure.
                System.Threading.Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();

                OnConnectionFailure(new ExceptionEventArgs(e));

                // The failed connection is disposed and nulled, so the check below starts the
                // second attempt.
                dbConnection.Dispose();
                dbConnection = null;
                GC.Collect();
            }

            // If the connection was not successful, try to open it again under an
            // impersonated session.
            if (dbConnection == null)
            {
                System.Threading.Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();

                // Uses the same connect string as the first try. If it also fails, it returns null
                // and raises ConnectionFailure a second time.
                dbConnection = TryConnectImpersonated();
                GC.Collect();
            }

            return dbConnection;
        }

        /// <summary>
        /// Makes a single attempt. On success it raises ConnectionSuccess and returns the open
        /// connection; on failure it raises ConnectionFailure, disposes the connection and returns
        /// null.
        /// </summary>
        protected virtual IDbConnection TryConnectImpersonated()
        {
            IDbConnection dbConnection = null;

            dbConnection = _provider.CreateConnection(_connectString);
            try
            {
                dbConnection.Open();
                OnConnectionSuccess(new ConnectionEventArgs(dbConnection));
            }
            catch (Exception e)
            {
                OnConnectionFailure(new ExceptionEventArgs(e));
                dbConnection.Dispose();
                dbConnection = null;
            }

            return dbConnection;
        }

        /// <summary>
        /// A null connection is allowed: the background socket and the session are still closed.
        /// Close or Dispose errors go to ExceptionCaught and don't stop those later steps.
        /// </summary>
        protected virtual void TryClose(IDbConnection connection)
        {
            if (connection != null)
            {
                try
                {
                    connection.Close();
                    connection.Dispose();
                }
                catch (Exception e)
                {
                    OnExceptionCaught(new ExceptionEventArgs(e));
                }
            }

            CloseBackgroundConnection();
            _session.CloseSession();
        }

        #endregion

        #region Event handling methods

        /// <summary>
        /// Each On method raises its event only when a handler is attached. Override it to act
        /// before, or instead of, the raise.
        /// </summary>
        protected virtual void OnConnectionSuccess(ConnectionEventArgs e )
        {
            if (ConnectionSuccess != null) ConnectionSuccess(this, e);
        }

        protected virtual void OnConnectionFailure(ExceptionEventArgs e )
        {
            if (ConnectionFailure != null) ConnectionFailure(this, e);
        }

        protected virtual void OnDataException(DataExceptionEventArgs e)
        {
            if (DataException != null) DataException(this, e);
        }

        protected virtual void OnExceptionCaught(ExceptionEventArgs e)
        {
            if (ExceptionCaught != null) ExceptionCaught(this, e);
        }

        #endregion

        #region Abstaction methods

        /// <summary>
        /// Fills a new DataSet with every result set that sql returns. It returns null when no
        /// connection opens or when a DataException is thrown. For any other exception,
        /// ExceptionCaught fires and the DataSet is still returned, possibly empty or partly
        /// filled.
        /// </summary>
        public DataSet GetDataset(String sql)
        {
            DataSet output = null;
            IDbCommand command = null;
            IDataAdapter adaptor = null;
            IDbConnection connection = null;

            connection = TryConnect();
            if (connection != null)
            {
                command = _provider.CreateCommand(sql, connection);
                adaptor = _provider.CreateAdapter(command);

                output = new DataSet();
                // Locale follows the calling thread's culture, which governs culture-sensitive
                // string comparison and sorting in the filled tables.
                output.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    adaptor.Fill(output);
                }
                catch (DataException sqlExp)
                {
                    OnDataException(new DataExceptionEventArgs(sqlExp));

                    output.Dispose();
                    output = null;
                }
                catch (Exception exp)
                {
                    OnExceptionCaught(new ExceptionEventArgs(exp));
                }

                ((IDisposable)adaptor).Dispose();
                command.Dispose();

                TryClose(connection);
                connection.Dispose();
            }

            return output;
        }

        /// <summary>
        /// Returns a copy of the first table only, so the DataSet can be cleared and disposed.
        /// Further tables are dropped. It returns null when the query failed or produced no table.
        /// </summary>
        public DataTable GetTable(String sql)
        {
            DataSet tempDataset = null;
            DataTable output = null;

            tempDataset = GetDataset(sql);

            if (tempDataset != null)
            {
                if (tempDataset.Tables.Count > 0)
                    output = tempDataset.Tables[0].Copy();

                tempDataset.Clear();
                tempDataset.Dispose();
            }

            return output;
        }

        /// <summary>
        /// The connection stays open for the reader and closes with it; the background socket
        /// stays open after this returns. Returns null when connecting or executing fails.
        /// </summary>
        public IDataReader GetReader(String sql)
        {
            IDataReader output = null;
            IDbCommand command = null;
            IDbConnection connection = null;

            connection = TryConnect();
            if (connection != null)
            {
                command = _provider.CreateCommand(sql, connection);
                try
                {
                    // CloseConnection ties the connection's close to the reader's close.
                    output = command.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch (DataException sqlExp)
                {
                    OnDataException(new DataExceptionEventArgs(sqlExp));

                    if (output != null)
                    {
                        output.Close();
                        output.Dispose();
                    }
                    output = null;
                }
                catch (Exception exp)
                {
                    OnExceptionCaught(new ExceptionEventArgs(exp));
                }

                // A reader needs its command to close the connection with it.
                if (output == null)
                {
                    // On success neither the command nor the session is closed here; TryClose runs
                    // only when no reader came back.
                    command.Dispose();
                    TryClose(connection);
                }
            }

            return output;
        }

        /// <summary>
        /// Runs sql inside its own transaction and returns the number of rows affected. Null or
        /// empty sql throws ArgumentNullException before connecting, and 0 comes back when no
        /// connection opens.
        /// </summary>
        public Int32 ExecuteSql(String sql)
        {
            Int32 affectedCount = 0;
            IDbCommand command = null;
            IDbConnection connection = null;
            IDbTransaction transaction = null;

            if ((sql == null) || (sql.Length == 0)) throw new ArgumentNullException(Properties.Resources.SqlArgumentName);

            connection = TryConnect();
            if (connection != null)
            {
                transaction = _provider.CreateTransactionInstance(connection);
                command = _provider.CreateCommand(sql, connection);
                command.Transaction = transaction;
                try
                {
                    affectedCount = command.ExecuteNonQuery();
                    // affectedCount is already set at this point, so if Commit throws, the
                    // rollback runs and the earlier count is still returned.
                    transaction.Commit();
                }
                catch (DataException sqlExp)
                {
                    OnDataException(new DataExceptionEventArgs(sqlExp));
                    transaction.Rollback();
                }
                catch (Exception exp)
                {
                    OnExceptionCaught(new ExceptionEventArgs(exp));
                    transaction.Rollback();
                }

                transaction.Dispose();
                command.Dispose();

                TryClose(connection);
            }

            return affectedCount;
        }
	  
        /// <summary>
        /// Hands the open connection to the procedure, which runs and builds its own result. The
        /// connection is then closed through TryClose.
        /// </summary>
        public StoredProcedureResult ExecuteStoredProcedure(StoredProcedureBase procedure)
        {
            StoredProcedureResult returnData = null;
            IDbConnection connection = null;

            if ((procedure == null)) throw new ArgumentNullException( Properties.Resources.ProcedureArgumentName );

            connection = TryConnect();
            if (connection != null)
            {
                returnData = procedure.Execute(connection);
                TryClose(connection);
            }
            else
            {
                // No connection: this branch builds a failed result carrying a DataException with
                // the resource-held message, so it never returns null.
                returnData = new StoredProcedureResult();
                returnData.Success = false;
                returnData.LastException = new DataException(Properties.Resources.DatabaseConnectFailMsg);
            }

            return returnData;
        }

        /// <summary>
        /// True only when TryConnect returned a connection in the Connecting or Open state. That
        /// connection is closed again before returning.
        /// </summary>
        public Boolean TestConnectivity()
        {
            IDbConnection connection = null;
            Boolean output = false;

            connection = TryConnect();
            if (connection != null)
            {
                output = connection.State == ConnectionState.Connecting ||
                         connection.State == ConnectionState.Open;

                TryClose(connection);
            }

            connection = null;
            return output;
        }

        /// <summary>
        /// Resolves serverName and connects a TCP socket on fixed port 1433. A null or unresolvable
        /// name makes GetHostEntry throw; that is swallowed, so no socket opens and TryConnect
        /// carries on.
        /// </summary>
        private void OpenBackgroundConnection(String serverName)
        {
            System.Net.IPHostEntry dnsResult = null;

            try
            {
                dnsResult = System.Net.Dns.GetHostEntry(serverName);
            }
            catch
            {
            }

            if (dnsResult != null && dnsResult.AddressList.Length > 0)
            {
                try
                {
                    _backgroundConnection = new System.Net.Sockets.Socket(
                        System.Net.Sockets.AddressFamily.InterNetwork,
                        System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);

                    // Only the first resolved address is tried. A failed Connect is caught below,
                    // where the socket is closed and the field reset to null.
                    System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(dnsResult.AddressList[0], 1433);
                    _backgroundConnection.Connect(endPoint);
                }
                catch
                {
                    _backgroundConnection.Close();
                    _backgroundConnection = null;
                }
            }

            GC.Collect();
        }

        /// <summary>
        /// Disconnect and Close are wrapped separately, so a failing Disconnect still lets Close
        /// run. The field ends null either way.
        /// </summary>
        private void CloseBackgroundConnection()
        {
            if (_backgroundConnection != null)
            {
                try
                {
                    _backgroundConnection.Disconnect(false);
                }
                catch
                {
                }
                try
                {
                    _backgroundConnection.Close();
                }
                catch
                {
                }
                _backgroundConnection = null;
            }

            GC.Collect();
        }

        #endregion
    }
}
