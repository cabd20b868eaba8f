using System;
using System.ComponentModel;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.License
{
    /// <summary>
    /// Shows the application licence state, installs a typed licence key, binds the licence to a
    /// network and starts a licence transfer. The licence service decides whether a key is valid.
    /// </summary>
    public class LicenseViewModel : ViewModelBase
    {
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly IGeneralPromptService generalPromptService;
        private readonly INotificationService notificationService;
        private string newLicenseKey;
        private string selectedNetwork;

        public string ServerLicenseIdentifier => applicationLicenseService.ServerLicenseIdentifier;
        public string LicenseKey => applicationLicenseService.LicenseKey;
        public bool IsLicensed => applicationLicenseService.IsLicensed;
        public bool IsTrialLicense => applicationLicenseService.IsTrialLicense;
        public int DaysLeftInTrialLicense => applicationLicenseService.DaysLeftInTrialLicense;
        public string[] NetworkNames => applicationLicenseService.NetworkNames;

        /// <summary>Licence key typed by the user.</summary>
        public string NewLicenseKey
        {
            get => newLicenseKey;
            set
            {
                if (UpdateValue(value, ref newLicenseKey))
                    InstallKeyCommand.RaiseCanExecuteChanged();
            }
        }

        public string SelectedNetwork
        {
            get => selectedNetwork;
            set
            {
                if (UpdateValue(value, ref selectedNetwork))
                    AssociateNetworkCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called to close the window.</summary>
        public Action Close { get; set; }

        public DelegateCommand InstallKeyCommand { get; private set; }
        public DelegateCommand AssociateNetworkCommand { get; private set; }
        public DelegateCommand TransferCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        public LicenseViewModel(ILanguageService languageService, ILogService logService, IApplicationLicenseService applicationLicenseService,
            IGeneralPromptService generalPromptService, INotificationService notificationService)
            : base(languageService, logService)
        {
            this.applicationLicenseService = applicationLicenseService;
            this.generalPromptService = generalPromptService;
            this.notificationService = notificationService;

            // A blank or whitespace-only key cannot be installed. The key is trimmed before
            // install.
            InstallKeyCommand = new DelegateCommand(OnInstallKey, () => !string.IsNullOrWhiteSpace(NewLicenseKey));
            AssociateNetworkCommand = new DelegateCommand(OnAssociateNetwork, () => IsLicensed && !string.IsNullOrEmpty(SelectedNetwork));
            // Also enabled when already uninstalled, so the uninstall key can be shown again.
            TransferCommand = new DelegateCommand(OnTransfer, () => IsLicensed || applicationLicenseService.IsUnInstalled);
            CloseCommand = new DelegateCommand(() => Close?.Invoke());

            applicationLicenseService.PropertyChanged += ApplicationLicenseService_PropertyChanged;
        }

        /// <summary>The service validates the key; the user is told the resulting state.</summary>
        private void OnInstallKey()
        {
            try
            {
                // Trimmed so spaces around a pasted key do not reach the service. The user is told
                // the state after install whether the key took or not; only an exception is shown
                // as an error.
                applicationLicenseService.InstallKey(NewLicenseKey.Trim());
                generalPromptService.NotifyCALVOBEXLicenseState(applicationLicenseService.IsLicensed);
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        private void OnAssociateNetwork()
        {
            // Declining the prompt leaves the network binding unchanged.
            if (!generalPromptService.ConfirmCALVOBEXLicenseNetworkChange())
                return;

            try
            {
                applicationLicenseService.AssociateNetwork(SelectedNetwork);
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        /// <summary>Uninstalls the licence after confirmation and shows the key that re-installs it.</summary>
        private void OnTransfer()
        {
            // When already uninstalled, the prompt and uninstall are skipped and only the key is
            // shown again. Otherwise UnInstall runs only after confirmation, and a refusal or
            // failed uninstall shows no key.
            if (!applicationLicenseService.IsUnInstalled &&
                (!generalPromptService.ConfirmCALVOBEXLicenseTransfer() || !applicationLicenseService.UnInstall()))
                return;

            generalPromptService.ShowUnInstallKeyDisplay(applicationLicenseService.UnInstallKey);
        }

        /// <summary>Every licence change refreshes the whole display on the UI thread.</summary>
        private void ApplicationLicenseService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The wrapper properties share the service's names, so forwarding the name refreshes
            // the matching one. Every command's CanExecute reads licence state, so all are
            // re-evaluated.
            BeginInvoke(() =>
            {
                OnPropertyChanged(e.PropertyName);
                InstallKeyCommand.RaiseCanExecuteChanged();
                AssociateNetworkCommand.RaiseCanExecuteChanged();
                TransferCommand.RaiseCanExecuteChanged();
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The service outlives the window; without this, it would keep the view model
            // referenced.
            applicationLicenseService.PropertyChanged -= ApplicationLicenseService_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
