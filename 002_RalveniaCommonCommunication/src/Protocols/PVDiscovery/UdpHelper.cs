/*
 * Runs a continuous asynchronous receive loop on one UdpClient and sends UTF-8 text to a stored
 * endpoint. Each received datagram becomes a UdpResponse that is appended to a locked buffer and
 * raised through ResponseReceived on the thread that completes the receive. Messages or
 * ClearReceiveBuffer drain that buffer. Each callback re-arms the next receive, and closing the
 * client through Stop ends the loop.
 */
using Ralvenia.Common.Core.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    internal class UdpHelper
    {
        public event Action<UdpResponse> ResponseReceived;

        private readonly ILogSource logSource;

        private readonly UdpClient udpClient;
        private readonly object lockObject;
        private readonly List<UdpResponse> received;
        /// <summary>
        /// Sending and receiving share this field. EndReceive overwrites it with each sender's
        /// address, so after a receive, Send on this instance targets that last sender rather than
        /// the constructor's endpoint.
        /// </summary>
        private IPEndPoint remoteEndPoint;
        private Encoding encoding;

        public UdpResponse[] Messages
        {
            get
            {
                // The lock covers the copy and the clear together, so a datagram added by the
                // receive callback is either returned now or kept for the next read.
                lock (this.lockObject)
                {
                    var items = this.received.ToArray();
                    this.received.Clear();

                    return items;
                }
            }
        }

        public UdpHelper(ILogService logService, UdpClient udpClient, IPEndPoint remoteEP)
        {
            this.udpClient = udpClient;
            this.remoteEndPoint = remoteEP;
            this.logSource = logService.GetLogSource(nameof(UdpHelper));

            this.lockObject = new object();
            this.received = new List<UdpResponse>();
            this.encoding = Encoding.UTF8;
        }

        public void StartListening()
        {
            this.udpClient.BeginReceive(this.ReceiveCallback, null);
        }

        public void ClearReceiveBuffer()
        {
            lock (this.lockObject)
            {
                this.received.Clear();
            }
        }

        public void Stop()
        {
            this.udpClient.Close();
        }

        public void Send(string message)
        {
            var sendBytes = this.encoding.GetBytes(message);
            this.udpClient.Send(sendBytes, sendBytes.Length, this.remoteEndPoint);
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Passing the field by reference is what fills it with the datagram's source.
                var receiveBytes = this.udpClient.EndReceive(ar, ref remoteEndPoint);
                var receivedText = this.encoding.GetString(receiveBytes);

                UdpResponse response = new UdpResponse(this.remoteEndPoint.Address.ToString(),
                    this.remoteEndPoint.Port, receivedText);
                lock (this.lockObject)
                {
                    this.received.Add(response);
                }

                this.ResponseReceived?.Invoke(response);

                // If anything above throws, this is skipped and the catch below starts the next
                // receive unless the client has been closed.
                this.udpClient.BeginReceive(this.ReceiveCallback, null);
            }
            catch (Exception e)
            {
                this.logSource.Log(e);
                // Stop closes the client, and the pending receive then fails with
                // ObjectDisposedException; that case ends the loop instead of re-arming it.
                if (!(e is ObjectDisposedException))
                {
                    this.ContinueReceiving();
                }
            }
        }

        private void ContinueReceiving()
        {
            try
            {
                this.udpClient.BeginReceive(this.ReceiveCallback, null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                this.logSource.Log(e);
            }
        }
    }
}
