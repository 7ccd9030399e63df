using System;

namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Holds the two mailbox names of a type 14 (MINFO) record, name pointers at 24 and 28. Any other
	/// record leaves them empty.
	/// </summary>
	public struct DnsMailInformationRecord
	{
		public string Mailbox;
		public string ErrorsMailbox;

		internal unsafe DnsMailInformationRecord(_DnsRecordW *record)
		{
			if (record == null || (*(ushort*)(8 + (int)record)) != 14)
			{
				Mailbox = String.Empty;
				ErrorsMailbox = String.Empty;
			}
			else
			{
				Mailbox = new string(((sbyte *) (*(int*)(24 + (int)record))));
				ErrorsMailbox = new string(((sbyte *) (*(int*)(28 + (int)record))));
			}
		}
	}
}
