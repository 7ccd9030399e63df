/*
 * Implements the data provider factory for OLE DB: each create method returns a new OleDb
 * connection, command, adapter, parameter, transaction or connection string builder. Methods that
 * accept a connection or command cast it to the OleDb type and throw ArgumentException when it is
 * not one, so objects from different providers cannot be combined.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace BradeNor.Data
{
	public sealed class OleDBDataProvider : IDataProvider
	{
		#region Constructor
		public OleDBDataProvider()
		{ }
		#endregion
		#region Creation Methods
		public IDbConnection CreateConnection()
		{
			return (new OleDbConnection());
		}
		
		public IDbConnection CreateConnection(string connectionInformation)
		{
			return (new OleDbConnection(connectionInformation));
		}

		/// <summary>
		/// The command starts with empty text; the caller sets CommandText before executing.
		/// </summary>
		public IDbCommand CreateCommand(IDbConnection connection)
		{
			OleDbConnection connect=null;
			connect=connection as OleDbConnection;
			if (connect==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new OleDbCommand(string.Empty, connect));
		}

		public IDbCommand CreateCommand(string commandText, IDbConnection connection)
		{
			OleDbConnection connect=null;
			connect=connection as OleDbConnection;
			if (connect==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new OleDbCommand(commandText,connect));
		}


		public IDataAdapter CreateAdapter(IDbCommand command)
		{
			OleDbCommand comm=null;
			comm=command as OleDbCommand;
			if (comm==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, "command");
			return (new OleDbDataAdapter(comm));
		}


		public IDataParameter CreateParameterInstance()
		{
			return (new OleDbParameter());
		}

		/// <summary>
		/// Setting DbType lets OleDbParameter choose its matching OleDb type.
		/// </summary>
		public IDataParameter CreateParameterInstance(string parameterName, DbType parameterType, System.Data.ParameterDirection direction)
		{
			OleDbParameter retValue=null;
			retValue=new OleDbParameter { ParameterName=parameterName };
			retValue.DbType=parameterType;
			retValue.Direction=direction;
			return (retValue);			
		}

		/// <summary>
		/// Passes an empty transaction name to the full overload.
		/// </summary>
		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection)
		{
			return (CreateTransactionInstance(parentConnection, string.Empty));
		}

		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection, string transactionName)
		{
			OleDbTransaction retValue=null;
			if (parentConnection==null)
				throw new ArgumentNullException(Properties.Resources.ParentConnectionArgumentName);
			// Checks the exact runtime type after the null check, so a null connection gets
			// ArgumentNullException rather than ArgumentException.
			if (!object.ReferenceEquals(parentConnection.GetType(), typeof(OleDbConnection)))
				throw new ArgumentException(Properties.Resources.OleDbRequiredMsg, Properties.Resources.ParentConnectionArgumentName);
			// BeginTransaction requires an open connection and throws if it is closed.
			retValue=(OleDbTransaction)parentConnection.BeginTransaction();
			return (retValue);
		}

		public DbConnectionStringBuilder CreateConnectStringBuilder()
		{
			return (new OleDbConnectionStringBuilder());
		}

		/// <summary>
		/// Parses the given connection string, throwing on malformed text.
		/// </summary>
		public DbConnectionStringBuilder CreateConnectStringBuilder(string connectString)
		{
			return (new OleDbConnectionStringBuilder(connectString));
		}
		#endregion
	}
}
