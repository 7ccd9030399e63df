using System;

namespace BradeNor
{
    /// <summary>
    ///     Provides a basic abstract class to derive for named instances
    /// </summary>
    /// <remarks>
    ///     This class implements a barebones named instanced object with no other
    ///     external requirements.
    /// </remarks>
    public abstract class NamedInstanceBase
        : INamedInstance, IDisposable
    {

        #region "Events"

        /// <summary>
        ///     Raised when the Name property of the instance is changed
        /// </summary>
        public virtual event EventHandler NameChanged;

        /// <summary>
        ///     Event description for when the event NameChanged is invoked
        /// </summary>
        protected virtual void raise_NameChanged(object value0, System.EventArgs value1)
        {

                // The null test skips raising the event when no handler is attached.
                if( NameChanged != null )
                {
                    NameChanged( value0, value1 );
                }

        }
        #endregion

        #region "Fields"

        /// <summary>
        /// The value for the Name property
        /// </summary>
        private string _name;

        #endregion

        #region "Properties"

        /// <summary>
        /// Allow setting and getting of the Name on an instance
        /// </summary>
        /// <value>
        /// String value indicating or a description of what
        /// the instance is called.
        /// </value>
        /// <remarks>
        /// Raises the NameChanged event (if subscribed to) if the
        /// value of the parameter is changed.
        /// </remarks>
        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {

                // Assigning the same value again raises no event; null and string.Empty count as
                // different values here.
                if( value != _name )
                {
                    _name = value;
                    OnNameChanged( EventArgs.Empty );
                }

            }
        }
        #endregion


        #region "Constructors"

        /// <summary>
        /// sets the object to a consistent state and initialises all private
        /// and protected variables
        /// </summary>
        protected NamedInstanceBase()
        {
            _name = string.Empty;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        ///     Executed when the Name property is changed and raises the
        ///     NameChanged event if subscribed to
        /// </summary>
        /// <param name="e">EventArgs.Empty</param>
        public virtual void OnNameChanged( EventArgs e )
        {
            raise_NameChanged(this, e);
        }

        #endregion

        /// <summary>
        /// Releases the name held by the instance
        /// </summary>
        private void OnDisposingInternal()
        {
            // After disposal Name reads null, not string.Empty.
            _name = null;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {

                this.OnDisposingInternal();

            }

        }


        public void Dispose()
        {
            // Only the disposing path clears the name; with no finalizer here, the other branch is
            // never taken.
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }
        #endregion

    }
}
