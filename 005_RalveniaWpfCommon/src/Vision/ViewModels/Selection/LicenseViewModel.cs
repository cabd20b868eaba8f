using System;
using System.ComponentModel;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Selection
{
    /// <summary>
    /// Shows the vision server's licenses, installs a license text on the server and binds the
    /// licenses to a network after the operator confirms. The server checks the licenses.
    /// </summary>
    public class LicenseViewModel : ViewModelBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private string licenseText;
        private string networkName;

        /// <summary>
        /// Never null: with no license data from the server the list is empty.
        /// </summary>
        public string[] Licenses => communicationService.Licenses?.Licenses ?? new string[0];

        public string CurrentNetworkName => communicationService.Licenses?.NetworkName;

        /// <summary>License text to install on the server.</summary>
        public string LicenseText
        {
            get => licenseText;
            set
            {
                if (UpdateValue(value, ref licenseText))
                    InstallLicenseCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Network name the licenses are to be bound to.</summary>
        public string NetworkName
        {
            get => networkName;
            set
            {
                if (UpdateValue(value, ref networkName))
                    AssociateNetworkCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called to close the window.</summary>
        public Action Close { get; set; }

        public DelegateCommand InstallLicenseCommand { get; private set; }

        public DelegateCommand AssociateNetworkCommand { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        public LicenseViewModel(ILanguageService languageService, ILogService logService,
            IVisionPromptService visionPromptService, IVisionEngineClientService communicationService)
            : base(languageService, logService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            // The field is set rather than the property, because the commands do not exist yet and
            // the NetworkName setter would call AssociateNetworkCommand on null.
            networkName = CurrentNetworkName;

            InstallLicenseCommand = new DelegateCommand(() => communicationService.InstallLicense(LicenseText),
                () => communicationService.IsConnected && !string.IsNullOrWhiteSpace(LicenseText));
            AssociateNetworkCommand = new DelegateCommand(OnAssociateNetwork,
                () => communicationService.IsConnected && !string.IsNullOrWhiteSpace(NetworkName));
            CloseCommand = new DelegateCommand(() => Close?.Invoke());

            communicationService.PropertyChanged += CommunicationService_PropertyChanged;
        }

        private void OnAssociateNetwork()
        {
            // The licenses are bound only when the operator confirms; declining leaves the server
            // unchanged.
            if (visionPromptService.ConfirmVisionLicenseNetworkChange())
                communicationService.AssociateNetworkToLicense(NetworkName);
        }

        private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IVisionEngineClientService.Licenses))
            {
                // The service may raise this off the UI thread, so both notifications are queued
                // through BeginInvoke.
                BeginInvoke(() =>
                {
                    // NetworkName is not overwritten here, so a name the operator is typing stays
                    // while the server's data refreshes.
                    OnPropertyChanged(nameof(Licenses));
                    OnPropertyChanged(nameof(CurrentNetworkName));
                });
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The service outlives this window; without this its handler list would keep the view
            // model alive.
            communicationService.PropertyChanged -= CommunicationService_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
