using System;
using System.Runtime.InteropServices;

namespace Obsaria.Win32.Gdi 
{
	/// <summary>
	/// Indicates a safe gdi handle object for use within .NET applications
	/// </summary>
	public class SafeGdiHandle : System.Runtime.InteropServices.SafeHandle
	{
		/// <summary>
		/// Creates a new instance of type SafeGdiHandle
		/// </summary>
		public SafeGdiHandle (IntPtr originalHandle) :	base ( originalHandle, true ) 
		{
		}
		/// <summary>
		/// Creates a new instance of type SafeGdiHandle
		/// </summary>
		public SafeGdiHandle (ValueType originalHandle) : base ( (IntPtr)originalHandle, true ) 
		{
		}
		/// <summary>
		/// Creates a new instance of type SafeGdiHandle
		/// </summary>
		public SafeGdiHandle ()	:	base ( System.IntPtr.Zero, false ) 
		{
		}

		/// <summary>
		/// Gets the value of the handle
		/// </summary>
		public IntPtr HandleValue
		{
			// Exposes the raw handle without adding a reference, so callers must not use it after
			// the handle is closed.
			get 
			{
				return base.handle ; 
			}
		}
		/// <summary>
		/// Gets whether the handle is considered to be invalid
		/// </summary>
		public override bool IsInvalid
		{
			// Both a closed handle and a zero handle count as invalid.
			[return:MarshalAs(UnmanagedType.I1)]
			get { return ( base.IsClosed || base.handle == IntPtr.Zero ) ; }
		}
		/// <summary>
		/// Releases the handle 
		/// </summary>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.I1)]
		protected override unsafe bool ReleaseHandle()
		{	
			// did we release it?
			bool returnValue = false ; 
			// check to see if this is already't released (not IsInvalid: the handle is
			// already marked closed when ReleaseHandle runs)
			if ( base.handle != IntPtr.Zero )
			{
				// release the GDI object
				NativeCalls.DeleteObject ( (void*)base.handle ) ; 
				// postition to zero
				base.SetHandle ( IntPtr.Zero ) ; 
				// release it
				returnValue = true ; 
			}
			// return the value
			return returnValue ;
		}	


	}
}
