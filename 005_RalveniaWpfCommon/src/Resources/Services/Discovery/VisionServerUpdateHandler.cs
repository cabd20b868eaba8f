using System;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Protocols.PVDiscovery;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.Resources.Services.Discovery
{
    /// <summary>
    /// Update handler of the vision server discovery. Changing a server's network settings,
    /// installing on it and reading its event log need the server's maintenance interface, which
    /// this program does not hold; each request is refused with a message that says so.
    /// </summary>
    public class VisionServerUpdateHandler : IPvUpdateHandler
    {
        private readonly ILanguageService languageService;

        public VisionServerUpdateHandler(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public void UpdateServer(PVServerInfo node, string address, string subnetMask, string gateway)
        {
            throw Refuse(node.IpAddress);
        }

        public void InstallOnServer(string iPAddress, string file)
        {
            throw Refuse(iPAddress);
        }

        public void GetEventLog(string iPAddress, string file, int numberOfHours = -1)
        {
            throw Refuse(iPAddress);
        }

        private Exception Refuse(string address)
        {
            return new InvalidOperationException(string.Format(languageService.GetLanguageText("Common_VisionServerUpdateHandler_NotSupported"), address));
        }
    }
}
