/*
 * Event data that holds a file name and, when the raising code has one, the exception behind the
 * failure. Both are fixed at construction and read-only to handlers, and Dispose only sets the two
 * references to null, so a handler that keeps the args past Dispose sees nulls.
 */
using System;


namespace BradeNor.IO {
    public class IoLoadFailedEventArgs : EventArgs, IDisposable {
        private string _fileName;
        private Exception _ioException;
        public IoLoadFailedEventArgs(string fileName, Exception exception) {
            _fileName = fileName;
            _ioException = exception;
        }
        /// <summary>
        /// With this overload IOException returns null, so a handler has to check it before reading
        /// the exception.
        /// </summary>
        public IoLoadFailedEventArgs(string fileName) {
            _fileName = fileName;
            _ioException = null;
        }
        public IoLoadFailedEventArgs() {
            _fileName = null;
            _ioException = null;

        }
        public string  FileName {
            get {
                return _fileName;
            }
        }
        public Exception  IOException {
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
