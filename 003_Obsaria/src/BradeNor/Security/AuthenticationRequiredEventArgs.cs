using System;

namespace BradeNor.Security
{
    /// <summary>
    /// This event argument is designed to be used to communicate 
    /// authentication request information back and forth between a 
    /// client and the originator on an authentication request event.  
    /// The originator of the event will create the event argument 
    /// instance and pass it to the delegate.  Client code can the get or 
    /// set values in this event argument object before returning from 
    /// the delegate.
    /// </summary>
    public class AuthenticationRequiredEventArgs : EventArgs, IDisposable
    {
        #region Data
        bool								_cancel;
        String							_password;
        #endregion
        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public AuthenticationRequiredEventArgs()
        {
            // Cancel starts false, so a handler must set it to stop the request.
            _cancel = false;
            // Password starts empty rather than null, but a handler can still set it to null.
            _password = string.Empty;
        }

        private void DisposeResources()
        {
            // Only the password is dropped on dispose; Cancel keeps its last value.
            _password = null;
        }
        #endregion
        #region Public interface

        /// <summary>
        /// Accessor to get or set the user had cancled request indicator.
        /// </summary>
		/// <exclude/>
        public bool Cancel 
        { 
            get				
			{ 
				return _cancel;
			}
            // A handler sets this to tell the event originator to abandon the authentication
            // request.
            set 
            {
                _cancel = value;
            }
        }

        /// <summary>
        /// Accessor to get or set the password on the event argument.
        /// </summary>
		/// <exclude/>
        public String Password
        {
            get				
			{ 
				return _password;
			}
            // A handler fills this in before returning so the event originator can read it back.
            set				
			{ 
				_password = value;			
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
