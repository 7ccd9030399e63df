using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceProcess;
using System.Net;
using System.Management;
using Microsoft.Win32;
using System.EnterpriseServices;
using System.Timers;


namespace Obsaria.Network.Dns
{
	public sealed class DnsQuery_W
	{
		private DnsQuery_W()
		{
		}

		/// <summary>
		/// Asks dnsapi for the records of one type for a name, with the query options given. Gives
		/// one ManagedDnsRecord for each record of the answer, or null when the query fails.
		/// </summary>
		public static unsafe ManagedDnsRecord[] PerformDnsQuery(string name, DnsQueryType queryType, DnsQueryOption queryOption)
		{
			IntPtr recordList;
			_DnsRecordW* record;
			List<ManagedDnsRecord> records;

			recordList = IntPtr.Zero;
			if ((NativeCalls.DnsQuery_A(name, (ushort)queryType, (uint)queryOption, IntPtr.Zero, out recordList, IntPtr.Zero) != 0) || (recordList == IntPtr.Zero))
			{
				return null;
			}
			records = new List<ManagedDnsRecord>();
			// The records are chained by the 32-bit pointer at offset 0 of each one; the managed
			// records copy what they need before the list is freed.
			for (record = (_DnsRecordW*)recordList.ToPointer(); record != null; record = (_DnsRecordW*)(*(int*)record))
			{
				records.Add(new ManagedDnsRecord(record));
			}
			// 1 is DnsFreeRecordList: the records and the names they point to.
			NativeCalls.DnsRecordListFree(recordList, 1);
			return records.ToArray();
		}

		internal static string TransformForReverseIp(IPAddress original)
		{
			StringBuilder builder;
			byte[] addressBytes;

			// At least four bytes are needed. A shorter array throws, and an IPv6 address uses
			// only its first four bytes.
			addressBytes = original.GetAddressBytes();
			builder = new StringBuilder();
			builder.Append(addressBytes[3]);
			builder.Append(".");
			builder.Append(addressBytes[2]);
			builder.Append(".");
			builder.Append(addressBytes[1]);
			builder.Append(".");
			builder.Append(addressBytes[0]);
			builder.Append(".");
			builder.Append("IN-ADDR.ARPA");
			return builder.ToString();
		}
	}
}
