/*
 * Drives the socket layer over real loopback connections made with TcpListener. It covers a
 * SocketsClient sending, receiving through events and reads, and closing; connecting by host name
 * and to a port with no listener; the raw Win32Socket calls on a handle; a connection manager
 * forwarding events and closing its connections; and the option factory with its name and level
 * rules. Each test listens on port 0 so the system picks a free port, which is read back from
 * LocalEndpoint. The Winsock collection runs these tests one at a time alongside the POP3 tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obsaria.Network.Sockets;
using Xunit;

namespace BradeNor.Tests
{
    [Collection("Winsock")]
    public class SocketsTests
    {
        /// <summary>
        /// Reads exactly count bytes, looping because one Read may return fewer. The five-second
        /// ReadTimeout makes a read that gets nothing throw instead of hanging the test.
        /// </summary>
        static string ReadFrom(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            stream.ReadTimeout = 5000;
            while (read < count) read += stream.Read(buffer, read, count - read);
            return Encoding.ASCII.GetString(buffer);
        }

        static void Write(NetworkStream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        // Decodes what it receives by taking 1 from each byte.
        class DecodingClient : SocketsClient
        {
            /// <summary>
            /// Subtracts 1 from every received byte, so "Ibm" arrives as "Hal"; null input gives
            /// null.
            /// </summary>
            protected override byte[] TransformAfterReceive(byte[] originalData)
            {
                return originalData?.Select(b => (byte)(b - 1)).ToArray();
            }
        }

        [Fact]
        public void ClientExchangesDataWithALoopbackPeer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var sent = new List<string>();
            string pushed = null;
            var gotPush = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            bool disconnected = false;
            using (var client = new SocketsClient())
            {
                // DataSent reports the bytes of each Send, collected here in order.
                client.DataSent += (s, e) => sent.Add(Encoding.ASCII.GetString(e.DataSent));
                // The handler holds the polling thread, so what the peer writes meanwhile is left
                // to the reads of this test.
                client.DataReceived += (s, e) => { pushed = Encoding.ASCII.GetString(e.DataRecieved); gotPush.Set(); release.Wait(10000); };
                client.Disconnected += (s, e) => disconnected = true;
                // Connect succeeds before the listener accepts, because the pending connection
                // waits in the listener's queue until AcceptTcpClient takes it.
                Assert.True(client.Connect(IPAddress.Loopback, (short)port));
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    // Send returns the number of bytes sent, 5 for "hello". By the time the peer
                    // has read them, DataSent has already fired.
                    Assert.Equal(5, client.Send("hello"));
                    Assert.Equal("hello", ReadFrom(stream, 5));
                    Assert.Equal(new[] { "hello" }, sent);

                    Write(stream, "pushed");
                    // The pushed text comes through DataReceived on the polling thread, so the
                    // test waits on the event rather than reading.
                    Assert.True(gotPush.Wait(5000));
                    Assert.Equal("pushed", pushed);

                    // ReadBytes takes the count asked for and leaves the rest, or takes what is there.
                    Write(stream, "bytes+");
                    // HasData turns true once the bytes are buffered, and the spin waits up to
                    // five seconds for it.
                    SpinWait.SpinUntil(() => client.HasData, 5000);
                    Assert.Equal("bytes", Encoding.ASCII.GetString(client.ReadBytes(5)));
                    Assert.Equal("+", Encoding.ASCII.GetString(client.ReadBytes(5)));

                    Write(stream, "line\r\n");
                    // WaitForStringData returns the text up to and including the terminator.
                    Assert.Equal("line\r\n", client.WaitForStringData("\r\n", 5));

                    // The peer's side runs on a task because SendAndReceive blocks until the reply
                    // arrives. reply.Wait then rethrows any assertion that failed inside the task.
                    var reply = Task.Run(() => { Assert.Equal("PING\r\n", ReadFrom(stream, 6)); Write(stream, "PONG\r\n"); });
                    Assert.Equal("PONG\r\n", client.SendAndReceive("PING\r\n", "\r\n", 5));
                    reply.Wait();

                    // The held DataReceived handler is released before Close. Close then drops the
                    // connection, raises Disconnected and leaves the peer reading 0 bytes, the end
                    // of its stream.
                    release.Set();
                    client.Close();
                    Assert.False(client.Connected);
                    Assert.True(disconnected);
                    Assert.Equal(0, stream.Read(new byte[1], 0, 1));
                }
            }
            // With no DataReceived subscriber what arrives stays for the reads, and ReadString gives
            // a short reply at once; the polling thread decodes once for its subscribers.
            using (var client = new DecodingClient())
            {
                // The same listener accepts this second client on the same port.
                Assert.True(client.Connect(IPAddress.Loopback, (short)port));
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    Write(stream, "+OK\r\n");
                    // The pause lets the reply reach the client before ReadString is called.
                    // Running the read on a task with a time limit fails the test instead of
                    // hanging it.
                    Thread.Sleep(100);
                    var read = Task.Run(() => client.ReadString());
                    Assert.True(read.Wait(5000));
                    // The text arrives as sent, not shifted by 1, so this read does not pass
                    // through TransformAfterReceive.
                    Assert.Equal("+OK\r\n", read.Result);

                    gotPush.Reset();
                    client.DataReceived += (s, e) => { pushed = Encoding.ASCII.GetString(e.DataRecieved); gotPush.Set(); };
                    Write(stream, "Ibm");
                    Assert.True(gotPush.Wait(5000));
                    // Each byte is lowered by 1: 'I' becomes 'H', 'b' becomes 'a' and 'm' becomes
                    // 'l'.
                    Assert.Equal("Hal", pushed);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void ClientConnectsByHostName()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new SocketsClient())
            {
                // The host-name overload resolves "localhost" to reach the loopback listener, and
                // the byte written reaches the peer as its character code.
                Assert.True(client.Connect("localhost", (short)((IPEndPoint)listener.LocalEndpoint).Port));
                using (var peer = listener.AcceptTcpClient())
                {
                    Assert.True(client.Connected);
                    client.Send("x");
                    peer.GetStream().ReadTimeout = 5000;
                    Assert.Equal('x', peer.GetStream().ReadByte());
                }
                client.Close();
                // A name that does not resolve gives false without a SocketException.
                Assert.False(client.Connect("no-such-host.invalid", 80));

                // A ConnectionEstablished handler that throws hands its exception to the caller and
                // leaves the client's lock free, so another thread can close it.
                client.ConnectionEstablished += (s, e) => { throw new InvalidOperationException(); };
                Assert.Throws<InvalidOperationException>(() => client.Connect(IPAddress.Loopback, (short)((IPEndPoint)listener.LocalEndpoint).Port));
                // Close runs on another thread and is given five seconds, so a lock left held by
                // the failed Connect would show up as a timeout.
                Assert.True(Task.Run(() => client.Close()).Wait(5000));
            }
            listener.Stop();
        }

        [Fact]
        public void ConnectingWhereNothingListensRaisesSocketException()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener frees the port, leaving nothing there to accept the
            // connection.
            listener.Stop();
            Exception raised = null;
            using (var client = new SocketsClient())
            {
                // Connect reports the failure by returning false and passing the exception to
                // SocketException handlers. It is caught here so its code can be checked after the
                // client is disposed.
                client.SocketException += (s, e) => raised = e.SocketException;
                Assert.False(client.Connect(IPAddress.Loopback, (short)port));
                Assert.False(client.Connected);
            }
            // The exception must be a SocketException carrying the code the test expects for a
            // port with no listener.
            Assert.Equal(10061, Assert.IsType<SocketException>(raised).ErrorCode);
        }

        [Fact]
        public void RawSocketBindsConnectsAndSelects()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A raw socket handle is bound to port 0 on loopback, so the system picks its local
            // port, and then connected through serialized SocketAddress forms.
            var handle = Win32Socket.InitSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Assert.True(Win32Socket.Bind(handle, new IPEndPoint(IPAddress.Loopback, 0).Serialize()));
            Assert.True(Win32Socket.Connect(handle, listener.LocalEndpoint.Serialize()));
            using (var peer = listener.AcceptTcpClient())
            {
                // Right after connecting, the socket is writable but not readable because nothing
                // has been sent yet. Once the peer writes "xy", it becomes readable with 2 bytes
                // pending.
                Assert.True(Win32Socket.SelectSocketWriteable(handle));
                Assert.False(Win32Socket.SelectSocketReadble(handle));
                Write(peer.GetStream(), "xy");
                Assert.True(SpinWait.SpinUntil(() => Win32Socket.SelectSocketReadble(handle), 5000));
                Assert.Equal(2, Win32Socket.GetPendingReadByteCount(handle));

                // The Socket overloads only borrow the socket's handle: after a GC it still works.
                Assert.True(Win32Socket.SelectSocketWriteable(peer.Client));
                Win32Socket.SelectSocketReadble(peer.Client);
                Win32Socket.SelectSocketErrors(peer.Client);
                // Forcing a collection and running finalizers would close the peer's socket if any
                // overload had left an object owning its handle, and the Send below would then
                // fail.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Assert.Equal(1, peer.Client.Send(new byte[] { 1 }));
            }
            Win32Socket.CloseSocket(handle);
            // CloseSocket marks the handle closed.
            Assert.True(handle.IsClosed);

            // A connect that fails through the SocketAddress overload throws its Winsock error.
            var refused = Win32Socket.InitSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The address is taken while the listener still runs, and Stop then leaves it with
            // nothing listening.
            var endPoint = listener.LocalEndpoint.Serialize();
            listener.Stop();
            // Through this overload the failure throws, whereas SocketsClient.Connect returns
            // false.
            Assert.Equal(10061, Assert.Throws<SocketException>(() => Win32Socket.Connect(refused, endPoint)).ErrorCode);
            Win32Socket.CloseSocket(refused);
        }

        [Fact]
        public void ManagerForwardsEventsAndClosesAll()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = new List<object>();
            var sent = new List<object>();
            var disconnects = new List<ISocketConnection>();
            var gotData = new ManualResetEventSlim();
            // Both clients connect before being handed to the manager, along with a connection
            // that never connects.
            var first = new SocketsClient();
            var second = new SocketsClient();
            using (var manager = new SocketsConnectionManager())
            {
                // DataReceived comes from a connection's polling thread, hence the lock. The
                // sender is the connection the data came in on.
                manager.DataReceived += (s, e) => { lock (received) received.Add(s); gotData.Set(); };
                manager.DataSent += (s, e) => sent.Add(s);
                manager.ClientDisconnect += (s, e) => disconnects.Add(e.SocketConnection);
                Assert.True(first.Connect(IPAddress.Loopback, (short)port));
                Assert.True(second.Connect(IPAddress.Loopback, (short)port));
                var unconnected = new SocketsConnection();
                manager.AddRange(new ISocketConnection[] { first, second, unconnected });
                // The count includes the unconnected entry.
                Assert.Equal(3, manager.Count);
                using (var firstPeer = listener.AcceptTcpClient())
                using (var secondPeer = listener.AcceptTcpClient())
                {
                    second.Send("to the peer");
                    // The manager forwards DataSent with the sending connection as sender.
                    Assert.Equal(new object[] { second }, sent);
                    Write(firstPeer.GetStream(), "to the client");
                    Assert.True(gotData.Wait(5000));
                    lock (received) Assert.Equal(new object[] { first }, received);

                    // A CloseAll beside AsyncCloseAll's waits for it, so a connection whose Disposing
                    // handler is slow is still disposed once.
                    int firstDisposals = 0;
                    var release = new ManualResetEventSlim();
                    // The handler counts with Interlocked because it runs on the async close's
                    // thread, and it holds that close for up to a second.
                    first.Disposing += (s, e) => { Interlocked.Increment(ref firstDisposals); release.Wait(1000); };
                    manager.AsyncCloseAll();
                    // Waiting until the count is above zero makes CloseAll start while the async
                    // close is inside first's Disposing handler.
                    Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref firstDisposals) > 0, 5000));
                    manager.CloseAll();
                    // Release is set only after CloseAll returns, so the handler's own one-second
                    // limit is what lets the async close finish.
                    release.Set();
                    Assert.Equal(1, firstDisposals);
                    Assert.Equal(0, manager.Count);
                    // Disconnect events come for the two connected clients in order, and none for
                    // the unconnected one. Every connection ends up disposed and the manager is
                    // left empty.
                    Assert.Equal(new ISocketConnection[] { first, second }, disconnects);
                    Assert.False(first.Connected || second.Connected);
                    Assert.True(first.Disposed && second.Disposed && unconnected.Disposed);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void OptionFactoryBuildsTheOptionListsAndOptionsByName()
        {
            // These are the counts of options the factory knows at each level.
            Assert.Equal(12, SocketOptionFactory.GetSocketOptions().Count);
            Assert.Equal(7, SocketOptionFactory.GetIpOptions().Count);
            // The two Tcp options of one value share a key, so the list keeps one of them.
            Assert.Equal(2, SocketOptionFactory.GetTcpOptions().Count);
            Assert.Equal(2, SocketOptionFactory.GetUdpOptions().Count);
            // The lists are keyed by option name, here "Linger".
            Assert.IsType<LingerSocketOption>(SocketOptionFactory.GetSocketOptions()["Linger"]);

            var buffer = Assert.IsType<DwordSocketOption>(SocketOptionFactory.CreateOptionByName(SocketOptionName.SendBuffer));
            Assert.Equal(SocketOptionLevel.Socket, buffer.Level);
            Assert.Equal(SocketOptionLevel.IP, SocketOptionFactory.CreateOptionByName(SocketOptionName.MulticastTimeToLive).Level);
            Assert.IsType<LingerSocketOption>(SocketOptionFactory.CreateOptionByName(SocketOptionName.Linger));
            // A name the factory has no option for gives null.
            Assert.Null(SocketOptionFactory.CreateOptionByName(SocketOptionName.MaxConnections));

            // A value that several names share gives the Socket-level option of the name in its case.
            foreach (var shared in new[] { SocketOptionName.ReuseAddress, SocketOptionName.AcceptConnection, SocketOptionName.Debug })
                Assert.Equal(SocketOptionLevel.Socket, Assert.IsType<BooleanSocketOption>(SocketOptionFactory.CreateOptionByName(shared)).Level);

            // KeepAlive is a Socket-level boolean; set through either overload, it reads back.
            var keepAlive = Assert.IsType<BooleanSocketOption>(SocketOptionFactory.CreateOptionByName(SocketOptionName.KeepAlive));
            Assert.Equal(SocketOptionLevel.Socket, keepAlive.Level);
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                keepAlive.Value = true;
                Win32Socket.SetSocketOption(socket, keepAlive);
                // The value is set through the Socket overload and read back as a bool.
                Assert.True(Win32Socket.GetSocketOption<bool>(socket, SocketOptionName.KeepAlive).Value);
                keepAlive.Value = false;
                // It is set again through the handle overload, wrapping the same socket, and read
                // back the same way.
                Win32Socket.SetSocketOption(new SafeSocketHandle(socket), keepAlive);
                Assert.False(Win32Socket.GetSocketOption<bool>(socket, SocketOptionName.KeepAlive).Value);
            }

            // A name that its level does not have is refused and not stored; one it has is taken.
            var error = Assert.Throws<SocketOptionException>(() => buffer.Name = SocketOptionName.MulticastTimeToLive);
            // The exception names the rejected value, and the option keeps SendBuffer.
            Assert.Equal(SocketOptionName.MulticastTimeToLive, error.InvalidName);
            Assert.Equal(SocketOptionName.SendBuffer, buffer.Name);
            // DontRoute is a Socket-level name, so assigning it to the Socket-level KeepAlive
            // option is accepted; the absence of an exception is the check.
            keepAlive.Name = SocketOptionName.DontRoute;
        }
    }
}
