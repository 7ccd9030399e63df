/*
 * Copies a record of type code 33 into managed fields. The target name comes from the pointer at
 * offset 24, followed by three 16-bit values at offsets 28, 30 and 32.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsServiceRecord
	{
		public string TargetName;
		public short PriorityValue;
		public short Weight;
		public short Port;

		internal unsafe DnsServiceRecord(_DnsRecordW *record)
		{
			// A null pointer or any other type gives an empty name and zeros.
			if (record == null || ((*(ushort*)(8 + (int)record))) != 33)
			{
				TargetName = String.Empty;
				PriorityValue = 0;
				Weight = 0;
				Port = 0;
			}
			else
			{
				TargetName = new string(((sbyte *) (*(int*)(24 + (int)record))));
                // The casts to short turn any value above 32767 negative. For example, port 40000
                // reads back as -25536.
                PriorityValue = (short)((*(ushort*)(28 + (int)record)));
                Weight = (short)((*(ushort*)(30 + (int)record)));
                Port = (short)((*(ushort*)(32 + (int)record)));
			}
		}
	}
}
