using System.Data;
using System.Data.Common;

namespace BradeNor.Data
{
	/// <summary>
	/// Creates the connections, commands, adapters, parameters, transactions and
	/// connection-string builders of one ADO.NET provider for the data actors and stored
	/// procedures.
	/// </summary>
	public interface IDataProvider
	{
		IDbConnection CreateConnection();
		IDbConnection CreateConnection(string connectionInformation);
		IDbCommand CreateCommand(IDbConnection connection);
		IDbCommand CreateCommand(string commandText, IDbConnection connection);
		IDataAdapter CreateAdapter(IDbCommand command);
		IDataParameter CreateParameterInstance();
		IDataParameter CreateParameterInstance(string parameterName, DbType parameterType, ParameterDirection direction);
		IDbTransaction CreateTransactionInstance(IDbConnection parentConnection);
		IDbTransaction CreateTransactionInstance(IDbConnection parentConnection, string transactionName);
		DbConnectionStringBuilder CreateConnectStringBuilder();
		DbConnectionStringBuilder CreateConnectStringBuilder(string connectString);
	}
}
