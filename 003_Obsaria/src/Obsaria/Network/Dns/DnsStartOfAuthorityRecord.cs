/*
 * Copies a start-of-authority record. The two name pointers at offsets 24 and 28 become strings,
 * and five 32-bit values follow at offsets 32 through 48. The factory passes null for other types,
 * which gives empty names and zeros.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsStartOfAuthorityRecord
	{
		public string PrimaryServer;
		public string Administrator;
		public int SerialNo;
		public int Refresh;
		public int Retry;
		public int Expire;
		public int DefaultTtl;

		internal unsafe DnsStartOfAuthorityRecord(_DnsRecordW *record)
		{
			if (record == null)
			{
				PrimaryServer = String.Empty;
				Administrator = String.Empty;
				SerialNo = 0;
				Refresh = 0;
				Retry = 0;
				Expire = 0;
				DefaultTtl = 0;
			}
			else
			{
				PrimaryServer = new string(((sbyte *) (*(int*)(24 + (int)record))));
				Administrator = new string(((sbyte *) (*(int*)(28 + (int)record))));
                SerialNo = *(int*)(32 + (int)record);
                Refresh = *(int*)(36 + (int)record);
				Retry = *(int*)(40 + (int)record);
				Expire = *(int*)(44 + (int)record);
				DefaultTtl = *(int*)(48 + (int)record);
			}
		}
	}
}
