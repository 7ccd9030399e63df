using System;

namespace Obsaria.Network.Sockets
{
    /// <summary>
    /// This event argument is designed to be used to raise 
    /// an error notification event on a Socket Server or Socket Client.  
    /// The event originator creates this event argument with the 
    /// exception if it is available and passes it into the constructor.
    /// </summary>
    public class SocketErrorEventArgs : EventArgs, IDisposable
    {
        #region Data

        /// <summary>
        /// Holds whatever the constructor received, which may be null when no exception is
        /// available.
        /// </summary>
        Exception                                       _exception;

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="socketException">
        /// Exception instance that occurred on a Socket or Connection.
        /// </param>
        public SocketErrorEventArgs(Exception socketException)
        {
            _exception = socketException;
        }

        /// <summary>
        /// Dispose method to release resources.
        /// </summary>
        private void DisposeResources()
        {
            // Drops the reference so the exception object and its stack data are no longer held by
            // this argument.
            _exception = null;
        }

        #endregion
        #region Public interfaces

        /// <summary>
        /// Accessor to get the Exception associated with the event.
        /// </summary>
        public Exception SocketException
        {
            // Read-only: the exception can only be set through the constructor and cleared by
            // Dispose.
            get				
			{ 
				return _exception;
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
                // Runs only when disposing from client code. The class has no finalizer, so the
                // false path is reached only through a subclass call.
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
