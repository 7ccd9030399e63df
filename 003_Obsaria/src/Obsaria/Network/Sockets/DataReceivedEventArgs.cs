/*
 * Event data that holds the byte array given to the constructor, and the property returns that
 * same array rather than a copy, so a change made through one holder is seen by all. Dispose only
 * nulls the reference and leaves the bytes untouched.
 */
using System;

namespace Obsaria.Network.Sockets {
    public class DataReceivedEventArgs : EventArgs, IDisposable {
        private byte[] _data;
        public DataReceivedEventArgs(byte[] data) {
            _data = data;
        }

        public byte[] DataRecieved {
            get {
                return _data;
            }
        }

        #region Dispose Code

        #region IDisposable Members
        private void ReleaseObjectReferences() {
            _data = null;
        }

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
