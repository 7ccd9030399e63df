using System.Threading;

namespace BradeNor
{
    public unsafe partial class SignaledObjectEvent
    {
        /// <summary>
        /// Ends the AsyncWait thread and waits for it, unless it is the calling thread. The thread
        /// sets the run flag itself when it starts, so the flag is cleared again until it ends.
        /// </summary>
        private void StopThread()
        {
            Thread waitThread = this._asyncWaitThread;
            while ((waitThread != null) && (waitThread != Thread.CurrentThread) && waitThread.IsAlive)
            {
                this._executeThread = false;
                waitThread.Join(20);
            }
            this._executeThread = false;
        }
    }
}
