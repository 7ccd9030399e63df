/*
 * Binds a named stored procedure to a new SqlDataProvider through StoredProcedureBase.
 */
namespace BradeNor.Data
{
	public class SqlStoredProcedure : StoredProcedureBase
	{
		#region Constructors

		public SqlStoredProcedure(string procedureName) : base(procedureName, new SqlDataProvider())
		{
		}

		#endregion
	}
}
