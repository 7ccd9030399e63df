/*
 * Copies the address at offset 24, the protocol byte at 28 and one bitmask byte at 29. A null
 * pointer, passed for other types, gives null address and mask and a zero protocol.
 */
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsWellKnownServiceRecord
	{
		public IPAddress IP;
		public byte Protocol;
		public byte[] Bitmask;

		internal unsafe DnsWellKnownServiceRecord(_DnsRecordW *record)
		{
			if (record == null)
			{
				IP = null;
				Protocol = 0;
				Bitmask = null;
			}
			else
			{
				IP = new IPAddress((long) ((*(uint*)(24 + (int)record))));
				Protocol = *(byte*)(28 + (int)record);
				Bitmask = new byte[1];
				Bitmask[0] = *(byte*)(29 + (int)record);
			}
		}
	}
}
