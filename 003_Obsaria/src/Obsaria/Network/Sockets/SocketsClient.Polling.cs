using System.Threading;

namespace Obsaria.Network.Sockets
{
    public partial class SocketsClient
    {
        /// <summary>
        /// Ends a polling loop (of a SocketsClient or a SocketsConnection) and waits briefly for
        /// its thread to leave it. Close calls this while it holds the lock that the thread takes
        /// to read, so the wait is bounded; the thread is not waited for when it calls Close itself
        /// from a DataReceived handler.
        /// </summary>
        internal static void StopPollingThread(ref Thread dataPollingThread, ref bool threadExecute)
        {
            Thread pollingThread = dataPollingThread;

            threadExecute = false;
            dataPollingThread = null;
            if ((pollingThread != null) && (pollingThread != Thread.CurrentThread))
            {
                pollingThread.Join(500);
            }
        }
    }
}
