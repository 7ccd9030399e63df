/*
 * Event data carrying two values a handler can set: a key as a byte array and a cancel flag.
 */
using System;

namespace BradeNor.Security
{
    public class KeyRequestEventArgs : EventArgs
    {
        #region Constructors and destructors

        public KeyRequestEventArgs()
        {
        }

        #endregion

        #region Public methods and functions

        /// <summary>
        /// Null until assigned; the array reference is stored as given, not copied.
        /// </summary>
        public byte[] KeyValue { get { return _keyValue; } set { _keyValue = value; } }
        /// <summary>
        /// False unless a handler sets it.
        /// </summary>
        public bool Cancel { get { return _cancelOperation; } set { _cancelOperation = value; } }
        private byte[] _keyValue;
        private bool _cancelOperation;
        #endregion
    }
}
