/*
 * Streams log messages to TCP clients. The constructor starts listening on every IPv4 interface,
 * and a 100 ms timer accepts waiting connections, wrapping each in a NetworkLogReceiverThread.
 * Every log or debug event from the ILogService is formatted and queued in each connected client's
 * buffer, and each client's own thread sends it. The client list is touched from the timer thread,
 * the log-event threads and each client's close callback, so every access takes lockObject.
 */
using Ralvenia.Common.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ralvenia.Common.Communication.Protocols.Logging.Network.Server
{
    public class NetworkLogServer
    {
        public const int DefaultPort = 20001;
        private readonly int port;
        private readonly ILogService logService;
        private readonly List<NetworkLogReceiverThread> socketList;
        /// <summary>
        /// Guards socketList; hold it whenever the list is read, enumerated or changed.
        /// </summary>
        private readonly object lockObject;
        private readonly System.Timers.Timer listenTimer;
        private readonly TcpListener listener;

        public int ClientCount
        {
            get
            {
                lock (lockObject)
                {
                    return socketList.Count;
                }
            }
        }

        public NetworkLogServer(ILogService logService, int port = DefaultPort)
        {
            this.port = port;
            this.logService = logService;
            lockObject = new object();
            socketList = new List<NetworkLogReceiverThread>();
            listener = new TcpListener(IPAddress.Parse("0.0.0.0"), port);
            listener.Start();

            listenTimer = new System.Timers.Timer(100);
            listenTimer.Elapsed += AcceptClients;
            listenTimer.Enabled = true;

            logService.MessageLogged += LogService_MessageLogged;
            logService.DebugMessageLogged += LogService_DebugMessageLogged;

        }

        /// <summary>
        /// Clients only get messages logged while they are connected; with no clients the event is
        /// dropped without formatting, e.g. "[DEBUG] Category Level text".
        /// </summary>
        private void LogService_DebugMessageLogged(object sender, LogEventArgs e)
        {
            lock (lockObject)
            {
                if (socketList.Any())
                {
                    var message = $"[DEBUG] {e.Category} {e.Level} {e.Message}";

                    foreach (var connection in socketList)
                    {
                        connection.Buffer.Enqueue(message);
                    }
                }
            }
        }

        private void LogService_MessageLogged(object sender, LogEventArgs e)
        {
            lock (lockObject)
            {
                if (socketList.Any())
                {
                    var message = $"[LOG] {e.Category} {e.Level} {e.Message}";

                    foreach (var connection in socketList)
                    {
                        connection.Buffer.Enqueue(message);
                    }
                }
            }
        }

        /// <summary>
        /// Checking Pending first keeps AcceptSocket from blocking the timer thread. The timer is
        /// paused while a connection is accepted, so at most one connection is taken per tick.
        /// </summary>
        private void AcceptClients(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (listener.Pending())
            {
                listenTimer.Enabled = false;
                var newSocket = new NetworkLogReceiverThread(listener.AcceptSocket(), this);
                // The receiver thread is already running when this callback is assigned.
                newSocket.OnClosed = this.OnSocketClosed;
                lock (lockObject)
                {
                    socketList.Add(newSocket);
                }
                listenTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on the closing client's own thread.
        /// </summary>
        private void OnSocketClosed(NetworkLogReceiverThread socket)
        {
            lock (lockObject)
            {
                this.socketList.Remove(socket);
            }
        }

        public void Stop()
        {
            listenTimer.Enabled = false;

            try
            {
                listener.Stop();
            }
            catch
            {
            }

            // sock.Stop makes each client thread call OnSocketClosed, which blocks on this lock
            // until the loop finishes, so the list is not changed during enumeration.
            lock (lockObject)
            {
                foreach (var sock in socketList)
                {
                    sock.Stop();
                }
            }
        }

    }
}
