/*
 * Copies the host name of a record whose type word, at offset 8, is one of eight listed codes. A
 * null pointer or any other type leaves HostName empty.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsPointerRecord
	{
		public string HostName;

		internal unsafe DnsPointerRecord(_DnsRecordW *record)
		{
			if (!(record == null) && (((*(ushort*)(8 + (int)record))) == 12 || ((*(ushort*)(8 + (int)record))) == 2 || ((*(ushort*)(8 + (int)record))) == 5 || ((*(ushort*)(8 + (int)record))) == 7 || ((*(ushort*)(8 + (int)record))) == 3 || ((*(ushort*)(8 + (int)record))) == 4 || ((*(ushort*)(8 + (int)record))) == 8 || ((*(ushort*)(8 + (int)record))) == 9))
			{
				// Offset 24 holds a pointer to a null-terminated byte string, which is copied into
				// a managed string.
				HostName = new string(((sbyte *) (*(int*)(24 + (int)record))));
			}
			else
			{
				HostName = String.Empty;
			}
		}
	}
}
