/*
 * Declares a license key contract: validation that reports days left, install and uninstall by key
 * string, and a network change.
 */
namespace Ralvenia.Common.Core.License
{
    public interface ILicenseKey
    {
        bool Validate(out int daysLeft);
        bool Install(string key);
        bool UnInstall(string key);

        string GetSystemIdentifier();
        string GetLicenseKey();
        string GetUnInstallKey();

        bool IsUnInstalled();

        void ChangeNetwork(string networkName);
    }
}
