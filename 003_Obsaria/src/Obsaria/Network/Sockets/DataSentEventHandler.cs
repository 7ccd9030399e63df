namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Handles the event raised when data has been sent.
    /// </summary>
    public delegate void DataSentEventHandler(object sender, DataSentEventArgs e);
}
