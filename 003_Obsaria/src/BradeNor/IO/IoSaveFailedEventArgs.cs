/*
 * Event data that holds a file name and an optional exception that handlers can read but not
 * change. Disposing sets both references to null and calls nothing on the exception object itself.
 */
using System;


namespace BradeNor.IO {
    public class IoSaveFailedEventArgs : EventArgs, IDisposable {
        private string _fileName;
        private Exception _ioException;
        public IoSaveFailedEventArgs(string fileName, Exception exception) {
            _fileName = fileName;
            _ioException = exception;
        }
        /// <summary>
        /// With this overload IOException returns null, so a handler cannot assume a cause is
        /// attached.
        /// </summary>
        public IoSaveFailedEventArgs(string fileName) {
            _fileName = fileName;
            _ioException = null;
        }
        public IoSaveFailedEventArgs() {
            _fileName = null;
            _ioException = null;
        }
        public string FileName {
            get {
                return _fileName;
            }
        }
        public Exception IOException {
            get {
                return _ioException;
            }
        }
        #region Dispose Code

        #region IDisposable Members
        private void ReleaseObjectReferences() {
            _fileName = null;
            _ioException = null;
        }

        /// <summary>
        /// Dispose(false) leaves the references in place; only the true path clears them, and a
        /// second Dispose call just clears them again.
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
