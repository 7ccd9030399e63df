using System;

namespace BradeNor
{
    /// <summary>
    /// This event argument is designed to be used to raise 
    /// a progress event with a subprogress value.  This happens if you 
    /// are processing a list where the list originator knows the 
    /// status of the overall list and also the status of the current 
    /// item in the list.  
    /// 
    /// The event originator can create this event argument with the 
    /// top level status message (which can be used to indicate progress, 
    /// for example: "Processed 15 of 100 records") and with the overall  
    /// progress expressed as an integer percentage value.  
    /// It can then create the sub status and the subprogress and pass 
    /// them into the constructor.
    /// </summary>
    public class ProgressStatusEventArgs : ProgressEventArgs
    {
        #region Data

        String							_subStatus;
        int											_subPercentDone;
        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">String for status</param>
        /// <param name="percentDone">Percentage overall done (0 to 100)</param>
        /// <param name="subStatus">String for substatus</param>
        /// <param name="subPercentDone">Percentage of substatus that is done (0 to 100)</param>
        public ProgressStatusEventArgs(String status, int percentDone, String subStatus, int subPercentDone)
            : base(status, percentDone)
        {
            // Store off eventargument properties
            bool constructed = false;
            // If SubPercentComplete or the field store throws, the flag stays false and the
            // finally block disposes the base before the exception leaves the constructor.
            try
            {
                _subStatus = subStatus;
                // Uses the setter so the sub-percentage is clamped to 0..100 in the same way as
                // the overall percentage.
                SubPercentComplete = subPercentDone;
                constructed = true;
            }
            finally
            {
                // Since we cannot use ‘using’ syntax, release resources here if exception thrown
                if (!constructed)
                {
                    // Calls the base implementation directly, so only the base fields are reset
                    // and this class's own Dispose override is bypassed.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">String for status</param>
        /// <param name="percentDone">Percentage overall done (0 to 100)</param>
        public ProgressStatusEventArgs(String status, int percentDone)
            : base(status, percentDone)
        {
            // Set default event values
            bool constructed = false;
            // Same guard pattern as the full constructor: the base is disposed only if the body
            // fails before setting the flag.
            try
            {
                _subStatus = null;
                _subPercentDone = 0;
                constructed = true;
            }
            finally
            {
                // Since we cannot use ‘using’ syntax, release resources here if exception thrown
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">String for status</param>
        public ProgressStatusEventArgs(String status) : base(status)
        {
            // Set default event values
            bool constructed = false;
            // Same guard pattern: the base is disposed only when the body does not reach the end.
            try
            {
                _subStatus = null;
                _subPercentDone = 0;
                constructed = true;
            }
            finally
            {
                // Since we cannot use ‘using’ syntax, release resources here if exception thrown
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="percentDone">Percentage overall done (0 to 100)</param>
        public ProgressStatusEventArgs(int percentDone) : base(percentDone)
        {
            // Set default event values
            bool constructed = false;
            // Same guard pattern: the base is disposed only when the body does not reach the end.
            try
            {
                _subStatus = null;
                _subPercentDone = 0;
                constructed = true;
            }
            finally
            {
                // Since we cannot use ‘using’ syntax, release resources here if exception thrown
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressStatusEventArgs()
        {
            // Set default event values
            bool constructed = false;
            // Same guard pattern; the parameterless base constructor leaves the base status null.
            try
            {
                _subStatus = null;
                _subPercentDone = 0;
                constructed = true;
            }
            finally
            {
                // Since we cannot use ‘using’ syntax, release resources here if exception thrown
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clears only this class's fields; the base fields are reset by the base Dispose chained
        /// in the override.
        /// </summary>
        private void DisposeManagedResources()
        {
            _subStatus = null;
            _subPercentDone = 0;
        }

        #endregion
        #region Public interfaces

        /// <summary>
        /// Accessor to get or set the current substatus string.
        /// </summary>
        public String SubStatus 
        { 
            get				
			{ 
				return _subStatus;
			}
            set				
			{ 
				_subStatus = value;			
			}
        }

        /// <summary>
        /// Accessor to get or set the percentage of substatus complete (0 to 100).
        /// </summary>
        public int SubPercentComplete 
        { 
            get				
			{ 
				return _subPercentDone;
			}
            // Clamps like PercentComplete: values below 0 become 0 and values above 100 become
            // 100.
            set 
            {
                if (value < 0)
                {
                    _subPercentDone = 0;
                }
                else if (value > 100)
                {
                    _subPercentDone = 100;
                }
                else
                {
                    _subPercentDone = value;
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
        protected override void Dispose(bool isDisposing)
        {
            // Free all managed resources if disposing is true
            if (isDisposing)
            {
                // The finally block makes sure the base fields are reset even if clearing this
                // class's fields throws.
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(isDisposing);
                }
            }
            else
            {
                // Do not free managed resources if being called by finalizer (these may or may not
                // have been finalized yet)
                base.Dispose(isDisposing);
            }
        }

        #endregion
    }
}
