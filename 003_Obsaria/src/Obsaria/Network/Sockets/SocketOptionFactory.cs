/*
 * Builds SocketOptionCollection lists of option descriptors grouped by level (Socket, IP, Tcp or
 * Udp), and creates a single descriptor from a SocketOptionName. Each descriptor pairs a level
 * with a name and is wrapped as a BooleanSocketOption, DwordSocketOption or LingerSocketOption.
 * The Get methods are independent and can be called in any order, and each returns a new
 * collection. CreateOptionByName picks the level itself from the name, so for some names its
 * result differs in level or wrapper from the entry that a Get method lists for that name.
 */
using System;
using System.Net.Sockets;

namespace Obsaria.Network.Sockets {
    /// <summary>
    /// Factory Class for Socket Options. Makes it easier to obtain a collection of socket options
    /// based on the socket type of protocol being used/needed
    /// </summary>
    public sealed class SocketOptionFactory {
        /// <summary>
        /// Private so no instances can be made; every member is static.
        /// </summary>
        private SocketOptionFactory() {
        }

        /// <summary>
        /// Returns a collection of Options which are the typical Socket Level Options
        /// </summary>
        public static SocketOptionCollection GetSocketOptions() {
            SocketOptionCollection c = null;
            // Each call creates a new collection, so a caller that adds to or removes from its
            // result does not change what later callers get.
            c = new SocketOptionCollection();

            // add boolean options
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.AcceptConnection));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Debug));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontLinger));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute));
            // Error here, and Type at the end, are wrapped as DwordSocketOption, so the collection
            // mixes wrapper types and callers should not assume every entry is boolean.
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Error));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive));
            // Linger has its own wrapper because the Socket API sets it with a LingerOption object
            // (an enabled flag plus a time in seconds) rather than a single integer; DontLinger
            // above is its boolean counterpart.
            c.Add(new LingerSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger));
            // Buffer sizes are plain integer byte counts, hence DwordSocketOption for both.
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Type));

            // The collection holds twelve entries, all at SocketOptionLevel.Socket, and each one
            // matches a case in CreateOptionByName that yields the same wrapper at the same level.
            return c;
        }

        /// <summary>
        /// Returns a collection of Options which are of IP Level Options
        /// </summary>
        public static SocketOptionCollection GetIpOptions() {
            SocketOptionCollection c = null;

            // Same pattern as GetSocketOptions: a fresh collection, here with every entry at
            // SocketOptionLevel.IP.
            c = new SocketOptionCollection();

            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.AcceptConnection));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.UseLoopback));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.Debug));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.ReuseAddress));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService));

            // Seven entries: three boolean and four DwordSocketOption.
            return c;
        }

        /// <summary>
        /// Gets TCP Options typical for TCP Sockets
        /// </summary>
        public static SocketOptionCollection GetTcpOptions() {
            SocketOptionCollection c = null;

            // Every entry here is built at SocketOptionLevel.Tcp and wrapped as a
            // BooleanSocketOption.
            c = new SocketOptionCollection();

            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.AcceptConnection));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.AcceptConnection));
            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug));

            return c;
        }

        /// <summary>
        /// Gets UDP Option typical for UDP Connections
        /// </summary>
        public static SocketOptionCollection GetUdpOptions() {
            SocketOptionCollection c = null;

            // A new collection with two Udp-level entries: Debug as a boolean and ChecksumCoverage
            // as a DwordSocketOption.
            c = new SocketOptionCollection();

            c.Add(new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Udp, System.Net.Sockets.SocketOptionName.Debug));
            c.Add(new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Udp, System.Net.Sockets.SocketOptionName.ChecksumCoverage));

            return c;
        }

        /// <summary>
        /// Returns a new descriptor for a recognised name, with its level and wrapper type fixed by
        /// the case it matches, or null for any name that has no case.
        /// </summary>
        public static ISocketOption CreateOptionByName(System.Net.Sockets.SocketOptionName name) {
            ISocketOption ret = null;

            // The cases switch on the numeric value. Names that share a value, such as
            // ReuseAddress and IpTimeToLive, can only appear once as case labels, and the value
            // does not tell them apart, so such a value gives the Socket-level option.
            switch (name) {
                // The Socket-level DwordSocketOption cases come first, and the Socket-level
                // booleans follow.
                case System.Net.Sockets.SocketOptionName.SendBuffer:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
                    break;
                case System.Net.Sockets.SocketOptionName.ReceiveBuffer:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
                    break;
                case System.Net.Sockets.SocketOptionName.Error:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Error);
                    break;
                case System.Net.Sockets.SocketOptionName.Type:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Type);
                    break;
                case System.Net.Sockets.SocketOptionName.ReuseAddress:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress);
                    break;
                case System.Net.Sockets.SocketOptionName.KeepAlive:
                    // KeepAlive, DontRoute, Broadcast, AcceptConnection and DontLinger are
                    // Socket-level booleans, matching their entries in GetSocketOptions.
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive);

                    break;
                case System.Net.Sockets.SocketOptionName.DontRoute:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute);

                    break;
                case System.Net.Sockets.SocketOptionName.Broadcast:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast);

                    break;
                case System.Net.Sockets.SocketOptionName.AcceptConnection:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.AcceptConnection);
                    break;
                case System.Net.Sockets.SocketOptionName.DontLinger:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontLinger);

                    break;
                // MulticastLoopback, UseLoopback, MulticastTimeToLive and TypeOfService get IP
                // level and ChecksumCoverage gets Udp; every other case uses Socket level.
                case System.Net.Sockets.SocketOptionName.MulticastLoopback:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback);

                    break;
                case System.Net.Sockets.SocketOptionName.UseLoopback:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.UseLoopback);

                    break;
                // Debug always yields the Socket-level boolean here, even though GetIpOptions and
                // GetUdpOptions list Debug at other levels, because the name alone carries no
                // level.
                case System.Net.Sockets.SocketOptionName.Debug:
                    ret = new BooleanSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Debug);
                    break;
                // Linger is the only case that returns a LingerSocketOption.
                case System.Net.Sockets.SocketOptionName.Linger:
                    ret = new LingerSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger);

                    break;
                case System.Net.Sockets.SocketOptionName.MulticastTimeToLive:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive);

                    break;
                case System.Net.Sockets.SocketOptionName.TypeOfService:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService);

                    break;
                case System.Net.Sockets.SocketOptionName.ChecksumCoverage:
                    ret = new DwordSocketOption(System.Net.Sockets.SocketOptionLevel.Udp, System.Net.Sockets.SocketOptionName.ChecksumCoverage);
                    break;
                // Names with no case of their own and no shared value, for example SendTimeout or
                // ReceiveTimeout, end here and produce null, so callers must check the result
                // before using it.
                default:
                    ret = null;
                    break;
            }
            return ret;
        }
    } // SockeOptionFactory
}
