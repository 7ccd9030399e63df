namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds a type 34 (ATMA) record: the address type at 24, then the address bytes to the end of
	/// the record's data. Any other record leaves Address null.
	/// </summary>
	public struct DnsATMAddressRecord
	{
		public byte AddressType;
		public byte[] Address;

		internal unsafe DnsATMAddressRecord(_DnsRecordW *record)
		{
			int i;
			if (record == null || (*(ushort*)(8 + (int)record)) != 34)
			{
				AddressType = 0;
				Address = null;
			}
			else
			{
				AddressType = *(byte*)(24 + (int)record);
				// The data length at offset 10 counts the type byte before the address.
				Address = new byte[System.Math.Max(0, (*(ushort*)(10 + (int)record)) - 1)];
				for (i = 0; i < Address.Length; i++)
				{
					Address[i] = *(byte*)(25 + (int)record + i);
				}
			}
		}
	}
}
