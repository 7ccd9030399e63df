/*
 * Event data that keeps the byte array it was built with and returns that same instance from
 * DataSent, with no copy. After Dispose the field is null, so DataSent returns null, while the
 * array's contents stay as they were.
 */
using System;

namespace Obsaria.Network.Sockets {
    public class DataSentEventArgs : EventArgs, IDisposable {

        private byte[] _data;

        public DataSentEventArgs(byte[] data) {
            _data = data;
        }

        public byte[] DataSent {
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
