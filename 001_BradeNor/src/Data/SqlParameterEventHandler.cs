namespace BradeNor.Data
{
    /// <summary>
    /// Handles an event that carries SqlParameterEventArgs.
    /// </summary>
    public delegate void SqlParameterEventHandler(object sender, SqlParameterEventArgs e);
}
