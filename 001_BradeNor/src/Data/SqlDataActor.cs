using System.Data.OleDb;
using System.Data.SqlClient;

namespace BradeNor.Data
{
	/// <summary>Manages all data-access requests against a SQL Server database.</summary>
	public sealed class SqlDataActor : DataActorBase
	{
		/// <summary>Creates a new instance of the Sql Data Actor class.</summary>
		public SqlDataActor() : base(new SqlDataProvider())
		{
		}

		/// <summary>Creates a new instance of the Sql Data Actor class using the specified connection string.</summary>
		/// <param name="connectionString">The connection string to use.</param>
		public SqlDataActor(string connectionString) : base(new SqlDataProvider(), connectionString)
		{
		}
	}
}
