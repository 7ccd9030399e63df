/*
 * Copies a record of type code 0xf9 into managed fields. A null pointer or any other type sets
 * every field to empty or zero. The name is copied as a string, while the two pointers at offsets
 * 28 and 32 are kept as raw IntPtr values into the native record.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsTKeyRecord
	{
		public string AlgorithmName;
		public IntPtr AlgorithmPacket;
		public IntPtr KeyPointer;
		public int CreateTime;
		public int ExpirationTime;
		public short Mode;
		public short Error;
		public short KeyLength;
		public byte AlgorithmNameLength;

		internal unsafe DnsTKeyRecord(_DnsRecordW *record)
		{
			if (record == null || (*(ushort*)(8 + (int)record)) != 0xf9)
			{
				AlgorithmName = String.Empty;
				AlgorithmPacket = IntPtr.Zero;
				KeyPointer = IntPtr.Zero;
				CreateTime = 0;
				ExpirationTime = 0;
				Mode = 0;
				Error = 0;
				KeyLength = 0;
				AlgorithmNameLength = 0;
			}
			else
			{
				AlgorithmName = new string(((sbyte *) (*(int*)(24 + (int)record))));
				AlgorithmPacket = new IntPtr(*(int*) (28 + (int)record));
				KeyPointer = new IntPtr(*(int*) (32 + (int)record));
                // Offset 36 is not read. The two times come from offsets 40 and 44, mode, error
                // and key length from the 16-bit words at 48 to 52, and one byte from offset 56.
                CreateTime = *(int*)(40 + (int)record);
                ExpirationTime = *(int*)(44 + (int)record);
                Mode = (short)((*(ushort*)(48 + (int)record)));
                Error = (short)((*(ushort*)(50 + (int)record)));
                KeyLength = (short)((*(ushort*)(52 + (int)record)));
				AlgorithmNameLength = *(byte*)(56 + (int)record);
			}
		}
	}
}
