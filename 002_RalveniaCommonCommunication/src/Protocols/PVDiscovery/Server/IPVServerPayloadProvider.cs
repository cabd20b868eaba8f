/*
 * Declares a provider that returns a payload string for a UDP request.
 */
namespace Ralvenia.Common.Communication.Protocols.PVDiscovery.Server
{
    public interface IPVServerPayloadProvider
    {
        string GetPayload(UdpResponse request);
    }
}
