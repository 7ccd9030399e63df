using System.Net;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds the IPv4 address of a type 1 (A) record; any other record leaves IP null.
	/// </summary>
	public struct DnsAddressRecord
	{
		public IPAddress IP;

		internal unsafe DnsAddressRecord(_DnsRecordW *record)
		{
			if (record == null || (*(ushort*)(8 + (int)record)) != 1)
			{
				IP = null;
			}
			else
			{
				// The address is stored in network order, so its bytes read as a little-endian
				// value give the form IPAddress expects.
				IP = new IPAddress((long) ((*(uint*)(24 + (int)record))));
			}
		}
	}
}
