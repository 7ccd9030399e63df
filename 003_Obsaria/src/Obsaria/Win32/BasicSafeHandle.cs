using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using Obsaria.Win32;

namespace Obsaria.Win32
{
    /// <summary>
    ///     Represents a generic object for a Win32 handle.  Use this class for invoking
    ///     CLS objects and classes for the .NET framework that accept a SafeHandle object
    ///     but do not accept a type that specifies a Win32 object type.
    /// </summary>
    /// <remarks>
    ///     It is quite common with .NET methods that interact with Win32 handles to accept
    ///     a SafeHandle object, but to restrict their use to only more specified handle
    ///     types.  This class provides a base class to use in those situations where a
    ///     more specified instance is provided and releasing of the handle does not 
    ///     involve the use of any O/S releasing methods other than SafeHandle.ReleaseHandle
    ///     and SafeHandle.Close.
    /// </remarks>
    public class BasicSafeHandle : SafeHandle
    {
        /// <summary>
        ///     Constructor, sets the value of the original handle.
        /// </summary>
        /// <param name="originalHandle">
        ///     An IntPtr that represents the handle that is to be wrapped.
        /// </param>
        public BasicSafeHandle( IntPtr originalHandle )
            : base( originalHandle, true ) { }
        
		/// <summary>
		/// Unboxing to IntPtr throws InvalidCastException unless the boxed value really is an
		/// IntPtr.
		/// </summary>
		public BasicSafeHandle( ValueType originalHandle )
			: base( ( IntPtr ) originalHandle, true) { }

        /// <summary>
        ///     Default constructor, sets the original handle value to <b> IntPtr.Zero </b>
        /// </summary>
        public BasicSafeHandle() 
            : base( IntPtr.Zero, false ) { }

        /// <summary>
        /// Gets the value of the handle that this object wraps around
        /// </summary>
        /// <value>
        ///     Integer pointer containing the numeric value of the object
        ///     that's being wrappedt.
        /// </value>
        public IntPtr HandleValue
        {
            get
            {
                // The raw value is returned with no reference added, so it may be closed while the
                // caller still holds it.
                return this.handle;
            }
        }

        /// <summary>
        ///     Returns whether or not this SafeHandle object is invalid.
        /// </summary>
        /// <value>
        ///     Boolean
        /// </value>
        public override bool IsInvalid
        {
            get
            {
                int invalid;


                // Zero and a closed handle both count as invalid; -1 counts as valid here.
                if (!IsClosed && !(handle == IntPtr.Zero))
                {

                    invalid = 0;

                }
                else
                {

                    invalid = 1;

                }


                return invalid != 0;

            }

        }

        /// <summary>
        ///     Implementation of releasing the object being wrapped around.
        /// </summary>
        /// <returns>
        ///     TRUE/FALSE indicating if the object in question was able to be
        ///     released.
        /// </returns>
        /// <remarks>
        ///     This function can make a call to the Win32 CloseHandle, so on
        ///     any system other than ones made by Microsoft (exclusively), this
        ///     function should handle releasing a possible variety of Win32
        ///     objects.
        /// </remarks>
        protected unsafe override bool ReleaseHandle()
        {
            bool released;
            void* nativeSlot;


            released = false;
            nativeSlot = null;

            // Not IsInvalid: the handle is already marked closed when ReleaseHandle runs.
            if (handle != IntPtr.Zero)
            {

                // ToInt32 throws OverflowException on a 64-bit handle value that does not fit in
                // 32 bits.
                nativeSlot = ( void* ) handle.ToInt32();

                GlobalMethods.CloseHandle(  nativeSlot );


                // The handle is set to zero after closing, so IsInvalid becomes true and a second
                // release does nothing.
                SetHandle( IntPtr.Zero );

                released = true;

            }


            return released;
        }
    }
}
