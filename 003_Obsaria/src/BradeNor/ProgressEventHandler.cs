namespace BradeNor
{
    /// <summary>
    /// Handles an event that carries ProgressEventArgs.
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
