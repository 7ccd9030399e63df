namespace BradeNor.Data
{
    /// <summary>
    /// The result a stored procedure call is run for: nothing, a row count, a table or a dataset.
    /// </summary>
    public enum StoredProcedureResultType
    {
        None = 0,
        RowCount,
        DataTable,
        DataSet,
    }
}
