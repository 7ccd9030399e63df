namespace BradeNor
{
    /// <summary>
    /// Handles an event that carries ExceptionEventArgs.
    /// </summary>
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
