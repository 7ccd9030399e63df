namespace Obsaria.Network.Dns
{
	/// <summary>
	/// The DNS record types, with their type codes, that a query asks for and the record views read.
	/// </summary>
	public enum DnsQueryType
	{
		Address = 1,
		NameServer = 2,
		MailDestination = 3,
		MailForwarder = 4,
		CanonicalName = 5,
		StartOfAuthority = 6,
		Mailbox = 7,
		MailGroup = 8,
		MailRename = 9,
		Null = 10,
		WellKnownService = 11,
		Pointer = 12,
		MailInformation = 14,
		MailExchange = 15,
		Text = 16,
		Signature = 24,
		Key = 25,
		Ip6Address = 28,
		Next = 30,
		Service = 33,
		ATMAddress = 34,
		TKey = 249,
		TSignature = 250,
		WINS = 0xFF01,
		WINSReverseLookup = 0xFF02
	}
}
