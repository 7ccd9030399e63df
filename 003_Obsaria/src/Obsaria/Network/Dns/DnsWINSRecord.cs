/*
 * Copies three 32-bit settings at offsets 24, 28 and 32, and one server address at offset 40. A
 * null pointer, passed for other types, gives zeros and a null array.
 */
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsWINSRecord
	{
		public int MappingFlag;
		public int LookupTimeout;
		public int CacheTimeout;
		public int WinsServerCount;
		public IPAddress[] WinsServers;

		internal unsafe DnsWINSRecord(_DnsRecordW *record)
		{
			int i;
			if (record == null)
			{
				MappingFlag = 0;
				LookupTimeout = 0;
				CacheTimeout = 0;
				WinsServerCount = 0;
				WinsServers = null;
			}
			else
			{
				MappingFlag = *(int*)(24 + (int)record);
				LookupTimeout = *(int*)(28 + (int)record);
				CacheTimeout = *(int*)(32 + (int)record);
				WinsServerCount = 1;
				WinsServers = new IPAddress[WinsServerCount];
				for (i = 0; i < WinsServerCount; i++)
				{
					// IPAddress(long) takes the bytes in memory order on a little-endian machine.
					// For example, stored bytes 10 0 0 1 give 10.0.0.1.
					WinsServers[i] = new IPAddress((long) (*(uint*)(40 + (int)record + i * 4)));
				}
			}
		}
	}
}
