/*
 * Holds one received datagram, read-only from outside: the sender's IP address as text, its port,
 * and the payload decoded as text.
 */
namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    /// <summary>
    /// Contains response information for a specific Address+Port
    /// </summary>
    public class UdpResponse
    {
        public string IpAddress { get; private set; }

        public int Port { get; private set; }

        public string Payload { get; private set; }

        public UdpResponse(string ipAddress, int port, string payload)
        {
            this.IpAddress = ipAddress;
            this.Port = port;
            this.Payload = payload;
        }
    }
}
