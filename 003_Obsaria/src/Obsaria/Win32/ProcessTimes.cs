using System;

namespace Obsaria.Win32
{
	/// <summary>
	/// The times that Win32 GetProcessTimes reports for a process.
	/// </summary>
	public struct ProcessTimes
	{
		private DateTime _creationTime;
		private DateTime _exitTime;
		private TimeSpan _kernelTime;
		private TimeSpan _userTime;

		/// <summary>
		/// Takes the four FILETIME values: two points in time and two durations.
		/// </summary>
		public ProcessTimes(long creationTime, long exitTime, long kernelTime, long userTime)
		{
			_creationTime = DateTime.FromFileTime(creationTime);
			_exitTime = DateTime.FromFileTime(exitTime);
			_kernelTime = new TimeSpan(kernelTime);
			_userTime = new TimeSpan(userTime);
		}

		public DateTime CreationTime { get { return _creationTime; } }
		/// <summary>
		/// Undefined while the process is still running.
		/// </summary>
		public DateTime ExitTime { get { return _exitTime; } }
		public TimeSpan KernelTime { get { return _kernelTime; } }
		public TimeSpan UserTime { get { return _userTime; } }
	}
}
