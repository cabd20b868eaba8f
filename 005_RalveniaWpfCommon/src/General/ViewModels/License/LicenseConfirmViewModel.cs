using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;

namespace Ralvenia.Wpf.Common.General.ViewModels.License
{
    /// <summary>
    /// Last confirmation before the licence is uninstalled for a transfer: shows the licence that
    /// will be removed; Close receives true to go on and false to keep the licence.
    /// </summary>
    public class LicenseConfirmViewModel : ViewModelBase
    {
        private readonly IApplicationLicenseService applicationLicenseService;

        public string LicenseKey => applicationLicenseService.LicenseKey;

        public string ServerLicenseIdentifier => applicationLicenseService.ServerLicenseIdentifier;

        public Action<bool> Close { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public LicenseConfirmViewModel(ILanguageService languageService, ILogService logService, IApplicationLicenseService applicationLicenseService)
            : base(languageService, logService)
        {
            this.applicationLicenseService = applicationLicenseService;
            AcceptCommand = new DelegateCommand(() => Close?.Invoke(true));
            CancelCommand = new DelegateCommand(() => Close?.Invoke(false));
        }
    }
}
