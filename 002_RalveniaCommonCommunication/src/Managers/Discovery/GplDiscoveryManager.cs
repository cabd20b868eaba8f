using System;
using System.Collections.Generic;
using System.Threading;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Protocols.GplDiscovery;

namespace Ralvenia.Common.Communication.Managers.Discovery
{
    /// <summary>
    /// Represents a manager class that is used to discover, broadcast and update GPL nodes.
    /// </summary>
    public class GplDiscoveryManager : ManagerBase
    {
        private readonly GuidanceDiscover discoverer;
        private readonly List<NodeID> nodeList;

        /// <summary>
        /// Occurs when a scan is completed.
        /// </summary>
        public event EventHandler ScanCompleted;

        /// <summary>
        /// Occurs when a node is updated.
        /// </summary>
        public event EventHandler NodeUpdated;

        /// <summary>
        /// Gets or sets the nodes that are discovered.
        /// </summary>
        public NodeID[] Nodes
        {
            get { return this.nodeList.ToArray(); }
            set { this.UpdateList(value, this.nodeList, "Nodes"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GplDiscoveryManager"/> class using the specified services.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public GplDiscoveryManager(ILanguageService languageService, ILogService logService) :
            base(languageService, logService, "GplDiscoveryManager")
        {
            this.nodeList = new List<NodeID>();
            Func<IBroadcast> getBroadcast = () =>
            {
                // Non-Unix platforms get BroadcastMulti and Unix gets Broadcast. The factory is
                // handed to GuidanceDiscover, so the choice is made there, not once here.
                if (Environment.OSVersion.Platform != PlatformID.Unix) return new BroadcastMulti();
                return new Broadcast();
            };
            this.discoverer = new GuidanceDiscover(getBroadcast);
        }

        /// <summary>
        /// Performs a GPL scan.
        /// </summary>
        public void PerformScan()
        {
            // The scan runs through BeginInvoke so the caller does not block while nodes are
            // found.
            Action performScan = () =>
            {
                try
                {
                    // Replaces the whole node list through the Nodes setter, which raises the
                    // "Nodes" change notification.
                    this.Nodes = this.discoverer.GD_FindAllNodes();
                }
                finally
                {
                    // ScanCompleted is raised even when the scan throws, so listeners waiting on
                    // it are always released.
                    this.OnScanCompleted();
                }
            };
            this.BeginInvoke(performScan);
        }

        /// <summary>
        /// Updates a node with the specified new settings.
        /// </summary>
        /// <param name="node">The node to update.</param>
        public void UpdateNode(NodeID node)
        {
            // A null node is ignored without queuing any work and without raising NodeUpdated.
            if (node == null) return;
            Action updateNode = () =>
            {
                try
                {
                    this.discoverer.GD_SetNodeID(node);
                    // Holds the queued work for 1250 ms after the ID is set, before NodeUpdated is
                    // raised.
                    Thread.Sleep(1250);
                }
                finally
                {
                    // NodeUpdated fires even if setting the node ID fails.
                    this.OnNodeUpdated();
                }
            };
            this.BeginInvoke(updateNode);
        }

        /// <summary>
        /// Starts or stops node blinking.
        /// </summary>
        /// <param name="node">The node to blink.</param>
        public void BlinkNode(NodeID node)
        {
            if (node == null) return;
            // Only the serial number is sent, so the other fields of the node have no effect on
            // blinking.
            Action blinkNode = () => this.discoverer.GD_BlinkNode(node.SerialNumber);
            this.BeginInvoke(blinkNode);
        }

        private void OnScanCompleted()
        {
            this.ScanCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnNodeUpdated()
        {
            this.NodeUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
