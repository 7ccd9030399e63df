namespace Obsaria.Win32
{
	/// <summary>
	/// The PROCESSOR_ARCHITECTURE values of the Win32 SYSTEM_INFO structure.
	/// </summary>
	public enum ProcessorArchitecture
	{
		Intel = 0,
		Arm = 5,
		Ia64 = 6,
		Amd64 = 9,
		Arm64 = 12,
		Unknown = 0xFFFF
	}
}
