/*
 * Checks DNS lookups through DnsQuery_W and DomainEndPoint against "localhost", which is expected
 * to resolve to the loopback address, and against a name under the reserved ".invalid" domain,
 * which is expected not to resolve.
 */
using System.Net;
using System.Reflection;
using Obsaria.Network.Dns;
using Obsaria.Network.Sockets;
using Xunit;

namespace BradeNor.Tests
{
    public class DnsTests
    {
        [Fact]
        public void QueryGivesTheAddressRecordsOfAName()
        {
            // The first returned record must describe localhost itself, and for an address record
            // DataRecord is the same view as AddressRecord.
            var records = DnsQuery_W.PerformDnsQuery("localhost", DnsQueryType.Address, DnsQueryOption.OnTheWireOnly);
            Assert.NotEmpty(records);
            var record = records[0];
            Assert.Equal("localhost", record.Name);
            Assert.Equal(DnsQueryType.Address, record.RecordType);
            Assert.Equal(IPAddress.Loopback, record.AddressRecord.IP);
            Assert.Equal(record.AddressRecord, record.DataRecord);
            // The views of other types are left empty rather than reading the address as theirs.
            Assert.Null(record.TextRecord.StringData);
            Assert.Equal(string.Empty, record.SoaRecord.PrimaryServer);
            Assert.Null(record.WksRecord.IP);
            Assert.Equal(string.Empty, record.PointerRecord.HostName);

            // A name with no answer gives null, not an empty list.
            Assert.Null(DnsQuery_W.PerformDnsQuery("no-such-host.invalid", DnsQueryType.Address, DnsQueryOption.OnTheWireOnly));
        }

        [Fact]
        public void ReverseNameListsTheAddressBytesBackwards()
        {
            // TransformForReverseIp is private and static, so it is reached through reflection,
            // and Invoke is called with a null target.
            var transform = typeof(DnsQuery_W).GetMethod("TransformForReverseIp", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("4.3.2.10.IN-ADDR.ARPA", transform.Invoke(null, new object[] { IPAddress.Parse("10.2.3.4") }));
        }

        [Fact]
        public void DomainEndPointResolvesItsName()
        {
            // Constructing the end point with a name resolves it at once, so DnsSuccessful and
            // Address are already set.
            var endPoint = new DomainEndPoint("localhost", 110);
            Assert.True(endPoint.DnsSuccessful);
            Assert.Equal(IPAddress.Loopback, endPoint.Address);
            // A port above 32767 comes as a negative short and is read as unsigned.
            Assert.Equal(50000, new DomainEndPoint("localhost", unchecked((short)50000)).Port);
            Assert.Equal(50000, new DomainEndPoint(IPAddress.Loopback, unchecked((short)50000)).Port);

            // Assigning a new DomainName resolves again and clears DnsSuccessful when the name
            // fails.
            endPoint.DomainName = "no-such-host.invalid";
            Assert.False(endPoint.DnsSuccessful);
        }
    }
}
