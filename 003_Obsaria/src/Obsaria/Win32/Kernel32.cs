using System;
using System.ComponentModel;
using System.IO ;
using System.Runtime.InteropServices ; 
using System.Diagnostics ;
using BradeNor ; 

namespace Obsaria.Win32
{		
	/// <summary>
	/// Provides interaction methods against kernel32 system dll within win32
	/// </summary>
	public sealed partial class Kernel32
	{

		#region Private Methods

		/// <summary>
		/// Opens with query rights only and throws a Win32Exception on failure, so callers never
		/// see a zero handle from this method; the caller must close the returned handle.
		/// </summary>
		private static IntPtr InternalOpenProcessHandle ( int processId ) 
		{	
			// the return value
			IntPtr processHandle = IntPtr.Zero ;  

			// open the process with all access rights desired.
			processHandle = Kernel32NativeMethods.OpenProcess( 
				Win32Constants.PROCESS_QUERY_INFORMATION, 
				false,
				processId ) ; 
			
			// check to see if everything is working
			if(processHandle == IntPtr.Zero)
			{
				// there was a problem, so we need to raise the error bomb
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			
			// return the handle
			return processHandle ; 


		}

		/// <summary>
		/// Same rule as the process version: query rights only, throws on failure, and the caller
		/// owns and closes the handle.
		/// </summary>
		private static IntPtr InternalOpenThreadHandle( int threadId )
		{
			//set the return value
			IntPtr processHandle = IntPtr.Zero;
			
			// check for the thread handle
			processHandle = Kernel32NativeMethods.OpenThread(
				Win32Constants.THREAD_QUERY_INFORMATION,
				false,
				threadId );
			
			//check to see if everythign is working
			if(processHandle == IntPtr.Zero)
			{
				//In this particular case this means that the
				//handle is still not set, we want to throw the
				//most current error
				
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			
			//return the handle
			return processHandle;
		}

		#endregion

		#region Constructor
		/// <summary>
		/// default constructor
		/// </summary>
		private Kernel32()
		{} // end of constructor

		#endregion
		/// <summary>
		/// Closes the handle to the object.  It is the responsibility of the user to resolve this issue.  This is a helper method.
		/// </summary>
		/// <param name="handleToClose"></param>
		public static void CloseHandle ( IntPtr handleToClose ) 
		{
			// close the handle.
			if ( handleToClose != System.IntPtr.Zero )
			{
				// Zero is skipped so passing an unopened handle is harmless; the handle is
				// narrowed to int for the native signature.
				Kernel32NativeMethods.CloseHandle ( (int)handleToClose )  ; 
			}
		}


		/// <summary>
		/// Creates a file access based on the variables set
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="mode"></param>
		/// <param name="desiredAccess"></param>
		/// <param name="shareMode"></param>
		/// <returns></returns>
		public static BasicSafeHandle CreateFileAccess ( string fileName, 
														FileMode mode,
														BradeNor.DesiredAccessRights desiredAccess,
														FileShare shareMode )
		{
			// Overloads funnel into the full version; unspecified attributes default to Normal.
			return CreateFileAccess ( fileName, mode, desiredAccess, shareMode, FileAccessAttributeOptions.Normal ) ; 
		}
		/// <summary>
		/// Creates a file access based on the variables set
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="mode"></param>
		/// <param name="desiredAccess"></param>
		/// <returns></returns>
		public static BasicSafeHandle CreateFileAccess ( string fileName, 
			FileMode mode,
			BradeNor.DesiredAccessRights desiredAccess )
		{
			// Without a share mode, other openers may still read and write the file.
			return CreateFileAccess ( fileName, 
				mode, 
				desiredAccess, 
				FileShare.ReadWrite, 
				FileAccessAttributeOptions.Normal ) ; 
		}
		/// <summary>
		/// Creates a file access based on the variables set
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static BasicSafeHandle CreateFileAccess ( string fileName, FileMode mode )
		{
			// The shortest overload asks for both read and write access.
			return CreateFileAccess ( fileName, 
				mode, 
				DesiredAccessRights.GenericWrite | DesiredAccessRights.GenericRead, 
				FileShare.ReadWrite, 
				FileAccessAttributeOptions.Normal ) ; 
		}
		/// <summary>
		/// Converts a DateTime to a ValueType used for the Win32 conversion operations.
		/// </summary>
		/// <param name="dateValue"></param>
		/// <returns></returns>
		public static ValueType DateTimeToDosDate ( DateTime dateValue ) 
		{
			// translate into win32 structure
			return FileTimeToDosDate ( dateValue.ToFileTime () ) ;  
		}

		/// <summary>
		/// Gets the currently available value of the process heap for the current processor 
		/// </summary>
		/// <returns></returns>
		public static IntPtr GetCurrentProcessHeap ()
		{
			// the return value
			IntPtr returnValue = IntPtr.Zero ;  
			// call the system 
			returnValue =  new IntPtr(Kernel32NativeMethods.GetProcessHeap () ) ; 
			// returns the value of the function
			return returnValue ; 
		}


		/// <summary>
		/// Gets the current process ID
		/// </summary>
		/// <returns></returns>
		public static int GetCurrentProcId ()
		{
			// return the value
			int returnValue = Kernel32NativeMethods.GetCurrentProcessId() ; 
			// returns the value for the current system
			return returnValue; 
		}

		/// <summary>
		/// Retrieves the windows system directory for the version of the windows system requested
		/// </summary>
		/// <returns></returns>
		public static string ExtractSystemDirectory ()
		{
			// the return value
			string returnValue = null ; 
			// load the buffer
			unsafe
			{

				// create the buffer pointer
				char * buffer = null ; 
				// pre allocate the buffer
				buffer = (char*) NativeCalls.AllocZeroed ( (uint) 2048 ); 
				// zero it
				NativeCalls.memset ( (void*) buffer, 0, 1024 ) ; 
				// get the string value for the system directory
				Kernel32NativeMethods.GetSystemDirectory (buffer, 1024) ; 
				// copy the values out of the buffer
				returnValue = new string (buffer) ; 
				// free the buffer
				NativeCalls.Free ( (void*) buffer ) ; 
			}
			// returns the system directory
			return returnValue ; 
		}

		/// <summary>
		/// Gets the current thread ID
		/// </summary>
		/// <returns></returns>
		public static int GetThisThreadId () 
		{
			// return the current thread ID
			int returnValue = Kernel32NativeMethods.GetCurrentThreadId () ; 
			// return the value
			return returnValue; 
		}

		/// <summary>
		/// Retrieves the Temporary File Directory for the win32 system
		/// </summary>
		/// <returns></returns>
		public static string ExtractTempFileDirectory()
		{
			// the return value
			string returnValue = null ; 
			// load the buffer
			unsafe
			{

				// create the buffer pointer
				char * buffer = null ; 
				// pre allocate the buffer
				buffer = (char*) NativeCalls.AllocZeroed ( (uint) 2048 ); 
				// zero it
				NativeCalls.memset ( (void*) buffer, 0, 1024 ) ; 
				// get the string value for the system directory
				Kernel32NativeMethods.GetTempPathW (1024, buffer ) ; 
				// copy the values out of the buffer
				returnValue = new string (buffer) ; 
				// free the buffer
				NativeCalls.Free ( (void*) buffer ) ; 
			}
			// returns the temp directory
			return returnValue ; 
		}
		/// <summary>
		/// Retrieves the Windows System directory
		/// </summary>
		/// <returns></returns>
		public static string ExtractWindowsDirectory()
		{
			// the return value
			string returnValue = null ; 
			// load the buffer
			unsafe
			{

				// create the buffer pointer
				char * buffer = null ; 
				// pre allocate the buffer
				buffer = (char*) NativeCalls.AllocZeroed ( (uint) 2048 ); 
				// zero it
				NativeCalls.memset ( (void*) buffer, 0, 1024 ) ; 
				// get the string value for the system directory
				Kernel32NativeMethods.GetWindowsDirectoryW (buffer, 1024 ) ; 
				// copy the values out of the buffer
				returnValue = new string (buffer) ; 
				// free the buffer
				NativeCalls.Free ( (void*) buffer ) ; 
			}
			// returns the system directory
			return returnValue ; 
		}

		/// <summary>
		/// Puts the current thread to sleep
		/// </summary>
		/// <param name="milliseconds"></param>
		public static void Sleep ( int milliseconds ) 
		{
			// just sleep
			Kernel32NativeMethods.Sleep ( (uint) milliseconds )  ; 
		}

		/// <summary>
		/// Returns an exit code from the process
		/// </summary>
		/// <param name="proc"></param>
		/// <returns></returns>
		public static int GetExitCodeForProcess ( Process proc ) 
		{
			// the returnValue
			int returnValue = 0 ; 
			// check to see if this is null
			if ( proc != null )
			{
				// A null process yields 0 rather than an exception, so 0 is also what a caller
				// sees for a missing process.
				returnValue = Kernel32.GetExitCodeForProcess ( proc.Id ) ; 
			}
			// return non null..
			return returnValue ; 
		}


		/// <summary>
		/// Retrives the exit code for the thread based on the thread ID
		/// </summary>
		/// <param name="threadId"></param>
		/// <returns></returns>
		public static int GetExitCodeForThread ( int threadId )
		{
			// the return value
			IntPtr threadHandle = IntPtr.Zero ;
			// the return value
			int exitCode = 0;
			// get the thread handle
			threadHandle = InternalOpenThreadHandle ( threadId );
			// check to see if it is open 
			if ( threadHandle != IntPtr.Zero )
			{
				// get the exit code for the thread
				Kernel32NativeMethods.GetExitCodeThread (  threadHandle, out exitCode ); 
				// close the handle
				Kernel32NativeMethods.CloseHandle ( (int) threadHandle) ; 
			}
			// return non-null
			return exitCode ; 		
		}


		/// <summary>
		/// Retrieves the command line
		/// </summary>
		/// <returns></returns>
		public static string GetProcessCommandLine()
		{
			// the return value
			string returnValue = null ; 
			// create String
			unsafe
			{
				// the passed char array
				char * chars = null ; 
				// short upper bound
				chars = Kernel32NativeMethods.GetCommandLine () ; 
				// create the commmand line
				returnValue = new string ( chars ); 
			}
			// returns the value
			return returnValue ; 
		}

		/// <summary>
		/// Gets the number of GUI handles.
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetGuiHandleCount ( Process process )
		{	
			// the return value
			int returnValue = 0 ; 
			// check for non null respaonse 
			if ( process != null )
			{
				// A null process gives a count of 0 instead of throwing.
				returnValue = GetGuiHandleCount ( process.Id ) ; 
			}
			// returns the value
			return returnValue;
		}
		/// <summary>
		/// Gets the number of GUI handles.
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetGuiHandleCount ( int processId )
		{
			// the return value
			IntPtr processHandle = IntPtr.Zero ; 
			// the return count
			int returnCount = 0 ; 
			// open the app
			processHandle = InternalOpenProcessHandle ( processId );
			// check to see if the value is non null
			if (processHandle != IntPtr.Zero)
			{
				// gets the count
				returnCount = Kernel32NativeMethods.GetGuiResources ( processHandle, 0 ); 
				// modifies it by adding the other count
				returnCount = returnCount + Kernel32NativeMethods.GetGuiResources ( processHandle, 1 ) ; 
				// close the process sceding handle
				Kernel32NativeMethods.CloseHandle ( (int) processHandle ); 
			}	
			 
			// returns the value
			return returnCount ;  
		}
		/// <summary>
		/// Retrieves the count of Gdi Handles for the system, given the process ID of the system.
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetGdiHandleCount ( Process process )
		{
			// check for a null value
			int returnValue = 0 ; 
			// check for a non null handle
			if ( process != null )
			{
				// A null process gives a count of 0 instead of throwing.
				returnValue = GetGdiHandleCount ( process.Id ) ; 
			}
			// returns the value
			return returnValue ; 
		}
		/// <summary>
		/// Retrieves the count of Gdi Handles for the system, given the process ID of the system.
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetGdiHandleCount ( int processId )
		{
			// fill in the return values
			int returnValue = 0 ; 
			// the process handle
			IntPtr processHandle = IntPtr.Zero ; 
			// open the process handle
			processHandle = InternalOpenProcessHandle ( processId ); 
			// check for a non null return value
			if ( processHandle != IntPtr.Zero )
			{
				// determines the number of GDI handles
				returnValue = Kernel32NativeMethods.GetGuiResources ( processHandle, 0 ); 
				// Close the handle
				Kernel32NativeMethods.CloseHandle ( (int) processHandle ) ; 
			}
			// return the count
			return returnValue ; 
		}

		/// <summary>
		/// Retrieves the count of User handles in the system
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetUserHandleCount ( Process process )
		{
			// the return value
			int returnValue = 0 ; 
			// check for non null response
			if ( process != null )
			{
				// A null process gives a count of 0 instead of throwing.
				returnValue = GetUserHandleCount ( process.Id ) ; 
			}
			// return non null
			return returnValue ; 
		}
		/// <summary>
		/// Retrieves the count of User handles in the system
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetUserHandleCount ( int processId )
		{
			// the return value
			int returnValue = 0; 
			// the process handle
			IntPtr processHandle = IntPtr.Zero ; 
			// open the process handle
			processHandle = InternalOpenProcessHandle ( processId ); 
			// check for a non null return value
			if ( processHandle != IntPtr.Zero )
			{
				// determines the number of user handles
				returnValue = Kernel32NativeMethods.GetGuiResources ( processHandle, 1 ); 
				// Close the handle
				Kernel32NativeMethods.CloseHandle ( (int) processHandle ) ; 
			}
			// return the count
			return returnValue ; 
		}

	
		/// <summary>
		/// Retreives the I/O counters for the process
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public static IoCounters GetProcessIoCounters ( Process process )
		{
			// the return value
			IoCounters returnValue = new IoCounters();  
			// check for a non-null value
			if ( process != null ) 
			{
				// call the method with this command
				returnValue = GetProcessIoCounters ( process.Id ) ; 
			}
			// returns the value
			return returnValue ; 
		}
		/// <summary>
		/// Retrieves the process times for the process
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public static ProcessTimes GetProcessProcessTimes ( Process process )
		{
			// return value
			ProcessTimes returnValue ; 
			// check for a non null value
			if ( process != null )
			{
				// A non-null process is looked up by its id; null falls through to an empty
				// structure.
				returnValue = GetProcessProcessTimes ( process.Id ) ; 
			}
			else 
			{
				// A default ProcessTimes is returned for null so the caller always gets a value.
				returnValue = new ProcessTimes() ; 
			}
			// returns the value 
			return returnValue ; 
		}
		/// <summary>
		/// Retrieves the process version
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public static int GetProcessVersion ( Process process )
		{
			// the return value
			int returnValue ; 
			// check for a non null void
			if ( process != null )
			{
				// The id is cast to uint for the native call; null gives version 0.
				returnValue = Kernel32NativeMethods.GetProcessVersion ( (uint) process.Id ) ; 
			}
			else 
			{
				// Zero stands for no process here, matching the other null-tolerant overloads.
				returnValue = 0 ; 
			}
			// returns the value
			return returnValue ; 
		}
		/// <summary>
		/// Retreives the version of the Win32 process
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		public static int GetProcessVersion ( int processId ) 
		{
			// the return value
			int returnValue = Kernel32NativeMethods.GetProcessVersion ( (uint) processId ) ; 
			// return the value
			return returnValue ; 
		}

		/// <summary>
		/// Retrieves the shutdown information for the process.
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public static ProcessShutdownParameters GetProcessShutdownInfo ( Process process )
		{
			// the return value
			ProcessShutdownParameters returnValue ;
			// check for a non null value
			if ( process != null )
			{
				// Null gives a default structure rather than an exception.
				returnValue = GetProcessShutdownInfo ( process.Id ) ; 
			}
			else 
			{
				// A default ProcessShutdownParameters is returned for null so the result is always
				// usable.
				returnValue = new ProcessShutdownParameters() ; 
			}
			// return non null
			return returnValue ; 
		}

		/// <summary>
		/// Sets the inforation around how the system shuts down.
		/// </summary>
		/// <param name="timing"></param>
		/// <param name="noRetry"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.I1)]
		public static bool SetProcessShutdownInfo ( ShutdownTiming timing, [MarshalAs(UnmanagedType.I1)] bool noRetry )
		{
			// the return value
			int result = 0 ; 
			// call the function 
			result = Kernel32NativeMethods.SetProcessShutdownParameters ( 
				(uint) timing * 256u,
				(uint)(noRetry? 1 : 0 ) ); 
			// set the return value correctly.

			bool returnValue = ( result > 0 ? true : false) ; 

			
			// returns the value 
			return returnValue ; 
		}

		/// <summary>
		/// Terminates the process
		/// </summary>
		/// <param name="process"></param>
		public static void TerminateProcess ( Process process ) 
		{
			// check to see if the process is valid
			if ( process != null ) 
			{
				// A null process is ignored silently.
				TerminateProcess ( process.Id ) ; 
			}
		}

		/// <summary>
		/// Terminates the process
		/// </summary>
		/// <param name="processId"></param>
		public static void TerminateProcess ( int processId )
		{
			// the termination handle
			IntPtr terminationHandle = IntPtr.Zero ; 
			// opens the process handle with all access rights.
			terminationHandle =
				Kernel32NativeMethods.OpenProcess ( 
				Win32Constants.PROCESS_TERMINATE,
				false,
				processId);
			// check for a non null handle.
			if ( terminationHandle != IntPtr.Zero )
			{
				// terminate the handle
				Kernel32NativeMethods.TerminateProcess ( terminationHandle, 0 ) ; 
				// close the handle
				Kernel32NativeMethods.CloseHandle ( (int) terminationHandle ) ; 
			}
		}

		/// <summary>
		/// Terminates the thread of the function
		/// </summary>
		/// <param name="threadId"></param>
		public static void TerminateThread ( int threadId )
		{
			// the termination thread
			IntPtr terminationThread = IntPtr.Zero ; 
			// opens the thread id.
			terminationThread = Kernel32NativeMethods.OpenThread ( Win32Constants.THREAD_TERMINATE , false, threadId ) ; 
			// check to see if it is a non null reponse.
			if ( terminationThread != IntPtr.Zero ) 
			{
				// terminate the thread
				Kernel32NativeMethods.TerminateThread ( terminationThread, 0 ) ; 
				// closes the handle
				Kernel32NativeMethods.CloseHandle ( (int) terminationThread ) ; 
			}
		}


		/// <summary>
		/// Causes the current thread to wait for the process to become idle
		/// </summary>
		/// <param name="process"></param>
		/// <param name="mills"></param>
		public static void WaitForInputIdle ( Process process, int milliseconds ) 
		{
			// check to see if the process ID is null
			if ( process != null )
			{
				// A null process returns at once without waiting.
				WaitForInputIdle ( process.Id,  milliseconds  ) ; 
			}
		}

		/// <summary>
		/// Causes the current thread to wait for the process to become idle
		/// </summary>
		/// <param name="processId"></param>
		/// <param name="mills"></param>
		public static void WaitForInputIdle ( int processId, int milliseconds ) 
		{
			// the wait handle
			IntPtr waitHandle = IntPtr.Zero ; 
			// opens the process handle 
			waitHandle = Kernel32NativeMethods.OpenProcess ( 
				Win32Constants.SYNCHRONIZE | Win32Constants.PROCESS_QUERY_INFORMATION,
				false,
				processId); 
			// check to see if we it is a non-null response.
			if ( waitHandle != IntPtr.Zero )
			{
				// waits for the input to become idle 
				Kernel32NativeMethods.WaitForInputIdle ( waitHandle, (uint) milliseconds );  
				// close the process id
				Kernel32NativeMethods.CloseHandle ( (int) waitHandle ) ; 
			}
		}
		
		/// <summary>
		/// Opens a process handle for the id and returns the handle
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		/// <exception cref="System.ComponentModel.Win32Exception"></exception>
		public static IntPtr OpenProcessHandle ( int processId )
		{
			// the return value
			IntPtr returnValue = IntPtr.Zero ; 
			// check for the exception handler
			returnValue = InternalOpenProcessHandle ( processId ); 
			// return the value
			return returnValue ; 
		}
		/// <summary>
		/// Opens a process handle for the id and returns the handle
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public static IntPtr OpenProcessHandle ( Process process ) 
		{
			// the return value
			IntPtr returnValue = IntPtr.Zero ; 
			// check for the exception handler
			if ( process != null )
			{
				// Null returns a zero handle; any other open failure still throws from the
				// internal helper, and the caller must close a returned handle.
				returnValue = InternalOpenProcessHandle ( process.Id ); 
			}
			// return the value
			return returnValue ; 
		}
		/// <summary>
		/// Delays the system for the duration indicated by the milliseconds
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <remarks>
		/// Based on alertable setting, allows other operations to take effect such as APC while the operation is occuring.  If not alertable, will pause the system for the length of the operation.
		/// </remarks>
		public static void SystemSleep ( int milliseconds, [MarshalAs(UnmanagedType.I1)]bool alertable ) 
		{
			// call the system
			Kernel32NativeMethods.SleepEx ( (uint) milliseconds , alertable? 1 : 0 ) ; 
		}
		/// <summary>
		/// Delays the system for the duration indicated by the milliseconds
		/// </summary>
		/// <param name="milliseconds"></param>
		public static void SystemSleep ( int milliseconds ) 
		{
			// call the system
			Kernel32NativeMethods.Sleep ( (uint) milliseconds  ) ; 
		}
	}
}
