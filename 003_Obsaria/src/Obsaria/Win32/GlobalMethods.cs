using System.Runtime.InteropServices;

namespace Obsaria.Win32
{
	/// <summary>
	/// Native calls shared by the handle and drive helpers.
	/// </summary>
	internal static unsafe class GlobalMethods
	{
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int CloseHandle(void* handle);

		/// <summary>
		/// Bit n set means drive 'A' + n is present.
		/// </summary>
		[DllImport("msvcrt.dll")]
		internal static extern uint _getdrives();
	}
}
