/*
 * Answers discovery requests by listening on the helper's port. For each datagram whose text is
 * exactly PV_Discover, it asks the payload provider for a reply body and sends PV_DiscoverReply
 * followed directly by that body. Construction starts listening immediately, and Dispose stops and
 * disposes the helper.
 */
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery.Server
{
    /// <summary>
    /// Answers for SDS 300 Discovery UDP Broadcast messages  
    /// </summary>
    public class PVDiscoveryServer : IDisposable
    {
        private readonly PVDiscoveryHelper helper;
        private readonly IPVServerPayloadProvider payloadProvider;

        public PVDiscoveryServer(ILogService logService, IPVServerPayloadProvider payloadProvider)
        {
            // Uses broadcast mode on the same port it listens on, so the server also receives its
            // own replies; the exact match below ignores them.
            this.helper = new PVDiscoveryHelper(logService, false, PVDiscoveryHelper.Default_Port);
            this.payloadProvider = payloadProvider;
            this.helper.ResponseReceived += this.Helper_ResponseReceived;
            this.helper.StartListening();
        }
        
        public PVDiscoveryServer(PVDiscoveryHelper helper, IPVServerPayloadProvider payloadProvider)
        {
            this.helper = helper;
            this.payloadProvider = payloadProvider;
            this.helper.ResponseReceived += this.Helper_ResponseReceived;
            this.helper.StartListening();
        }
        
        private void Helper_ResponseReceived(UdpResponse request)
        {
            // Replies are driven by the event, not by Received, so the buffer is emptied on each
            // datagram to keep it from growing.
            this.helper.ClearReceiveBuffer();

            if (request.Payload != PVDiscoveryHelper.Message_Discover)
            {
                return;
            }

            var payload = this.payloadProvider.GetPayload(request);
            
            this.helper.Send(PVDiscoveryHelper.Message_DiscoverReply + payload);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.helper.Stop();
            this.helper.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
