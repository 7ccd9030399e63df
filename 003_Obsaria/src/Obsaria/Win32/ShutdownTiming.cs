namespace Obsaria.Win32
{
	/// <summary>
	/// The ranges of Win32 shutdown levels, each 256 wide; a process with a higher level is shut
	/// down earlier.
	/// </summary>
	public enum ShutdownTiming
	{
		SystemLast = 0,
		ApplicationLast = 1,
		Normal = 2,
		ApplicationFirst = 3,
		SystemFirst = 4
	}
}
