/*
 * Sends and receives discovery frames over one UDP socket bound to port 51417 on every IPv4
 * interface with broadcast enabled. Open must run first because it creates the socket that both
 * receiving and the Broadcast subclass's sending use. The socket is non-blocking, so receiving
 * returns at once, and callers poll SocketsPending to keep reading for ReceiveTimeout milliseconds
 * after the last send. ReceiveBroadcast reads datagrams through ReceiveBuffer and decodes them
 * with BroadcastUtils.ParseBuffer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;

namespace Ralvenia.Common.Communication.Protocols.GplDiscovery
{
    public abstract class BroadcastBase : IBroadcast
    {
        private bool isConnected = false;
        /// <summary>
        /// Tick count (milliseconds) of the last Open or SendBuffer; SocketsPending measures the
        /// reply window from this value.
        /// </summary>
        private long sendReferenceTime = 0;
        protected Socket ReceiveSocket;

        public const int GplPort = 51417;

        protected abstract void OnSendBuffer(byte[] Buffer, string SendIp, int SendPort);

        protected int ReceiveTimeout { get; private set; }

        /// <summary>
        /// With ReceiveTimeout 300 and a send at tick 10000, this is true at tick 10250 (250 &lt;
        /// 300) and false from tick 10300 on.
        /// </summary>
        public bool SocketsPending
        {
            get
            { return (Environment.TickCount - sendReferenceTime) < ReceiveTimeout; }
        }

        public bool Open(int receiveTimeout = 300)
        {
            this.ReceiveTimeout = receiveTimeout;
            //Bind to the port we want to receive data back from.
            try
            {
                // Broadcast.GplPort is the constant inherited from BroadcastBase, so replies
                // arrive on the same port that SendBroadcast targets.
                IPEndPoint RecvEP = new IPEndPoint(IPAddress.Any, Broadcast.GplPort);

                ReceiveSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                ReceiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                ReceiveSocket.Bind(RecvEP);
                ReceiveSocket.Blocking = false;
                isConnected = true;
            }
            catch (Exception e)
            {
                // Any bind or socket failure reaches the caller as an exception, so a normal
                // return always yields true.
                throw e;
            }
            sendReferenceTime = Environment.TickCount;

            return isConnected;
        }

        //----------------------------------------------------------------------
        // PUBLIC METHODS
        //
        public void Close()
        {
            try
            {
                ReceiveSocket.Close();
            }
            catch (Exception)
            {
            }
            isConnected = false;
        }

        public void SendBuffer(byte[] Buffer, string SendIp, int SendPort)
        {
            OnSendBuffer(Buffer, SendIp, SendPort);
            sendReferenceTime = Environment.TickCount;
        }

        /// <summary>
        /// On return, SourcePort 0 means no datagram was read; callers test that value rather than
        /// the buffer.
        /// </summary>
        public void ReceiveBuffer(ref byte[] Buffer, ref string SourceIp, ref int SourcePort)
        {
            IPEndPoint SenderEP = new IPEndPoint(IPAddress.Any, 0);
            int BytesReceived;
            EndPoint Sender = (EndPoint)SenderEP;

            Buffer = new byte[1024 + 1];
            SourceIp = "";
            SourcePort = 0;

            try
            {
                // On the non-blocking socket an empty queue makes ReceiveFrom throw; the catch
                // below swallows it and leaves the empty defaults.
                BytesReceived = ReceiveSocket.ReceiveFrom(Buffer, ref Sender);

                if (BytesReceived > 0)
                {
                    SenderEP = (IPEndPoint)Sender;
                    // Shrinks the 1025-byte receive buffer to the datagram size, because
                    // ParseBuffer requires the array length to equal the frame's length field.
                    Array.Resize(ref Buffer, BytesReceived);
                    SourceIp = SenderEP.Address.ToString();
                    SourcePort = SenderEP.Port;
                }
            }
            catch (Exception)
            {
            }
        }

        public void SendBroadcast(int Command, string Data)
        {
            byte[] Buffer = BroadcastUtils.FormatCommand(Command, Data);
            SendBuffer(Buffer, IPAddress.Broadcast.ToString(), BroadcastBase.GplPort);
        }

        /// <summary>
        /// Data becomes "" whenever no valid frame is returned. In that case Command keeps the
        /// caller's value if nothing arrived, or whatever ParseBuffer set if a datagram was
        /// rejected.
        /// </summary>
        public void ReceiveBroadcast(bool IgnoreLocal, ref int Command, ref string Data, ref string SourceIp, ref int SourcePort)
        {
            byte[] Buffer = null;

            while (true)
            {
                ReceiveBuffer(ref Buffer, ref SourceIp, ref SourcePort);

                if (SourcePort != 0)
                {
                    // Skipping a datagram from one of this host's addresses reads the next one
                    // instead, so copies of this host's own broadcasts are passed over.
                    if (IgnoreLocal && IsSourceIPLocal(SourceIp))
                        continue;

                    if (BroadcastUtils.ParseBuffer(Buffer, out Command, out Data))
                        return;
                }
                // Reached when no datagram is waiting or the datagram does not parse; an invalid
                // frame ends the call and is not skipped.
                break;
            }

            Data = "";
        }

        private bool IsSourceIPLocal(string sourceIp)
        {
            // Resolves the local host's addresses on every call and compares them as strings.
            return Dns.GetHostEntry("").AddressList.Any(al => al.ToString() == sourceIp);
        }

    }

    public class Broadcast : BroadcastBase
    {
        /// <summary>
        /// Sends through the bound ReceiveSocket, so frames leave from GplPort. Send errors are
        /// swallowed, and SendBuffer still restarts the reply window.
        /// </summary>
        protected override void OnSendBuffer(byte[] Buffer, string SendIp, int SendPort)
        {

            // Prepare send endpoint
            IPEndPoint SendEP = new IPEndPoint(IPAddress.Parse(SendIp), SendPort);

            try
            {
                //Send the data to the requested location
                ReceiveSocket.SendTo(Buffer, SendEP);
            }
            catch (Exception)
            {
            }
        }

    }
}
