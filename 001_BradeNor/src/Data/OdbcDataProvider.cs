/*
 * Hands out ODBC connections, commands, adapters, parameters, transactions and connection-string
 * builders through IDataProvider. The shorter overloads forward to the longer ones with an empty
 * string. Methods that take a connection or command first check it is the ODBC type, so callers
 * must pass objects this provider, or ODBC code, created.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.Common;

namespace BradeNor.Data
{
	/// <summary>
	/// Creates ODBC connections, commands, adapters, parameters, transactions and
	/// connection-string builders behind IDataProvider. Methods that take a connection or command
	/// refuse any other provider's type.
	/// </summary>
	public sealed class OdbcDataProvider : IDataProvider
	{
		#region Constructor
		public OdbcDataProvider()
		{ }
		#endregion
		#region Creation Methods
		public IDbConnection CreateConnection()
		{
			return (new OdbcConnection());
		}
		
		public IDbConnection CreateConnection(string connectionInformation)
		{
			return (new OdbcConnection(connectionInformation));
		}

		public IDbCommand CreateCommand(IDbConnection connection)
		{
			return (CreateCommand(string.Empty, connection));
		}

		public IDbCommand CreateCommand(string commandText, IDbConnection connection)
		{
			OdbcConnection connect=null;
			connect=connection as OdbcConnection;
			// A null connection and another provider's connection both fail the cast and land
			// here, so the caller gets an ArgumentException instead of a later invalid cast.
			if (connect==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new OdbcCommand(commandText,connect));
		}

		public IDataAdapter CreateAdapter(IDbCommand command)
		{
			OdbcCommand comm=null;
			comm=command as OdbcCommand;
			// As with connections, the adapter needs an OdbcCommand, so a null command or another
			// provider's command is refused here.
			if (comm==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, "command");
			return (new OdbcDataAdapter(comm));
		}

		public IDataParameter CreateParameterInstance()
		{
			return (new OdbcParameter());
		}

		public IDataParameter CreateParameterInstance(string parameterName, DbType parameterType, System.Data.ParameterDirection direction)
		{
			OdbcParameter retValue=null;
			retValue=new OdbcParameter();
			retValue.ParameterName=parameterName;
			retValue.DbType=parameterType;
			retValue.Direction=direction;
			return (retValue);			
		}

		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection)
		{
			return (CreateTransactionInstance(parentConnection, string.Empty));
		}

		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection, string transactionName)
		{
			if (parentConnection==null)
				throw new ArgumentNullException(Properties.Resources.ParentConnectionArgumentName);
			// The exact runtime type is compared, so only OdbcConnection itself passes this check,
			// not a type derived from it.
			if (!object.ReferenceEquals(parentConnection.GetType(), typeof(OdbcConnection)))
				throw new ArgumentException(Properties.Resources.OdbcRequiredMsg, Properties.Resources.ParentConnectionArgumentName);
			// The transaction is begun on the given connection itself, which must already be open
			// for BeginTransaction to succeed.
			return ((OdbcTransaction)parentConnection.BeginTransaction());
		}

		public DbConnectionStringBuilder CreateConnectStringBuilder()
		{
			return (new OdbcConnectionStringBuilder());
		}

		public DbConnectionStringBuilder CreateConnectStringBuilder(string connectString)
		{
			return (new OdbcConnectionStringBuilder(connectString));
		}
		#endregion
	}
}
