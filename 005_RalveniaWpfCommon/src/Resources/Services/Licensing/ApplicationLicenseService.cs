using System.Linq;
using Ralvenia.Common.Core.License;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Licensing
{
    /// <summary>
    /// The licence state of the development application, read from its licence key. A running
    /// trial counts as licensed; the state is read again after every install or uninstall.
    /// </summary>
    public class ApplicationLicenseService : NotifierBase, IApplicationLicenseService
    {
        private readonly ILogSource logSource;
        private readonly ILicenseService licenseService;
        private readonly ILicenseKey licenseKey;
        private bool isLicensed;
        private bool isTrialLicense;
        private int daysLeftInTrialLicense;

        public string ServerLicenseIdentifier => licenseKey.GetSystemIdentifier();
        public string LicenseKey => licenseKey.GetLicenseKey();
        public bool IsLicensed { get => isLicensed; private set => UpdateValue(value, ref isLicensed); }
        public bool IsTrialLicense { get => isTrialLicense; private set => UpdateValue(value, ref isTrialLicense); }
        public int DaysLeftInTrialLicense { get => daysLeftInTrialLicense; private set => UpdateValue(value, ref daysLeftInTrialLicense); }
        public bool IsUnInstalled => licenseKey.IsUnInstalled();
        public string UnInstallKey => licenseKey.GetUnInstallKey();
        public string[] NetworkNames => licenseService.GetNetworkNames();

        public ApplicationLicenseService(ILogService logService, ILicenseService licenseService)
        {
            this.logSource = logService.GetLogSource(nameof(ApplicationLicenseService));
            this.licenseService = licenseService;
            // The key is fetched once; installs, uninstalls and network changes all act on this
            // same object.
            this.licenseKey = licenseService.GetLicenseKey(License.GuidanceDevelopmentApplication, new[] { LicenseOptions.GuidanceDevelopment });
            Refresh();
        }

        public void InstallKey(string licenseKey)
        {
            // A rejected key is only logged; the state is read again either way.
            if (!this.licenseKey.Install(licenseKey))
            {
                logSource.Log(LogLevel.Warning, "License key was not accepted", string.Empty);
            }
            Refresh();
        }

        public bool UnInstall()
        {
            // The key currently installed is the one uninstalled.
            bool result = licenseKey.UnInstall(licenseKey.GetLicenseKey());
            Refresh();
            return result;
        }

        public void AssociateNetwork(string network)
        {
            licenseKey.ChangeNetwork(network);
            Refresh();
        }

        /// <summary>A valid key is a full licence; without one, days left mean a running trial.</summary>
        private void Refresh()
        {
            bool valid = licenseKey.Validate(out int daysLeft);
            // Example: a valid key gives licensed, no trial, 0 days; an invalid key with 12 days
            // left gives a licensed trial with 12 days; invalid with 0 days gives unlicensed.
            DaysLeftInTrialLicense = valid ? 0 : daysLeft;
            IsTrialLicense = !valid && daysLeft > 0;
            // Set after IsTrialLicense, which it reads.
            IsLicensed = valid || IsTrialLicense;
            // These read the key directly and have no backing field, so each refresh announces
            // them by hand.
            OnPropertyChanged(nameof(IsUnInstalled));
            OnPropertyChanged(nameof(LicenseKey));
            OnPropertyChanged(nameof(UnInstallKey));
        }
    }
}
