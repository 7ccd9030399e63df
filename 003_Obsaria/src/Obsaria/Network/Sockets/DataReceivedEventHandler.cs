namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// Handles the event raised when data has been received.
    /// </summary>
    public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}
