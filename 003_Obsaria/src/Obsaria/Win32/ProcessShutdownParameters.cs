namespace Obsaria.Win32
{
	/// <summary>
	/// The shutdown level and flags that Win32 GetProcessShutdownParameters reports.
	/// </summary>
	public struct ProcessShutdownParameters
	{
		/// <summary>
		/// SHUTDOWN_NORETRY: the process is ended without asking the user when its shutdown
		/// times out.
		/// </summary>
		private const int NoRetryFlag = 0x00000001;

		private int _level;
		private int _flags;

		public ProcessShutdownParameters(int level, int flags)
		{
			_level = level;
			_flags = flags;
		}

		public int Level { get { return _level; } }
		/// <summary>
		/// The range the level falls in, the inverse of Kernel32.SetProcessShutdownInfo.
		/// </summary>
		public ShutdownTiming Timing { get { return (ShutdownTiming)(_level / 256); } }
		public bool NoRetry { get { return (_flags & NoRetryFlag) != 0; } }
	}
}
