using System;

namespace BradeNor
{
    /// <summary>
    /// This event argument is designed to be used to provide a specific type of 
    /// event data on an event to signal to a client.  
    /// </summary>
    public class UserDataEventArgs<T> : EventArgs, IDisposable
    {
        #region Data

        T _data;
        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserDataEventArgs()
        {
            // default(T) is null for reference types and zero or empty for value types.
            _data = default(T);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataContent">Data to store away.</param>
        public UserDataEventArgs(T dataContent)
        {
            _data = dataContent;
        }

        private void DisposeResources()
        {
            // Resets to default(T). This does not dispose the data itself, even if T is
            // disposable; the caller keeps ownership of it.
            _data = default(T);
        }

        #endregion
        #region Public interfaces

        /// <summary>
        /// Gets or sets the data associated with the event argument.
        /// </summary>
        public T Data 
        { 
            get				
			{ 
				return _data;
			}
            // Settable so a handler can put a result back for the event originator to read after
            // the event returns.
            set				
			{ 
				_data = value;			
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
                // Runs only on the disposing path; the false path leaves the data untouched.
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
