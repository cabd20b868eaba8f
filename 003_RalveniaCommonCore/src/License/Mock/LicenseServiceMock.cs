/*
 * Fixed-answer implementations of the license interfaces: LicenseServiceMock returns a new
 * LicenseKeyMock for any license and options and reports a single adapter name, and LicenseKeyMock
 * validates as licensed, accepts every install, refuses uninstall and reports not uninstalled.
 */
namespace Ralvenia.Common.Core.License.Mock
{
    public class LicenseKeyMock : ILicenseKey
    {
        public void ChangeNetwork(string networkName)
        {
        }

        public string GetLicenseKey()
        {
            return "License Key";
        }

        public string GetSystemIdentifier()
        {
            return "System Identifier";
        }

        public bool Install(string key)
        {
            return true;
        }

        public bool UnInstall(string key)
        {
            return false;
        }

        public bool Validate(out int daysLeft)
        {
            // -1 is the value LicenseKey.Validate reports for an authenticated key, as opposed to
            // a count of evaluation days.
            daysLeft = -1;
            return true;
        }

        public string GetUnInstallKey()
        {
            return "";
        }

        public bool IsUnInstalled()
        {
            return false;
        }
    }

    public class LicenseServiceMock : ILicenseService
    {
        public ILicenseKey GetLicenseKey(License license, LicenseOptions[] options)
        {
            return new LicenseKeyMock();
        }

        public string[] GetNetworkNames()
        {
            return new string[] { "Adapter 1" };
        }
    }
}
