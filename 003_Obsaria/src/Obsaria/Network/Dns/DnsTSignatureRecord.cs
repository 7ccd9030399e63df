/*
 * Copies a transaction-signature record. The factory passes null for other types, which leaves an
 * empty name, zero pointers and zeros. The name is copied from the pointer at offset 24, while the
 * pointers at 28 and 32 are kept as raw IntPtr values into the native record.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsTSignatureRecord
	{
		public string AlgorithmName;
		public IntPtr AlgorithmPacket;
		public IntPtr SignaturePointer;
		public long CreateTime;
		public short FudgeTime;
		public short OriginalXid;
		public short Error;
		public short SigLength;
		public byte AlgorithmNameLength;

		internal unsafe DnsTSignatureRecord(_DnsRecordW *record)
		{
			if (record == null)
			{
				AlgorithmName = String.Empty;
				AlgorithmPacket = IntPtr.Zero;
				SignaturePointer = IntPtr.Zero;
				CreateTime = 0;
				FudgeTime = 0;
				OriginalXid = 0;
				Error = 0;
				SigLength = 0;
				AlgorithmNameLength = 0;
			}
			else
			{
				AlgorithmName = new string(((sbyte *) (*(int*)(24 + (int)record))));
				AlgorithmPacket = new IntPtr(*(int*) (28 + (int)record));
				SignaturePointer = new IntPtr(*(int*) (32 + (int)record));
                // CreateTime is one 64-bit read at offset 40. The four 16-bit fields follow at 48,
                // 50, 52 and 54, and one byte at 58.
                CreateTime = *(long*)(40 + (int)record);
                FudgeTime = (short)((*(ushort*)(48 + (int)record)));
                OriginalXid = (short)((*(ushort*)(50 + (int)record)));
                Error = (short)((*(ushort*)(52 + (int)record)));
                SigLength = (short)((*(ushort*)(54 + (int)record)));
				AlgorithmNameLength = *(byte*)(58 + (int)record);
			}
		}
	}
}
