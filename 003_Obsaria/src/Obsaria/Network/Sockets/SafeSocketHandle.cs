/*
 * Wraps a raw socket handle in a SafeHandle so the runtime's handle tracking can close it. The
 * constructors differ in where the value comes from and whether the handle is owned; the IntPtr
 * constructor also owns it. IsInvalid treats zero or a closed handle as invalid, and the runtime
 * calls ReleaseHandle only for owned handles that are valid.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;


namespace Obsaria.Network.Sockets
{
	public class SafeSocketHandle : SafeHandle
	{
		public SafeSocketHandle(Socket netSocket) : base(IntPtr.Zero, false)
		{
			Boolean flag = false;

			try
			{
				if (netSocket != null)
				{
					IntPtr sockethandle;

					// If reading Handle throws, flag stays false and the finally disposes the
					// wrapper before the exception propagates. A null socket leaves the handle at
					// zero, which IsInvalid reports as invalid.
					sockethandle = netSocket.Handle;
					SetHandle(sockethandle);
					flag = true;
				}
				else
				{
					flag = true;
				}
			}
			finally
			{
				if (! flag)
				{
					base.Dispose(true);
				}
			}
		}

		public SafeSocketHandle(IntPtr originalHandle) : base(originalHandle, true)
		{
		}

		/// <summary>
		/// Convert.ToInt64 takes any boxed integer. For example, a uint 500 becomes handle 500, and
		/// a value it cannot convert throws before the base constructor runs.
		/// </summary>
		public SafeSocketHandle(ValueType originalHandle) : base(new IntPtr(Convert.ToInt64(originalHandle)), true)
		{
		}

		public SafeSocketHandle() : base(IntPtr.Zero, false)
		{
		}

		public IntPtr HandleValue
		{
			get
			{
				return base.handle;
			}
		}

		public override bool IsInvalid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool invalid;

				// A handle of 5 that has not been closed is valid; once the handle is closed, or
				// if it is zero, the result is invalid.
				if (!IsClosed && !(handle == IntPtr.Zero))
				{
					invalid = false;
				}
				else
				{
					invalid = true;
				}

				return invalid;
			}
		}

		/// <summary>
		/// Closes the owned socket through Winsock. A handle wrapped by the Socket constructor is
		/// not owned and never released here; one wrapped by the ValueType constructor is.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ReleaseHandle()
		{
			// Returns true only when closesocket reports 0.
			return (NativeCalls.closesocket((UInt32)handle.ToInt32()) == 0);
		}
	}
}
