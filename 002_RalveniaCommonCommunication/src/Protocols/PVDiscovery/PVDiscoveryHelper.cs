/*
 * Wraps UDP sending and receiving for the discovery exchange on one port, which is 51418 unless
 * given. StartListening, or the first read of Received, creates a listener UdpHelper bound to that
 * port, and each datagram it gets is logged and re-raised through ResponseReceived. Send creates
 * its sender on first use. It is either a per-interface broadcaster or a single UdpClient that
 * broadcasts to 255.255.255.255. Stop and Dispose close the listener and the single sender.
 */
using Ralvenia.Common.Core.Logging;
using System;
using System.Net;
using System.Net.Sockets;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    /// <summary>
    /// Lets PV Discovery tool to find SDS 300 service on any of interfaces
    /// </summary>
    public class PVDiscoveryHelper : IDisposable
    {
        public event Action<UdpResponse> ResponseReceived;

        public const int Default_Port = 51418;

        public const string Message_Discover = "PV_Discover";
        public const string Message_DiscoverReply = "PV_DiscoverReply";

        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly bool useMultiCast;
        private readonly int port;

        private UdpHelper listener;
        private UdpMultiCastHelper multicastSender;
        private UdpHelper sender;

        /// <summary>
        /// Reading drains the buffer. Each read returns the datagrams buffered since the previous
        /// read or ClearReceiveBuffer, then empties it. The first read starts listening if that has
        /// not happened yet.
        /// </summary>
        public UdpResponse[] Received
        {
            get
            {
                if (this.listener == null)
                {
                    this.StartListening();
                }

                return this.listener.Messages;
            }
        }

        public PVDiscoveryHelper(ILogService logService, bool useMultiCast, int port = Default_Port)
        {
            this.logService = logService;
            this.logSource = logService.GetLogSource(nameof(PVDiscoveryHelper));
            this.useMultiCast = useMultiCast;
            this.port = port;
        }

        public void ClearReceiveBuffer()
        {
            this.listener?.ClearReceiveBuffer();
        }

        /// <summary>
        /// Send message via multicast 
        /// </summary>
        public void Send(string text)
        {
            // The mode is fixed at construction; the chosen sender is built once and reused for
            // every later call.
            if (this.useMultiCast)
            {
                if (this.multicastSender == null)
                {
                    // The second argument becomes a receive timeout in milliseconds on the
                    // per-send sockets.
                    this.multicastSender = new UdpMultiCastHelper(this.port, 1000);
                    this.logSource.Log(LogLevel.Information, "Initializing MultiCast Sender");
                }

                this.LogInformation($"Sending: {text}");
                this.multicastSender.Send(text);
            }
            else
            {
                if (this.sender == null)
                {
                    var sendingClient = new UdpClient();
                    var sendingEndPoint = new IPEndPoint(IPAddress.Broadcast, this.port);
                    this.sender = new UdpHelper(this.logService, sendingClient, sendingEndPoint);
                    this.logSource.Log(LogLevel.Information, "Initializing UDP Sender");
                }

                this.LogInformation($"Sending: {text}");
                this.sender.Send(text);
            }
        }

        /// <summary>
        /// Start listening
        /// </summary>
        public void StartListening()
        {
            var receiveClient = new UdpClient(this.port);
            // This is only an initial value; each receive overwrites it with the sender's address
            // and port.
            var receiveEndPoint = new IPEndPoint(IPAddress.Broadcast, 0);
            this.listener = new UdpHelper(this.logService, receiveClient, receiveEndPoint);

            this.listener.StartListening();

            this.LogInformation($"Listener Started on {this.port}");

            // A datagram whose receive completes before this subscription is buffered but not
            // forwarded as an event.
            this.listener.ResponseReceived += this.OnResponseReceived;
        }

        /// <summary>
        /// The per-interface sender holds no open socket between sends, so only the listener and
        /// the single UdpClient sender are closed here.
        /// </summary>
        public void Stop()
        {
            this.listener?.Stop();
            this.sender?.Stop();
        }

        protected virtual void Dispose(bool disposing)
        {
            this.Stop();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void OnResponseReceived(UdpResponse response)
        {
            // Subscriber exceptions are logged here rather than reaching UdpHelper's callback, so
            // its normal path re-arms the next receive.
            try
            {
                this.LogInformation($"Response Received: {response.IpAddress}, [{response.Port}]: {response.Payload}");

                if (this.ResponseReceived != null)
                {
                    this.ResponseReceived(response);
                }
            }
            catch (Exception e)
            {
                this.logSource.Log(e);
            }
        }

        private void LogInformation(string text)
        {
            this.logSource.Log(LogLevel.Information, text);
        }
    }
}
