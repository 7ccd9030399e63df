using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	/// <summary>
	/// The private constructor stops this class from being instantiated.
	/// </summary>
	public sealed class DnsRecordFactory
	{
		private DnsRecordFactory()
		{
		}
	}
}
