/*
 * Connects over TCP to a log server's port and reads its text stream on a background thread,
 * raising MessageLogged with each line or group of lines. Connect first disconnects any existing
 * session, and Disconnect closes the socket and streams so the reader thread ends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.Logging.Network.Server;

namespace Ralvenia.Common.Communication.Protocols.Logging.Network.Client
{
    public class NetworkLogClient
    {
        private readonly int port;

        private TcpClient tClient;
        private StreamReader inStream;
        private NetworkStream netStream;
        private Thread monitoringThread;

        public event EventHandler<string> MessageLogged;

        public NetworkLogClient(int port = NetworkLogServer.DefaultPort)
        {
            this.port = port;
        }

        public void Connect(string remoteName)
        {
            // Closing first means a reconnect releases the old socket and waits for the old reader
            // thread.
            this.Disconnect();
            tClient = new TcpClient();
            IPAddress[] myIp = Dns.GetHostAddresses(remoteName);
            // Uses the last address DNS returns for the name; an unresolvable name throws here,
            // before any thread starts.
            IPEndPoint endPoint = new IPEndPoint(myIp[myIp.Length - 1], port);

            tClient.Connect(endPoint);
            netStream = tClient.GetStream();
            inStream = new StreamReader(netStream);

            this.monitoringThread = new Thread(this.BackgroundThread);
            this.monitoringThread.Name = "NetworkLogClient";
            this.monitoringThread.Start();
        }

        public void Disconnect()
        {
            if (tClient != null)
            {
                tClient.Close();
                tClient = null;
            }
            if (inStream != null)
            {
                inStream.Close();
                inStream = null;
            }
            if (netStream != null)
            {
                netStream.Close();
                netStream = null;
            }
            
            // Closing the streams above makes the blocked ReadLine in BackgroundThread return null
            // or throw, so the thread ends; the join waits at most two seconds.
            this.monitoringThread?.Join(2000);
        }

        private void BackgroundThread()
        {
            try
            {
                while (true)
                {

                    string messageString = inStream.ReadLine();
                    if (messageString == null)
                        break;
                    // Lines already waiting on the socket are appended with newlines, so a burst
                    // of lines is raised as one event.
                    while (netStream.DataAvailable)
                    {
                        messageString += Environment.NewLine + inStream.ReadLine();
                    }

                    // Raised on the background thread, so handlers run off the caller's thread.
                    MessageLogged?.Invoke(this, messageString);
                }
            }
            catch
            {
                // Will bring us here if the server dies
                // Or possibly other network things go
                // horribly wrong!
            }
        }

    }
}
