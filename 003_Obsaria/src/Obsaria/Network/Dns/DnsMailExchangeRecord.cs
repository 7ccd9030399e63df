using System;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds the mail exchanger of a type 15 (MX) record: its name pointer at 24 and its preference
	/// at 28. Any other record leaves them empty and zero.
	/// </summary>
	public struct DnsMailExchangeRecord
	{
		public string NameExchange;
		public short Preference;

		internal unsafe DnsMailExchangeRecord(_DnsRecordW *record)
		{
			if (record == null || (*(ushort*)(8 + (int)record)) != 15)
			{
				NameExchange = String.Empty;
				Preference = 0;
			}
			else
			{
				NameExchange = new string(((sbyte *) (*(int*)(24 + (int)record))));
				Preference = (short)((*(ushort*)(28 + (int)record)));
			}
		}
	}
}
