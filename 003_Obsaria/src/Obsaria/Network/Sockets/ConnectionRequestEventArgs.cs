/*
 * Connection event data with a settable Allow flag that handlers write to give their answer. The
 * field has no initializer, so the flag stays false unless some handler sets it.
 */
namespace Obsaria.Network.Sockets {
    public class ConnectionRequestEventArgs : ConnectionEventArgs {

        private bool _allow;

        public ConnectionRequestEventArgs(ISocketConnection newSocket)
            : base(newSocket) {
        }

        public bool Allow {
            get {
                return _allow;
            }
            set {
                _allow = value;
            }
        }

        #region Dispose Code

        private void ReleaseObjectReferences() {
        }

        /// <summary>
        /// base.Dispose(true) sits in finally, so the socket reference is still cleared if this
        /// class's release step throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    ReleaseObjectReferences();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        #endregion
    }
}
