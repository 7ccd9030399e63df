namespace BradeNor.Data
{
    /// <summary>
    /// The kind of database named by the DatabaseType application setting; 0 is SQL Server.
    /// </summary>
    public enum DataSourceType
    {
        SqlServer = 0,
        OleDB = 1,
        Odbc = 2,
    }
}
