namespace BradeNor
{
    /// <summary>
    /// Handles an event that carries FileStreamEventArgs.
    /// </summary>
    public delegate void FileStreamEventHandler(object sender, FileStreamEventArgs e);
}
