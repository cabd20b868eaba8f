/*
 * Serves one accepted log client. It owns a LogBuffer that NetworkLogServer fills, and its own
 * thread polls that buffer every 100 ms, sending each non-empty message as Encoding.Default bytes.
 * When the connection drops or a send fails, the thread closes the socket and calls OnClosed so
 * the server can drop it.
 */
using Ralvenia.Common.Core.Logging;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ralvenia.Common.Communication.Protocols.Logging.Network.Server
{
    internal class NetworkLogReceiverThread
    {
        private readonly Socket client;
        private readonly NetworkLogServer parent;
        private readonly Thread connectionThread;

        public LogBuffer Buffer { get; private set; }
        /// <summary>
        /// Invoked on the connection thread after the loop ends; NetworkLogServer uses it to remove
        /// this instance from its client list.
        /// </summary>
        public Action<NetworkLogReceiverThread> OnClosed;

        public NetworkLogReceiverThread(Socket client, NetworkLogServer parent)
        {
            this.client = client;
            this.parent = parent;
            this.Buffer = new LogBuffer();

            connectionThread = new Thread(this.ReceiveLoop);
            connectionThread.Name = "NetworkLogReceiverThread";
            connectionThread.Start();

        }

        private void ReceiveLoop()
        {
            try
            {
                // Connected reflects the last socket operation, so a vanished peer is usually
                // noticed when Send throws and control drops to the catch.
                while (client.Connected)
                {
                    var logMessage = Buffer.GetLogMessage();
                    if (!string.IsNullOrEmpty(logMessage))
                    {
                        byte[] msg = Encoding.Default.GetBytes(logMessage.ToCharArray());
                        client.Send(msg, msg.Length, SocketFlags.None);
                    }
                    Thread.Sleep(100);
                }
            }
            catch
            {
                // Connection closed, we just return and terminate this thread.
            }
            client.Close();
            OnClosed?.Invoke(this);

        }

        /// <summary>
        /// Closing the socket from another thread makes the loop's next Send fail or Connected turn
        /// false, so ReceiveLoop exits and OnClosed runs.
        /// </summary>
        public void Stop()
        {
            try
            {
                client.Close();
            }
            catch
            {
            }
        }

    }
}
