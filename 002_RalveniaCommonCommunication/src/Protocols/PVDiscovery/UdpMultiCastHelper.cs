using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    internal class UdpMultiCastHelper
    {
        private readonly int port;
        private readonly int receiveTimeout;
        private readonly Encoding encoding;

        public UdpMultiCastHelper(int port, int receiveTimeout)
        {
            this.port = port;
            this.encoding = Encoding.UTF8;
            this.receiveTimeout = receiveTimeout;
        }

        public void Send(string message)
        {
            var bytes = this.encoding.GetBytes(message);
            var endpoint = new IPEndPoint(IPAddress.Broadcast, this.port);
            try
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(a => a.Supports(NetworkInterfaceComponent.IPv4))
                    .Where(adaptor => adaptor.OperationalStatus == OperationalStatus.Up)
                    .ToArray();
                foreach (var iface in interfaces)
                {
                    // Failures are caught per adapter, so one adapter that cannot send does not
                    // stop the others. A failure on one of its addresses does skip that adapter's
                    // remaining addresses.
                    try
                    {
                        foreach (var address in iface.GetIPProperties()
                            .UnicastAddresses.Where(ua => ua.Address.AddressFamily == AddressFamily.InterNetwork)
                            .ToArray())
                        {
                            using (var sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                            {
                                sender.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                                sender.ReceiveTimeout = this.receiveTimeout;
                                var localEndPoint = new IPEndPoint(address.Address, this.port);
                                sender.Bind(localEndPoint);
                                sender.SendTo(bytes, endpoint);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
