using System.Runtime.InteropServices;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// The header of one record of a DnsQuery_A result list, in the 32-bit layout that the record
	/// views read: next record at 0, name at 4, type at 8, data length at 10, flags at 12, TTL at 16
	/// and the reserved value at 20, each pointer 4 bytes wide. The record's data follows at 24.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _DnsRecordW
	{
		public int pNext;
		public int pName;
		public ushort wType;
		public ushort wDataLength;
		public int Flags;
		public int dwTtl;
		public int dwReserved;
	}
}
