using System;

namespace BradeNor
{
    /// <summary>
    ///     Provides a very basic class for object implementing the IDisposable
    ///     interface
    /// </summary>
    /// <remarks>
    ///     This class provides a very indimentary implementation of the 
    ///     IDisposable interface
    /// </remarks>
    public abstract class DisposableObjectBase
        : IDisposable
    {

        #region "Events"

        /// <summary>
        ///     Called before an object is Disposed
        /// </summary>
        public event EventHandler Disposing;

        /// <summary>
        ///     Raises the Disposing event if subscribed to
        /// </summary>
        protected void raise_Disposing(object value0, System.EventArgs value1)
        {
            // The null test skips raising the event when no handler is attached, since invoking a
            // null delegate throws.
            if( Disposing != null )
            {
                Disposing( value0, value1 );
            }
        }

        #endregion

        #region "Fields"

        /// <summary>
        /// Internal indicator field to make sure Dispose is only ever executed once.
        /// </summary>
        private bool _disposed;

        #endregion

        #region "Properties"

        /// <summary>
        /// Returns a value indicating whether the object has been disposed of
        /// </summary>
        /// <value type="bool">
        /// A System.Boolean indicating if Dispose() was, at some point, successfully
        /// executed
        /// </value>
        public bool Disposed
        {
            get
            {
                // Set once Dispose has run, and it is never reset afterwards.
                return _disposed;
            }
        }

        #endregion

        /// <summary>
        /// Constructor, also the place the Dispose flag is set back to false.
        /// </summary>
        protected DisposableObjectBase()
        {

            // Each new instance starts as not disposed.
            _disposed = false;

        }


        #region "Public Methods"

        /// <summary>
        ///     Called by the public Dispose() and can be OVERRIDDEN!!!!
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks>
        /// If someone derives from DisposableObjectBase, they can optionally
        /// override the Dispose(bool) whether it is to dispose of any additional
        /// resources held by a derived type or simply to allow finalizing of a
        /// derived type without the derived type's destructor.
        /// </remarks>
        protected virtual void Dispose( bool disposing )
        {

            // On the explicit path the Disposing event is raised, at most once; the finalizer path
            // only sets the flag and raises no event, because handlers may already be collected.
            if( disposing )
            {

                // Repeat calls to Dispose are absorbed by the _disposed check inside
                // OnDisposingInternal.
                this.OnDisposingInternal();

            } 
            else
            {

                // The finalizer path marks the object as disposed without raising any event.
                _disposed = true;

            }

        }

        public void Dispose()
        {

            this.Dispose( true );
            // Finalization is suppressed only after the managed clean-up has finished.
            System.GC.SuppressFinalize( this );

        }
        #endregion


        #region "Protected Methods"

        /// <summary>
        ///     Triggers the Disposing event
        /// </summary>
        /// <param name="e">
        ///     An EventArgs argument containing the event argument
        ///     for this event (in most cases, this will be 
        ///     EventArgs.Empty)
        /// </param>
        protected virtual void OnDisposing( EventArgs e )
        {
            raise_Disposing( this, e );
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Handles the internal actions necessary to properly dispose of
        /// a DisposableObjectBase derived class (or any class deriving from
        /// DisposableObjectBase).
        /// </summary>
        private void OnDisposingInternal()
        {

            // This guard makes Dispose idempotent, so the Disposing event fires at most once.
            if( !_disposed )
            {
                // Handlers run before the flag is set, so Disposed still reads false inside a
                // Disposing handler.
                OnDisposing( EventArgs.Empty );

                _disposed = true;
            }

        }

        #endregion
        

    }
}
