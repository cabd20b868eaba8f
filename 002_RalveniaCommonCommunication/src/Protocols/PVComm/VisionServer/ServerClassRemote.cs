using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Protocols.PVComm.VisionServer
{
    /// <summary>
    /// Line-based TCP listener of the remote vision protocol: each received line is passed to
    /// <see cref="IncomingMessage"/> and the response the handler sets is written back. One client
    /// is served at a time, on a background thread.
    /// </summary>
    public class ServerClassRemote
    {
        public delegate void IncomingMessageEventHandler(string Message, string SenderIP, ref string Response);
        public delegate void DiagnosticMessageEventHandler(string Message);
        public delegate void ConnectionClosedEventHandler();

        public event IncomingMessageEventHandler IncomingMessage;
        public event DiagnosticMessageEventHandler DiagnosticMessage;
        public event ConnectionClosedEventHandler ConnectionClosed;

        private readonly ILogSource logSource;
        private readonly TcpListener listener;
        private readonly Thread thread;
        private volatile bool stopping;
        private TcpClient client;

        /// <summary>The port the server listens on (the given port, or the one picked when 0 was given).</summary>
        public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

        /// <summary>Starts listening on <paramref name="port"/>, on loopback only when <paramref name="anyAddress"/> is false.</summary>
        public ServerClassRemote(ILogService logService, int port, bool anyAddress)
            : this(logService, anyAddress ? IPAddress.Any : IPAddress.Loopback, port)
        {
        }

        /// <summary>Starts listening on <paramref name="port"/> of <paramref name="address"/>.</summary>
        public ServerClassRemote(ILogService logService, IPAddress address, int port)
        {
            this.logSource = logService.GetLogSource(nameof(ServerClassRemote));
            this.listener = new TcpListener(address, port);
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true, Name = nameof(ServerClassRemote) };
            this.thread.Start();
        }

        public void StopServer()
        {
            this.stopping = true;
            this.listener.Stop();
            this.client?.Close();
        }

        private void Serve()
        {
            while (!this.stopping)
            {
                try
                {
                    using (this.client = this.listener.AcceptTcpClient())
                    using (var stream = this.client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string sender = ((IPEndPoint)this.client.Client.RemoteEndPoint).Address.ToString();
                        this.DiagnosticMessage?.Invoke("Connected " + sender);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string response = string.Empty;
                            this.IncomingMessage?.Invoke(line, sender, ref response);
                            // Responses already end with a line feed; a missing one is added.
                            if (!response.EndsWith("\n"))
                                response += "\n";
                            byte[] bytes = Encoding.UTF8.GetBytes(response);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                    this.ConnectionClosed?.Invoke();
                }
                catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    if (!this.stopping)
                        this.logSource.Log(ex, "");
                }
            }
        }
    }
}
