using System;

namespace BradeNor
{
    /// <summary>
    /// This event argument is designed to be used to raise 
    /// a progress event.  The event originator can create this
    /// event argument with the status message (which can be 
    /// used to indicate progress, for example: "Checking records" 
    /// or "Got 15 records") and with the progress expressed as an
    /// integer percentage value.
    /// </summary>
    public class ProgressEventArgs : EventArgs, IDisposable
    {
        #region Data

        String _status;
        int    _percentDone;

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">String status message</param>
        /// <param name="percentDone">Percentage compeleted (0 to 100)</param>
        public ProgressEventArgs(String status, int percentDone)
        {
            // Store off event argument properties
            _status = status;
            // Goes through the property setter so an out-of-range value is clamped, for example -5
            // is stored as 0 and 250 as 100.
            PercentComplete = percentDone;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">String status message</param>
        public ProgressEventArgs(String status)
        {
            // Store off event argument properties
            _status = status;
            // Assigned straight to the field; zero is already in range, so the clamping setter is
            // not needed.
            _percentDone = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="percentDone">Percentage compeleted (0 to 100)</param>
        public ProgressEventArgs(int percentDone)
        {
            // Set default
            _status = string.Empty;
            // Store off event argument property
            PercentComplete = percentDone;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressEventArgs()
        {
            // Set default 
            _status = null;
            // A status of null here differs from the percent-only constructor, which sets an empty
            // string, so readers of Status must allow for null.
            _percentDone = 0;
        }

        /// <summary>
        /// Resets both fields so a disposed argument reports a null status and zero percent rather
        /// than stale values.
        /// </summary>
        private void DisposeManagedResources()
        {
            _status = null;
            _percentDone = 0;
        }

        #endregion
        #region Public interfaces

        /// <summary>
        /// Accessor to get or set the current status string.
        /// </summary>
        public String Status 
        { 
            get				
			{ 
				return _status;
			}
            set				
			{ 
				_status = value;			
			}
        }

        /// <summary>
        /// Accessor to get or set the percentage complete (0 to 100).
        /// </summary>
        public int PercentComplete 
        { 
            get				
			{ 
				return _percentDone;
			}
            // Clamps to the range 0 to 100 instead of throwing, so callers may pass raw computed
            // values.
            set 
            {
                if (value < 0)
                {
                    _percentDone = 0;
                }
                else if (value > 100)
                {
                    _percentDone = 100;
                }
                else
                {
                    _percentDone = value;
                }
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
                // Only the disposing path touches fields; the finalizer path does nothing here.
                DisposeManagedResources();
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
