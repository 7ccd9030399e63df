using System;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds a type 30 (NXT) record: the next name pointer at 24, the count of types at 28 and the
	/// 16-bit type codes from 30. Any other record leaves them empty.
	/// </summary>
	public struct DnsNextRecord
	{
		public string NextName;
		public short[] Types;

		internal unsafe DnsNextRecord(_DnsRecordW *record)
		{
			int i;
			if (record == null || (*(ushort*)(8 + (int)record)) != 30)
			{
				NextName = String.Empty;
				Types = null;
			}
			else
			{
				NextName = new string(((sbyte *) (*(int*)(24 + (int)record))));
				Types = new short[*(ushort*)(28 + (int)record)];
				for (i = 0; i < Types.Length; i++)
				{
					Types[i] = (short)((*(ushort*)(30 + (int)record + i * 2)));
				}
			}
		}
	}
}
