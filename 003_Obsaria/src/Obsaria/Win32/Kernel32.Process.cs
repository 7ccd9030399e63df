using System;
using System.IO;

namespace Obsaria.Win32
{
	/// <summary>
	/// The process and file calls of Kernel32 that work from a process id or a file name.
	/// </summary>
	public sealed partial class Kernel32
	{
		/// <summary>
		/// Win32 OPEN_ALWAYS, the creation disposition used for FileMode.Append.
		/// </summary>
		private const uint OpenAlways = 4;

		/// <summary>
		/// Opens or creates a file through Win32 CreateFile. The FileMode and FileShare values
		/// are the Win32 creation dispositions and share flags, except Append, which opens or
		/// creates the file.
		/// </summary>
		public static BasicSafeHandle CreateFileAccess ( string fileName,
			FileMode mode,
			BradeNor.DesiredAccessRights desiredAccess,
			FileShare shareMode,
			FileAccessAttributeOptions attributes )
		{
			uint creationDisposition = ( mode == FileMode.Append ) ? OpenAlways : (uint) mode ;
			IntPtr fileHandle = Kernel32NativeMethods.CreateFile ( fileName,
				(uint) desiredAccess,
				(uint) shareMode,
				IntPtr.Zero,
				creationDisposition,
				(uint) attributes,
				IntPtr.Zero ) ;
			return new BasicSafeHandle ( fileHandle ) ;
		}

		/// <summary>
		/// Returns the exit code of the process; 259 (STILL_ACTIVE) while it runs.
		/// </summary>
		public static int GetExitCodeForProcess ( int processId )
		{
			int exitCode = 0 ;
			IntPtr processHandle = InternalOpenProcessHandle ( processId ) ;
			Kernel32NativeMethods.GetExitCodeProcess ( processHandle, out exitCode ) ;
			Kernel32NativeMethods.CloseHandle ( (int) processHandle ) ;
			return exitCode ;
		}

		/// <summary>
		/// Retrieves the I/O counters for the process
		/// </summary>
		public static IoCounters GetProcessIoCounters ( int processId )
		{
			IoCounters counters ;
			IntPtr processHandle = InternalOpenProcessHandle ( processId ) ;
			Kernel32NativeMethods.GetProcessIoCounters ( processHandle, out counters ) ;
			Kernel32NativeMethods.CloseHandle ( (int) processHandle ) ;
			return counters ;
		}

		/// <summary>
		/// Retrieves the process times for the process
		/// </summary>
		public static ProcessTimes GetProcessProcessTimes ( int processId )
		{
			long creationTime, exitTime, kernelTime, userTime ;
			IntPtr processHandle = InternalOpenProcessHandle ( processId ) ;
			Kernel32NativeMethods.GetProcessTimes ( processHandle, out creationTime, out exitTime, out kernelTime, out userTime ) ;
			Kernel32NativeMethods.CloseHandle ( (int) processHandle ) ;
			return new ProcessTimes ( creationTime, exitTime, kernelTime, userTime ) ;
		}

		/// <summary>
		/// Retrieves the shutdown information. Win32 reports it for the calling process only,
		/// whatever the id.
		/// </summary>
		public static ProcessShutdownParameters GetProcessShutdownInfo ( int processId )
		{
			int level, flags ;
			Kernel32NativeMethods.GetProcessShutdownParameters ( out level, out flags ) ;
			return new ProcessShutdownParameters ( level, flags ) ;
		}
	}
}
