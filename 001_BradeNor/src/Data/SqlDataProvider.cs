/*
 * Implements the data provider factory for SQL Server through SqlClient, returning new Sql
 * connections, commands, adapters, parameters, transactions and connection string builders. Inputs
 * that are not Sql types are rejected with ArgumentException, keeping objects from one provider
 * together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace BradeNor.Data
{
	public sealed class SqlDataProvider : IDataProvider
	{
		#region Constructor
		public SqlDataProvider()
		{ }
		#endregion
		#region Creation Methods
		public IDbConnection CreateConnection()
		{
			return (new SqlConnection());
		}
		
		public IDbConnection CreateConnection(string connectionInformation)
		{
			return (new SqlConnection(connectionInformation));
		}

		/// <summary>
		/// Creates a command with empty text bound to the given connection; the text must be set
		/// before execution.
		/// </summary>
		public IDbCommand CreateCommand(IDbConnection connection)
		{
			SqlConnection connect=null;
			connect=connection as SqlConnection;
			if (connect==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new SqlCommand(string.Empty, connect));
		}

		public IDbCommand CreateCommand(string commandText, IDbConnection connection)
		{
			SqlConnection connect=null;
			connect=connection as SqlConnection;
			if (connect==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new SqlCommand(commandText,connect));
		}


		public IDataAdapter CreateAdapter(IDbCommand command)
		{
			SqlCommand comm=null;
			comm=command as SqlCommand;
			if (comm==null)
				throw new ArgumentException(Properties.Resources.InvalidDataConnectTypeMsg, Properties.Resources.ConnectionArgumentName);
			return (new SqlDataAdapter(comm));
		}


		public IDataParameter CreateParameterInstance()
		{
			return (new SqlParameter());
		}

		/// <summary>
		/// The generic DbType is set so SqlParameter can derive its SqlDbType.
		/// </summary>
		public IDataParameter CreateParameterInstance(string parameterName, DbType parameterType, System.Data.ParameterDirection direction)
		{
			SqlParameter retValue=null;
			retValue=new SqlParameter { ParameterName=parameterName };
			retValue.DbType=parameterType;
			retValue.Direction=direction;
			return (retValue);			
		}

		/// <summary>
		/// Same as the named overload with an empty name.
		/// </summary>
		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection)
		{
			return (CreateTransactionInstance(parentConnection, string.Empty));
		}

		public IDbTransaction CreateTransactionInstance(IDbConnection parentConnection, string transactionName)
		{
			SqlTransaction retValue=null;
			if (parentConnection==null)
				throw new ArgumentNullException(Properties.Resources.ConnectionArgumentName);
			// Null is checked first, so only a non-null connection of another type gets
			// ArgumentException.
			if (!object.ReferenceEquals(parentConnection.GetType(), typeof(SqlConnection)))
				throw new ArgumentException(Properties.Resources.SqlDataRequiredMsg, Properties.Resources.ConnectionArgumentName);
			// The connection must already be open for BeginTransaction to succeed.
			retValue=(SqlTransaction)parentConnection.BeginTransaction();
			return (retValue);
		}

		public DbConnectionStringBuilder CreateConnectStringBuilder()
		{
			return (new SqlConnectionStringBuilder());
		}

		/// <summary>
		/// Malformed connection strings throw here.
		/// </summary>
		public DbConnectionStringBuilder CreateConnectStringBuilder(string connectString)
		{
			return (new SqlConnectionStringBuilder(connectString));
		}
		#endregion
	}
}
