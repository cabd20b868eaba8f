using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.PVDiscovery;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers.Discovery
{
    /// <summary>
    /// Finds vision servers on the network: a scan broadcasts the discover message and collects
    /// the replies that arrive within <see cref="ReplyTimeout"/> ms. Changing a server's network
    /// settings is left to the <see cref="UpdateHandler"/>.
    /// </summary>
    public class PvDiscoveryManager : ManagerBase
    {
        /// <summary>How long a scan waits for replies (ms).</summary>
        public const int ReplyTimeout = 1500;

        private readonly ILogService logService;
        private PVServerInfo[] servers = new PVServerInfo[0];

        public event EventHandler ScanCompleted;

        /// <summary>Performs server updates, installs and log reads.</summary>
        public IPvUpdateHandler UpdateHandler { get; set; }

        /// <summary>The servers found by the last scan.</summary>
        public PVServerInfo[] Servers
        {
            get { return this.servers; }
            private set { this.UpdateValue(value, ref this.servers, nameof(Servers)); }
        }

        public PvDiscoveryManager(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, nameof(PvDiscoveryManager))
        {
            this.logService = logService;
        }

        public void PerformScan()
        {
            this.BeginInvoke(() =>
            {
                try
                {
                    this.Servers = this.Scan();
                }
                finally
                {
                    this.ScanCompleted?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>Sets the address, subnet mask and gateway of a server through the update handler.</summary>
        public void UpdateServer(PVServerInfo server, string address, string subnetMask, string gateway)
        {
            this.BeginInvoke(() => this.UpdateHandler?.UpdateServer(server, address, subnetMask, gateway));
        }

        private PVServerInfo[] Scan()
        {
            using (var helper = new PVDiscoveryHelper(this.logService, Environment.OSVersion.Platform != PlatformID.Unix))
            {
                helper.StartListening();
                helper.ClearReceiveBuffer();
                helper.Send(PVDiscoveryHelper.Message_Discover);
                Thread.Sleep(ReplyTimeout);

                var found = new List<PVServerInfo>();
                foreach (UdpResponse response in helper.Received.Where(r => r.Payload.StartsWith(PVDiscoveryHelper.Message_DiscoverReply)))
                {
                    if (found.Any(s => s.IpAddress == response.IpAddress))
                        continue;
                    try
                    {
                        string payload = response.Payload.Substring(PVDiscoveryHelper.Message_DiscoverReply.Length).TrimStart(' ', ':', ';');
                        found.Add(new PVServerInfo(response.IpAddress, response.Port, payload));
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex);
                    }
                }
                return found.ToArray();
            }
        }
    }
}
