using System.Net;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds the IPv6 address of a type 28 (AAAA) record, 16 bytes from offset 24; any other record
	/// leaves IP null.
	/// </summary>
	public struct DnsIp6AddressRecord
	{
		public IPAddress IP;

		internal unsafe DnsIp6AddressRecord(_DnsRecordW *record)
		{
			int i;
			byte[] addressBytes;
			if (record == null || (*(ushort*)(8 + (int)record)) != 28)
			{
				IP = null;
			}
			else
			{
				addressBytes = new byte[16];
				for (i = 0; i < 16; i++)
				{
					addressBytes[i] = *(byte*)(24 + (int)record + i);
				}
				IP = new IPAddress(addressBytes);
			}
		}
	}
}
