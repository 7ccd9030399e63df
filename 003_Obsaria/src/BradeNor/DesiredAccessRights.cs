using System;

namespace BradeNor
{
	/// <summary>
	/// The generic access rights requested when a file is opened through Win32 CreateFile.
	/// </summary>
	[Flags]
	public enum DesiredAccessRights : uint
	{
		GenericWrite = 0x40000000,
		GenericRead = 0x80000000
	}
}
