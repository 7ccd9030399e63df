namespace BradeNor.Data
{
    /// <summary>
    /// Handles an event that carries ConnectionEventArgs.
    /// </summary>
    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);
}
