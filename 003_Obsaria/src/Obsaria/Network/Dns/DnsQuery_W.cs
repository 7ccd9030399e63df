using System.Text;
using System.ServiceProcess;
using System.Net;
using System.Management;
using Microsoft.Win32;
using System.EnterpriseServices;
using System.Timers;


namespace Obsaria.Network.Dns
{
	public sealed class DnsQuery_W
	{
		private DnsQuery_W()
		{
		}

		internal static string TransformForReverseIp(IPAddress original)
		{
			StringBuilder builder;
			byte[] addressBytes;
			string str;

			str = null;
			builder = null;
			addressBytes = null;
			str = null;
			builder = null;
			// At least four bytes are needed. A shorter array throws, and an IPv6 address uses
			// only its first four bytes.
			addressBytes = original.GetAddressBytes();
			builder = new StringBuilder();
			builder.Append(addressBytes[3]);
			builder.Append(".");
			builder.Append(addressBytes[2]);
			builder.Append(".");
			builder.Append(addressBytes[1]);
			builder.Append(".");
			builder.Append(addressBytes[0]);
			builder.Append(".");
			builder.Append("IN-ADDR.ARPA");
			str = builder.ToString();
			addressBytes = null;
			return str;
		}
	}
}
