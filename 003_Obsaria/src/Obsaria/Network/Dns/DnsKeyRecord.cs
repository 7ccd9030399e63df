namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds a type 25 (KEY) record: flags at 24, protocol at 26, algorithm at 27 and the key from 28
	/// to the end of the record's data. Any other record leaves Key null.
	/// </summary>
	public struct DnsKeyRecord
	{
		public short Flags;
		public byte Protocol;
		public byte Algorithm;
		public byte[] Key;

		internal unsafe DnsKeyRecord(_DnsRecordW *record)
		{
			int i;
			if (record == null || (*(ushort*)(8 + (int)record)) != 25)
			{
				Flags = 0;
				Protocol = 0;
				Algorithm = 0;
				Key = null;
			}
			else
			{
				Flags = (short)((*(ushort*)(24 + (int)record)));
				Protocol = *(byte*)(26 + (int)record);
				Algorithm = *(byte*)(27 + (int)record);
				// The data length at offset 10 counts the 4 bytes before the key.
				Key = new byte[System.Math.Max(0, (*(ushort*)(10 + (int)record)) - 4)];
				for (i = 0; i < Key.Length; i++)
				{
					Key[i] = *(byte*)(28 + (int)record + i);
				}
			}
		}
	}
}
