using System.Net;
using System.Net.Sockets;

namespace Obsaria.Network.Sockets
{
    public partial class DomainEndPoint
    {
        /// <summary>
        /// Resolves the domain name, or the address text, to its first IPv4 address; without a
        /// name, looks the address up in reverse for its name. Either way the aliases fill
        /// DomainNameList and DnsSuccessful tells whether the lookup succeeded.
        /// </summary>
        private void PerformDnsTask()
        {
            IPHostEntry hostEntry = null;

            _dnsSuccess = false;
            try
            {
                if ((_domainName != null) && (_domainName.Length > 0))
                {
                    hostEntry = System.Net.Dns.GetHostEntry(_domainName);
                    foreach (IPAddress candidate in hostEntry.AddressList)
                    {
                        if (candidate.AddressFamily == AddressFamily.InterNetwork)
                        {
                            base.Address = candidate;
                            _dnsSuccess = true;
                            break;
                        }
                    }
                }
                else
                {
                    hostEntry = System.Net.Dns.GetHostEntry(base.Address);
                    _domainName = hostEntry.HostName;
                    _dnsSuccess = true;
                }
                _domainNameList = hostEntry.Aliases;
            }
            catch (SocketException)
            {
                _dnsSuccess = false;
            }
        }
    }
}
