namespace Obsaria.Win32
{
	/// <summary>
	/// Access rights passed to the Win32 OpenProcess and OpenThread calls.
	/// </summary>
	internal static class Win32Constants
	{
		internal const int PROCESS_TERMINATE = 0x0001;
		internal const int PROCESS_QUERY_INFORMATION = 0x0400;
		internal const int SYNCHRONIZE = 0x00100000;
		internal const int THREAD_TERMINATE = 0x0001;
		internal const int THREAD_QUERY_INFORMATION = 0x0040;
	}
}
