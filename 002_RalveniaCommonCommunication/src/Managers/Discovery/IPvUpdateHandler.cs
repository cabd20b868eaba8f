/*
 * Declares handler operations for a PV server: updating its network settings, installing a file
 * and fetching its event log, where numberOfHours defaults to -1 when omitted.
 */
using Ralvenia.Common.Communication.Protocols.PVDiscovery;

namespace Ralvenia.Common.Communication.Managers.Discovery
{
    public interface IPvUpdateHandler
    {
        void UpdateServer(PVServerInfo node, string address, string subnetMask, string gateway);

        void InstallOnServer(string iPAddress, string file);

        void GetEventLog(string iPAddress, string file, int numberOfHours = -1);
    }
}
