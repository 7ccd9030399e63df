using System;
using System.Text;

namespace BradeNor
{
    /// <summary>
    ///     Provides a Disposable implementing object with a name
    /// </summary>
    /// <remarks>
    ///     This class provides aat least the mnimal barebones functionality
    ///     of an object for the framework
    /// </remarks>
    public abstract class AiObjectBase
        : IDisposable,
        IClearable,
        INamedInstance
    {

        #region "Events"

        #region "IDisposableObject Implementation"

        /// <summary>
        ///     Triggered when an object is about to be disposed.
        /// </summary>
        public virtual event EventHandler Disposing;

        /// <summary>
        ///     Called when Disposing is triggered.
        /// </summary>
        protected virtual void raise_Disposing(object value0, System.EventArgs value1)
        {
                // The null test skips raising the event when no handler is attached, since
                // invoking a null delegate throws.
                if( Disposing != null )
                {
                    Disposing( value0, value1 );
                }
        }

        #endregion

        #region "IClearable Implementation"


        /// <summary>
        ///     Triggered when an object is about to be Cleared
        /// </summary>
        public virtual event EventHandler Clearing;


        /// <summary>
        ///     Triggered when an object is about to be Cleared
        /// </summary>
        protected virtual void raise_Clearing(object value0, System.EventArgs value1)
        {

                // The null test skips raising the event when no handler is attached.
                if( Clearing != null )
                {
                    Clearing( value0, value1 );
                }

        }
        #endregion

        #region "INamedInstance Impl"

        /// <summary>
        ///     Triggered when the Name property is changed
        /// </summary>
        public virtual event EventHandler NameChanged;

        /// <summary>
        ///     Called when the inherited Name property is changed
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

        #endregion

        #region "Fields"
        /// <summary>
        /// Backing field for the Cleared flag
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

        /// <summary>
        /// Backing field for the Disposed flag
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Name of the object
        /// </summary>
        private string _name;

        #endregion

        #region "Properties"

        #region "IDisposableObject Implementation"
        /// <summary>
        ///     Returns a value indicating if the object has properly
        ///     disposed of any unmanaged resources
        /// </summary>
        /// <value type="bool">
        ///     Boolean value indicating whether an object has properly
        ///     been disposed of.
        /// </value>
        public bool Disposed
        {
            get
            {
                return _disposed;
            }
        }

        #endregion

        #region "IClearable Implementation"
        /// <summary>
        ///     Returns a value indicating whether the object has been
        ///     Cleared
        /// </summary>
        /// <value type="bool">
        ///     A System.Boolean indicating whether or not Clear() was 
        ///     successfully executed so as to clear the object
        /// </value>
        public bool Cleared
        {
            get
            {
                return _cleared;
            }
        }
        #endregion

        #region "INamedInstance Impl"
        /// <summary>
        ///     Returns or sets the Name property of a object
        /// </summary>
        /// <value type="String">
        ///     A System.String indicating or describing the name
        ///     of an instance
        /// </value>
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

                    // The event is raised after the field is updated, so handlers already read the
                    // new Name.
                    OnNameChanged( EventArgs.Empty );

                }

            }

        }
        #endregion

        #endregion


        #region "Public Methods"
        /// <summary>
        ///     Clears any information in an instance to allow it to be 
        ///     recycled
        /// </summary>
        /// <remarks>
        ///     Clears any information that will allow an instance of the
        ///     object to be recycled instead of disposing of it and 
        ///     reconstructing
        /// </remarks>
        public virtual void Clear()
        {

            // This is the only place, apart from disposal, that sets Cleared to true; setters
            // reset it through SetDirty.
            OnClearing(EventArgs.Empty);
            _cleared = true;

        }

        #region "Protected Methods"

        /// <summary>
        ///     Raises the internal event when the Name property changes
        ///     and is an ancestor of the inherited class
        /// </summary>
        /// <param name="e">
        ///     EventArgs.Empty
        /// </param>
        public virtual void OnNameChanged( EventArgs e )
        {
            raise_NameChanged(this, e);
        }
        #endregion

        #endregion


        #region "Constructors"
        /// <summary>
        /// Name starts as string.Empty rather than null, so it compares and concatenates without a
        /// null check until disposal.
        /// </summary>
        private void _init_AiObjectBase() 
        {
            _name = string.Empty;
            _cleared = false;
            _disposed = false;

        }
        
        /// <summary>
        ///     Default constructor
        /// </summary>
        /// <remarks>
        ///     INITIALISES ALL PRIVATE FIELDS
        /// </remarks>
        protected AiObjectBase()
        {
            _init_AiObjectBase();
        }
        #endregion

        #region "IDisposableObject Impl"

        /// <summary>
        ///     Handles properly disposing of an object and clearing any held buffered
        ///     information
        /// </summary>
        private void OnDisposingInternal()
        {

            // This guard makes the explicit Dispose run at most once, so Disposing is raised a
            // single time.
            if (!this._disposed)
            {
                // Handlers run while Name still holds its value and before the flags change.
                this.OnDisposing(EventArgs.Empty);

                // After the explicit Dispose, Name is string.Empty; after the finalizer path it is
                // null.
                this._name = string.Empty;
                this._cleared = true;

                this._disposed = true;
            }
        }

        #endregion


        #region "Protected Methods"

        /// <summary>
        ///     Executes the Clearing event if subscribed to
        /// </summary>
        /// <param name="e">
        /// EventArgs.Empty
        /// </param>
        protected virtual void OnClearing( EventArgs e )
        {
            raise_Clearing(this, e);
        }
        
        /// <summary>
        /// Setter-style members call this so that Cleared goes back to false once new data is
        /// stored.
        /// </summary>
        protected virtual void SetDirty()
        {

            _cleared = false;

        }

        /// <summary>
        ///     Executes the Disposing event if subscribed to
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDisposing( EventArgs e )
        {
            raise_Disposing(this, e);
        }
        /// <summary>
        ///     Converts a UTF-16 (wide-character) string into an ASCII string
        /// </summary>
        /// <remarks>
        ///     This function is here to handle incompatability issues with 
        ///     .NET's default string type (UTF-16) and applications or
        ///     components that require data to be moved as an ASCII string 
        ///     with each character being one 8 bit value.
        ///     
        ///     This function will, within itself, create and destroy objects
        ///     instantiated within this function.
        /// </remarks>
        protected static byte[] UnicodeToAscii( string originalUnicodeString )
        {

            int byteCount = 0;
            // Current position within the source buffer
            byte[] origArray = null;
            byte[] toArray = null;
            // Source UTF-16 bytes; returned array of bytes
            origArray = null;
            toArray = null;

            int destByteCount;
            // The source buffer length in bytes
            int toIndex = 0;


            byteCount = 0;
            destByteCount = 0;

            // Encoding.Unicode is UTF-16 little-endian, so each character takes two bytes with the
            // low byte first.
            origArray = Encoding.Unicode.GetBytes( originalUnicodeString );

            destByteCount = origArray.Length;

            // Each character gives exactly one output byte; for example "AB" becomes 4 source
            // bytes and 2 output bytes.
            toArray = new byte[( int ) ( ( float ) destByteCount / 2.0 )];

            byteCount = 0;

            // copy every other byte, since the original was a wide-character (UTF-16)
            // string, so the second byte should be a zero (0x00) being that most 
            // Locale's don't have UTF-16 chracter sets that go past the 2^16 
            // boundary, this could backfire under some locales.
            while( byteCount < destByteCount )
            {
                // Only the low byte of each UTF-16 unit is kept, so any character above 0xFF loses
                // its high byte, and a surrogate pair becomes two bytes.
                toArray[toIndex] = origArray[byteCount];
                toIndex++;

                byteCount += 2;
            }

            origArray = null;

            return toArray;

        }

        /// <summary>
        /// convert ascii data to Uni-code string data
        /// </summary>
        /// <remarks>
        /// This function is here to convert an already existing array of bytes into
        /// a UTF-16 string (.NET String Type). For most cases should the chracters
        /// in questions in the destination Locale come under the 1-byte boudnary
        /// for chracters, coversion would yield direclty mapped values and most
        /// Encoding objects (thought not all) should return equivalent chracters
        /// because it should find an equivalent character in the higher 16 bits 
        /// of the UTF-16 character set.
        /// </remarks>
        /// <param name="originalAsciiData"></param>
        /// <returns></returns>
        protected static string AsciiToUnicode( byte[] originalAsciiData )
        {

            string unicodeString;


            // Encoding.ASCII turns bytes above 0x7F into '?', so this is not the exact inverse of
            // UnicodeToAscii for values from 0x80 to 0xFF.
            unicodeString = Encoding.ASCII.GetString( originalAsciiData );


            return unicodeString;


        }

        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {

                this.OnDisposingInternal();

            }
            else
            {

                // The finalizer path sets Name to null and raises no events.
                _name = null;
                _cleared = true;
                _disposed = true;

            }

        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {

            this.Dispose(true);
            // Finalization is suppressed only after the managed clean-up has finished.
            System.GC.SuppressFinalize(this);

        }
        #endregion




    }

}
