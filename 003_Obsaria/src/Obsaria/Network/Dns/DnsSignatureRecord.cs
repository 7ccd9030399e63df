/*
 * Copies a signature record's fields from fixed offsets after the 24-byte header. These are the
 * signer name pointer at 24, then the type covered, algorithm, label count, three 32-bit times and
 * the key tag up to offset 46. The factory passes null for any other record type.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;
using System.Runtime.InteropServices;


namespace Obsaria.Network.Dns
{
	public struct DnsSignatureRecord
	{
		public string SignerName;
		public short TypeCovered;
		public byte Algorithm;
		public byte LabelCount;
		public int OriginalTtl;
		public int Expiration;
		public int TimeSigned;
		public short KeyTag;
		public byte[] Signature;

		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern unsafe UIntPtr strlen(sbyte* str);

		internal unsafe DnsSignatureRecord(_DnsRecordW *record)
		{
			int i;
			int signatureLength;
			// A null pointer gives an empty name, zeros and a null Signature.
			if (record == null)
			{
				SignerName = String.Empty;
				TypeCovered = 0;
				Algorithm = 0;
				LabelCount = 0;
				OriginalTtl = 0;
				Expiration = 0;
				TimeSigned = 0;
				KeyTag = 0;
				Signature = null;
			}
			else
			{
				SignerName = new string(((sbyte *) (*(int*)(24 + (int)record))));
                TypeCovered = (short)((*(ushort*)(28 + (int)record)));
				Algorithm = *(byte*)(30 + (int)record);
				LabelCount = *(byte*)(31 + (int)record);
                OriginalTtl = *(int*)(32 + (int)record);
				Expiration = *(int*)(36 + (int)record);
				TimeSigned = *(int*)(40 + (int)record);
                KeyTag = (short)((*(ushort*)(44 + (int)record)));
				// The byte count is what strlen finds from offset 48, so copying stops before the
				// first zero byte. For example, bytes 0x12 0x34 0x00 give a two-byte Signature.
				signatureLength = (int) (strlen((sbyte*)(48 + (int)record)).ToUInt32());

				Signature = new byte[signatureLength];
				i = 0;
				while (i < signatureLength)
				{
					Signature[i] = *(byte*)(48 + (int)record + i);
					i++;
				}
			}
		}
	}
}
