using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Protocols.TCS
{
    /// <summary>
    /// Connection to the controller's TCS (terminal command server): commands are sent as lines
    /// on the command port and answered with one line; the status port streams status lines,
    /// read on a background thread.
    /// </summary>
    public class TCSConnection : ITCSConnection
    {
        /// <summary>
        /// Milliseconds allowed for each port to connect, so Connect can wait up to 10 s in all
        /// (5000 for the command port plus 5000 for the status port).
        /// </summary>
        private const int ConnectTimeout = 5000;

        private readonly ILogSource logSource;
        private readonly int commandPort;
        private readonly int statusPort;
        /// <summary>
        /// Connect, Disconnect and SendCommand all take this lock, so only one command waits for a
        /// reply at a time and each reply line belongs to the command just written.
        /// </summary>
        private readonly object lockObject = new object();
        private TcpClient commandClient;
        private StreamReader commandReader;
        private TcpClient statusClient;
        private Thread statusThread;

        public event Action<int, string> StatusMessageReceived;
        public event Action<int, string> CommandSent;
        public event Action<int, string> CommandReceived;

        public bool IsConnected => this.commandClient?.Connected == true;

        public string Address { get; private set; }

        public TCSConnection(ILogService logService, int commandPort, int statusPort)
        {
            this.logSource = logService.GetLogSource(nameof(TCSConnection));
            this.commandPort = commandPort;
            this.statusPort = statusPort;
        }

        /// <summary>Opens both ports; a connection already open is closed first.</summary>
        public void Connect(string address)
        {
            lock (this.lockObject)
            {
                // The lock is re-entrant, so calling Disconnect while holding it is allowed; it
                // closes any earlier pair of clients before the fields are replaced.
                this.Disconnect();
                this.commandClient = Open(address, this.commandPort);
                this.commandReader = new StreamReader(this.commandClient.GetStream(), Encoding.ASCII);
                this.statusClient = Open(address, this.statusPort);
                this.Address = address;

                // The reader is held only by the thread, so the thread keeps reading its own
                // stream even after a later Connect replaces the clients; closing that client ends
                // it.
                var reader = new StreamReader(this.statusClient.GetStream(), Encoding.ASCII);
                // Status handlers run on this background thread, not on the caller's.
                this.statusThread = new Thread(() => this.ReadStatus(reader)) { IsBackground = true, Name = nameof(TCSConnection) };
                this.statusThread.Start();
            }
        }

        public void Disconnect()
        {
            lock (this.lockObject)
            {
                this.commandClient?.Close();
                this.statusClient?.Close();
                this.commandClient = null;
                this.statusClient = null;
                this.commandReader = null;
            }
        }

        /// <summary>Sends a command and returns the reply line; throws TimeoutException when none arrives in time.</summary>
        public string SendCommand(string command, int timeout)
        {
            lock (this.lockObject)
            {
                if (!this.IsConnected)
                    throw new InvalidOperationException("Not connected");

                NetworkStream stream = this.commandClient.GetStream();
                stream.ReadTimeout = timeout;
                // A command already ending in "\n" is sent as given; otherwise "\r\n" is added, so
                // "STATUS" goes out as "STATUS\r\n".
                byte[] bytes = Encoding.ASCII.GetBytes(command.EndsWith("\n") ? command : command + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                // Listeners get the command without its trailing line ending or whitespace.
                this.CommandSent?.Invoke(this.commandPort, command.TrimEnd());

                string reply;
                try
                {
                    // ReadLine returns null when the server closes the connection; that null is
                    // passed to CommandReceived and returned.
                    reply = this.commandReader.ReadLine();
                }
                catch (IOException ex)
                {
                    // Any IOException, a read timeout included, reaches the caller as a
                    // TimeoutException.
                    throw new TimeoutException(ex.Message, ex);
                }
                this.CommandReceived?.Invoke(this.commandPort, reply);
                return reply;
            }
        }

        private static TcpClient Open(string address, int port)
        {
            var client = new TcpClient { NoDelay = true };
            // If ConnectAsync fails before the timeout, Wait throws an AggregateException rather
            // than returning false.
            if (!client.ConnectAsync(address, port).Wait(ConnectTimeout))
            {
                // On timeout the half-open client is closed before the SocketException is thrown.
                client.Close();
                throw new SocketException(10060);
            }
            return client;
        }

        private void ReadStatus(StreamReader reader)
        {
            try
            {
                string line;
                // ReadLine returns null once the server ends the stream, which ends the thread.
                while ((line = reader.ReadLine()) != null)
                    this.StatusMessageReceived?.Invoke(this.statusPort, line);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                // The status stream ends when the connection is closed.
            }
        }
    }
}
