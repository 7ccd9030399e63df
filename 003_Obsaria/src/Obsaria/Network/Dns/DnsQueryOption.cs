namespace Obsaria.Network.Dns
{
	/// <summary>
	/// Options of a DnsQuery_A call, with dnsapi's values.
	/// </summary>
	public enum DnsQueryOption
	{
		/// <summary>The resolver's standard behaviour.</summary>
		Standard = 0,
		/// <summary>DNS_QUERY_WIRE_ONLY: asks the DNS servers directly, skipping the local cache.</summary>
		OnTheWireOnly = 0x100
	}
}
