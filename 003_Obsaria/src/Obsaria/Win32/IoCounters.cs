using System.Runtime.InteropServices;

namespace Obsaria.Win32
{
	/// <summary>
	/// The I/O counts of a process, laid out as the Win32 IO_COUNTERS structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IoCounters
	{
		public ulong ReadOperationCount;
		public ulong WriteOperationCount;
		public ulong OtherOperationCount;
		public ulong ReadTransferCount;
		public ulong WriteTransferCount;
		public ulong OtherTransferCount;
	}
}
