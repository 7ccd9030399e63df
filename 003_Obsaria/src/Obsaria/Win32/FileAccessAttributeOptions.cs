using System;

namespace Obsaria.Win32
{
	/// <summary>
	/// The file attributes and flags passed to Win32 CreateFile.
	/// </summary>
	[Flags]
	public enum FileAccessAttributeOptions : uint
	{
		Normal = 0x00000080
	}
}
