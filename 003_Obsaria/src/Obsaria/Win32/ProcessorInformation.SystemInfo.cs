/*
 * Reads the machine's processor and memory layout through a single call to kernel32's
 * GetSystemInfo in the constructor. It then copies the returned SYSTEM_INFO fields into the
 * class's fields, casting the architecture and processor type codes to their enums and the page
 * size, processor count and processor mask to int.
 */
using System;
using System.Runtime.InteropServices ; 

namespace Obsaria.Win32
{
	/// <summary>
	/// Fills ProcessorInformation from Win32 GetSystemInfo.
	/// </summary>
	public sealed partial class ProcessorInformation 
	{
		/// <summary>
		/// The Win32 SYSTEM_INFO structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SystemInfo
		{
			/// <summary>
			/// The fields must stay in the Win32 declaration order, because LayoutKind.Sequential
			/// makes the marshaller fill them by position. The IntPtr and UIntPtr members are
			/// pointer-sized, so the struct's size differs between 32-bit and 64-bit processes.
			/// </summary>
			public ushort ProcessorArchitecture ; 
			public ushort Reserved ; 
			public uint PageSize ; 
			public IntPtr MinimumApplicationAddress ; 
			public IntPtr MaximumApplicationAddress ; 
			public UIntPtr ActiveProcessorMask ; 
			public uint NumberOfProcessors ; 
			public uint ProcessorType ; 
			public uint AllocationGranularity ; 
			public ushort ProcessorLevel ; 
			public ushort ProcessorRevision ; 
		}

		/// <summary>
		/// Reads the system information of the machine.
		/// </summary>
		public ProcessorInformation ()
		{
			SystemInfo info ; 
			GetSystemInfo ( out info ) ; 
			// A code that ProcessorArchitecture does not list still casts without error and keeps
			// its number.
			_architecture = (ProcessorArchitecture) info.ProcessorArchitecture ; 
			_pageSize = (int) info.PageSize ; 
			_minAddress = info.MinimumApplicationAddress ; 
			_maxAddress = info.MaximumApplicationAddress ; 
			_processorMask = (int) info.ActiveProcessorMask.ToUInt64 () ; 
			_processorCount = (int) info.NumberOfProcessors ; 
			_processorType = (ProcessorType) info.ProcessorType ; 
			_processorLevel = info.ProcessorLevel ; 
			_processorRevision = info.ProcessorRevision ; 
		}

		/// <summary>
		/// GetSystemInfo returns nothing and reports no error, so its result is used without any
		/// check.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern void GetSystemInfo ( out SystemInfo systemInfo ) ; 
	}
}
