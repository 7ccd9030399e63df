using System.Threading;

namespace Obsaria.Network.Sockets
{
    public partial class SocketsClient
    {
        /// <summary>
        /// Ends the polling loop and waits briefly for the thread to leave it. Close calls this
        /// while it holds the lock that the thread takes to read, so the wait is bounded; the
        /// thread is not waited for when it calls Close itself from a DataReceived handler.
        /// </summary>
        private void StopPollingThread()
        {
            Thread pollingThread = _dataPollingThread;

            _threadExecute = false;
            _dataPollingThread = null;
            if ((pollingThread != null) && (pollingThread != Thread.CurrentThread))
            {
                pollingThread.Join(500);
            }
        }
    }
}
