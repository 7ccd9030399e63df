/*
 * Carries an accepted connection's SafeSocketHandle to event handlers. Disposing only drops the
 * reference, so SocketConnection returns null afterwards. The socket is closed only when the
 * handle itself is disposed or finalized.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;


namespace Obsaria.Network.Sockets
{
	public class AcceptedSocketEventArgs : EventArgs, IDisposable
	{
		private SafeSocketHandle _connectedSocket;

		public AcceptedSocketEventArgs(SafeSocketHandle socketHandle)
		{
			// The same handle object is stored, so the caller and the handlers share it.
			_connectedSocket = socketHandle;
		}

		private void ReleaseManagedResources()
		{
			_connectedSocket = null;
		}

		public SafeSocketHandle SocketConnection
		{
			get
			{
				return _connectedSocket;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
