namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds the raw data of a type 10 (NULL) record: a byte count at 24, then the bytes from 28.
	/// Any other record leaves Data null.
	/// </summary>
	public struct DnsNullRecord
	{
		public byte[] Data;

		internal unsafe DnsNullRecord(_DnsRecordW *record)
		{
			int i;
			if (record == null || (*(ushort*)(8 + (int)record)) != 10)
			{
				Data = null;
			}
			else
			{
				Data = new byte[*(int*)(24 + (int)record)];
				for (i = 0; i < Data.Length; i++)
				{
					Data[i] = *(byte*)(28 + (int)record + i);
				}
			}
		}
	}
}
