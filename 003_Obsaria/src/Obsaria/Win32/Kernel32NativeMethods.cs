/*
 * Declares the kernel32 and user32 entry points that Kernel32 calls through P/Invoke, grouped into
 * processes and threads, and files and directories. Most of Kernel32's process methods open a
 * handle for an id, read one value through it and close it again before returning, so no handle
 * outlives its call. The BOOL calls declared as int give zero on failure. Where SetLastError is
 * set, the cause can then be read with Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace Obsaria.Win32
{
	/// <summary>
	/// The kernel32 and user32 calls behind Kernel32; its C runtime memory calls are in NativeCalls.
	/// </summary>
	internal static unsafe class Kernel32NativeMethods
	{
		#region Processes and Threads

		/// <summary>
		/// desiredAccess takes PROCESS_* rights; the result is IntPtr.Zero on failure and must be
		/// closed with CloseHandle.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr OpenProcess(int desiredAccess, bool inheritHandle, int processId);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr OpenThread(int desiredAccess, bool inheritHandle, int threadId);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int CloseHandle(int handle);

		[DllImport("kernel32.dll")]
		internal static extern int GetCurrentProcessId();

		[DllImport("kernel32.dll")]
		internal static extern int GetCurrentThreadId();

		/// <summary>
		/// The heap handle is an address, so it is returned as 64 bits.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern long GetProcessHeap();

		/// <summary>
		/// Points into the process's own command-line buffer, which the caller reads but does not
		/// free.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetCommandLineW")]
		internal static extern char* GetCommandLine();

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetExitCodeThread(IntPtr threadHandle, out int exitCode);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetExitCodeProcess(IntPtr processHandle, out int exitCode);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetProcessIoCounters(IntPtr processHandle, out IoCounters counters);

		/// <summary>
		/// All four values are in 100-nanosecond units: creation and exit as FILETIMEs, kernel and
		/// user time as durations. A kernel time of 10,000,000 is one second.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetProcessTimes(IntPtr processHandle, out long creationTime, out long exitTime, out long kernelTime, out long userTime);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetProcessVersion(uint processId);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetProcessShutdownParameters(out int level, out int flags);

		/// <summary>
		/// The level orders shutdown, with higher levels closed first.
		/// ProcessShutdownParameters.Timing divides it by 256, so 0x280 falls in range 2.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int SetProcessShutdownParameters(uint level, uint flags);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int TerminateProcess(IntPtr processHandle, uint exitCode);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int TerminateThread(IntPtr threadHandle, uint exitCode);

		[DllImport("kernel32.dll")]
		internal static extern void Sleep(uint milliseconds);

		/// <summary>
		/// With alertable nonzero, the wait can end early to run queued APCs; it then returns
		/// WAIT_IO_COMPLETION (0xC0) instead of 0.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern uint SleepEx(uint milliseconds, int alertable);

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern int GetGuiResources(IntPtr processHandle, int flags);

		/// <summary>
		/// Returns 0 once the process is waiting for input with none pending, or WAIT_TIMEOUT if
		/// the milliseconds run out first.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		internal static extern uint WaitForInputIdle(IntPtr processHandle, uint milliseconds);

		#endregion

		#region Files and Directories

		/// <summary>
		/// A failed open gives INVALID_HANDLE_VALUE (-1), not zero; CreateFileAccess wraps whatever
		/// comes back in a BasicSafeHandle.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		/// <summary>
		/// size counts characters. The return is the length written without the terminating null,
		/// or, when the buffer is too small, the size needed including it.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetSystemDirectoryW")]
		internal static extern uint GetSystemDirectory(char* buffer, uint size);

		[DllImport("kernel32.dll")]
		internal static extern uint GetTempPathW(uint size, char* buffer);

		[DllImport("kernel32.dll")]
		internal static extern uint GetWindowsDirectoryW(char* buffer, uint size);

		#endregion
	}
}
