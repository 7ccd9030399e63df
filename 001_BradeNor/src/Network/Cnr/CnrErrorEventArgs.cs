/*
 * Carries an optional error object and a message for error events; which of them is present
 * depends on the constructor used.
 */
using System;

namespace BradeNor.Network.Cnr
{
    public class CnrErrorEventArgs : EventArgs
    {
        private CnrErrorBase _error;
        private string _message;

        //#############################################################
        //#############################################################
        public CnrErrorEventArgs()
            : base()
        {
            // Constructors without a message store an empty string, so Message is null only when
            // null is passed explicitly.
            _message = string.Empty;
        }

        public CnrErrorEventArgs(CnrErrorBase error)
            : base()
        {
            _error = error;
            _message = string.Empty;
        }

        public CnrErrorEventArgs(string message)
            : base()
        {
            _error = null;
            _message = message;
        }

        public CnrErrorEventArgs(CnrErrorBase error, string message)
            : base()
        {
            _error = error;
            _message = message;
        }

        //##############################################
        //##############################################
        ~CnrErrorEventArgs()
        {
            _error = null;
            _message = null;
        }

        /// <summary>
        /// Null when built by the parameterless or the message-only constructor.
        /// </summary>
        public CnrErrorBase Error
        {
            get { return _error; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
