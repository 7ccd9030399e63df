namespace BradeNor.Data
{
    /// <summary>
    /// Handles an event that carries DataExceptionEventArgs.
    /// </summary>
    public delegate void DataExceptionEventHandler(object sender, DataExceptionEventArgs e);
}
