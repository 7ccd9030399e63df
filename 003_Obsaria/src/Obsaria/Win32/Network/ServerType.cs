using System;

namespace Obsaria.Win32.Network
{
	/// <summary>
	/// SV_TYPE bits of the Win32 server enumeration API, the same values as the constants of
	/// ServerEnumerator.
	/// </summary>
	[Flags]
	public enum ServerType
	{
		Workstation = 0x00000001,
		Server = 0x00000002,
		SqlServer = 0x00000004,
		PrimaryDc = 0x00000008,
		BackupDc = 0x00000010,
		NtServer = 0x00008000,
		All = -1
	}
}
