/*
 * Copies three 32-bit settings at offsets 24, 28 and 32, and the result domain name from the
 * pointer at 36. A null pointer, passed for other types, gives zeros and an empty name.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsWINSReverseLookupRecord
	{
		public int MappingFlag;
		public int LookupTimeout;
		public int CacheTimeout;
		public string ResultDomainName;

		internal unsafe DnsWINSReverseLookupRecord(_DnsRecordW *record)
		{
			if (record == null)
			{
				MappingFlag = 0;
				LookupTimeout = 0;
				CacheTimeout = 0;
				ResultDomainName = String.Empty;
			}
			else
			{
				MappingFlag = *(int*)(24 + (int)record);
				LookupTimeout = *(int*)(28 + (int)record);
				CacheTimeout = *(int*)(32 + (int)record);
				ResultDomainName = new string(((sbyte *) (*(int*)(36 + (int)record))));
			}
		}
	}
}
