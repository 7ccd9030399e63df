using System;

namespace BradeNor
{

    /// <summary>
    ///     Provides very basic object with a minimisl level of functionality for
    ///     destructinging objects that exist in memory
    /// </summary>
    /// <remarks>
    ///     This class is the most basic object besides Object.  It is meant to be
    ///     the simplest class to work from when creating and object that will exist
    ///     in memory to work with.
    /// </remarks>
    public abstract class ClearableObjectBase
        : IClearable, IDisposable
    {

        #region "Fields"

        /// <summary>
        /// Backing field for the Cleared property 
        /// </summary>
        /// <remarks>
        /// This property should be SET to true automatically in Dispose,
        /// and it should be cleared back to false by any method that downstream
        /// consumers of any object deriving from this class could consider to be
        /// a "setter" method. That means, whatever methods that would, to the
        /// consumer, be considered to be method's that "set" some value... these
        /// methods should always also call SetDirty() in addition to any other
        /// work that the methods do.
        /// </remarks>
        private bool _cleared;

        #endregion

        #region "Events"

        /// <summary>
        ///     Generated before an object is Cleared
        /// </summary>
        public event EventHandler Clearing;

        /// <summary>
        ///     Raises the Clearing event if subscribed to
        /// </summary>
        protected void raise_Clearing(object value0, System.EventArgs value1)
        {

            // The null test guards against raising the event when no handler is attached, since
            // invoking a null delegate throws.
            if( Clearing != null )
            {
                Clearing( value0, value1 );
            }

        }

        #endregion

        #region "Properties"

        /// <summary>
        ///     Returns a value indicating whether the object has been Cleared
        /// </summary>
        /// <value type="bool">
        ///     A System.Boolean that indicates if Clear() was, at some point, 
        ///     successfully executed
        /// </value>
        public bool Cleared
        {
            // True from Clear until the next SetDirty, and never set back to false here on its
            // own.
            get { return _cleared; }
        }

        #endregion

        /// <summary>
        /// Constructor, sets a default value for the 
        /// Cleared property
        /// </summary>
        protected ClearableObjectBase()
        {
            // Starts as not cleared, so a new object reads as holding live data until Clear runs.
            _cleared = false;
        }

        #region "IClearable Implementation"

        /// <summary>
        ///     Clears any existing information and prepares the object for a
        ///     new set of information to work with
        /// </summary>
        public virtual void Clear()
        {
            // Raises Clearing and marks the flag; derived types that hold data clear it themselves
            // and then call this base.
            OnClearing(EventArgs.Empty);
            _cleared = true;
        }

        #endregion

        /// <summary>
        /// Called by the public Dispose() and must be OVERRIDDEN!!!!!!!
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks>
        /// If someone derives from ClearableObjectBase, they MUST override
        /// the default Dispose(bool) to dispose of all resources held by
        /// the derived type!!!!
        /// </remarks>
        protected virtual void Dispose( bool disposing )
        {

            // Clearing only happens on the explicit Dispose path, because a finalizer run with
            // disposing false must not touch other managed objects.
            if( disposing )
            {

                // A derived Clear override runs here as part of Dispose, so it must tolerate being
                // called while the object is being torn down.
                this.Clear();

            }

        }

        #region "Protected Methods"

        /// <summary>
        ///     Triggers the Clearing event
        /// </summary>
        /// <param name="e">
        ///     An EventArgs argument containing the event argument
        ///     for this event (in most cases, this will be 
        ///     EventArgs.Empty)
        /// </param>
        protected virtual void OnClearing( EventArgs e )
        {

            // The sender is always this instance, whatever the caller passes in.
            raise_Clearing( this, e );

        }
        /// <summary>
        /// Setter-style members call this so that Cleared goes back to false once new data is
        /// stored.
        /// </summary>
        protected virtual void SetDirty()
        {

            _cleared = false;

        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {

            // Disposing true selects the managed clean-up path in the virtual Dispose(bool).
            this.Dispose( true );
            // Suppressing finalization after clean-up stops the finalizer from running
            // Dispose(false) on an object that is already released.
            System.GC.SuppressFinalize( this );

        }

        #endregion

    }

}
