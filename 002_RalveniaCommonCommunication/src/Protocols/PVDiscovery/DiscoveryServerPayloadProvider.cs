using Ralvenia.Common.Communication.Protocols.PVDiscovery.Server;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    public class DiscoveryServerPayloadProvider : IPVServerPayloadProvider
    {
        private readonly Version version;

        public DiscoveryServerPayloadProvider(Version version)
        {
            this.version = version;
        }

        public string GetPayload(UdpResponse request)
        {
            var subnetMask = GetSubnetMask();
            var gateway = GetDefaultGateway();
            return PVServerInfo.FormatPayload(version, subnetMask, gateway);
        }

        private static string GetSubnetMask()
        {
            var adapters = NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.Supports(NetworkInterfaceComponent.IPv4))
                .Where(adaptor => adaptor.OperationalStatus == OperationalStatus.Up)
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();

            // A wired Ethernet adapter wins; otherwise the first remaining adapter, such as a
            // wireless one, is used.
            var adapter = adapters.FirstOrDefault(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
            adapter ??= adapters.FirstOrDefault();

            if (adapter != null)
            {
                var addresses = adapter.GetIPProperties().UnicastAddresses
                    .Where(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    .ToArray();

                if (addresses.Any())
                {
                    return addresses.First().IPv4Mask.ToString();
                }
            }

            return "0.0.0.0";
        }

        private static string GetDefaultGateway()
        {
            // Unlike the mask lookup, this searches every up, non-loopback adapter and keeps the
            // first gateway of any address family, so the gateway may come from a different
            // adapter than the mask.
            var gateway =
                NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties()?.GatewayAddresses)
                    .Select(g => g?.Address)
                    .FirstOrDefault(a => a != null);
            return gateway is { } ? gateway.ToString() : "0.0.0.0";
        }
    }
}
