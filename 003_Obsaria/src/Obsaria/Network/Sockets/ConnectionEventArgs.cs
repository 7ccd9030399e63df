/*
 * Event data that wraps one ISocketConnection for handlers to read. Dispose only drops this
 * object's reference and calls nothing on the connection, so whoever owns the connection must
 * close it.
 */
using System;

namespace Obsaria.Network.Sockets {
    public class ConnectionEventArgs : EventArgs, IDisposable {

        private ISocketConnection _connectedSocket;

        public ConnectionEventArgs(ISocketConnection newSocket) {
            _connectedSocket = newSocket;
        }

        public ISocketConnection SocketConnection {
            get {
                return _connectedSocket;
            }
        }

        #region Dispose Code

        #region IDisposable Members

        private void ReleaseObjectReferences() {
            _connectedSocket = null;
        }

        /// <summary>
        /// Virtual so ConnectionRequestEventArgs can chain its own cleanup to this one.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseObjectReferences();
            }
        }


        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
