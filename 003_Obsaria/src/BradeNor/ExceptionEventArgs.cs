using System;

namespace BradeNor
{
    /// <summary>
    /// This event argument is designed to be used as a general purpose 
    /// event argumnet for passing an exception object and an source 
    /// string parameter.
    /// </summary>
    public class ExceptionEventArgs : EventArgs, IDisposable
    {
        #region Data
        String					_source;
        Exception				_exception;
        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="source">String representing the source.</param>
        /// <param name="exception">Exception containing exception info.</param>
        public ExceptionEventArgs(String source, Exception exception)
        {
            _source = source;
            _exception = exception;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="exceptionCaught">Exception containing exception info.</param>
        public ExceptionEventArgs(Exception exceptionCaught)
        {
            // The source is left null by this constructor.
            _exception = exceptionCaught;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="source">String representing the source.</param>
        public ExceptionEventArgs(String source)
        {
            // The exception is left null by this constructor.
            _source = source;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExceptionEventArgs() : base()
        {
        }

        /// <summary>
        /// Clears both references; Source and ExceptionInstance then return null.
        /// </summary>
        private void DisposeResources()
        {
            _source = null;
            _exception = null;
        }

        #endregion
        #region Public interface

        /// <summary>
        /// Accessor to get or set the source.
        /// </summary>
        public String Source 
        { 
            get				
			{ 
				return _source;
			}
            set				
			{ 
				_source = value;			
			}
        }

        /// <summary>
        /// Accessor to get or set the exception.
        /// </summary>
        public Exception ExceptionInstance 
        { 
            get				
			{ 
				return _exception;
			}
            set				
			{ 
				_exception = value;			
			}
        }
        #endregion
        #region IDisposable Members

		/// <summary>
		/// Method to release resources
		/// </summary>
		/// <param name="isDisposing">
        /// True if being disposed by client code or false if being disposed by finalizer.
        /// </param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Free all managed resources if disposing is true
            if (isDisposing)
            {
                // Only the disposing path clears fields; the false path does nothing here.
                DisposeResources();
            }
        }

        /// <summary>
        /// Client code calls this method to release resources in this object.
        /// </summary>
        public void Dispose()
        {
            // Pass true for isDisposing since client code has called method.
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
