namespace BradeNor
{
    /// <summary>
    /// Handles an event that carries DependentEventArgs.
    /// </summary>
    public delegate void DependentEventHandler(object sender, DependentEventArgs e);
}
