using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Protocols.PVDiscovery;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Scan
{
    /// <summary>
    /// Scans the network for vision servers and lets the operator pick one to connect to. A scan
    /// starts when the view model is created.
    /// </summary>
    public class ScanVisionServersViewModel : ViewModelBase
    {
        private readonly PvDiscoveryManager discoveryManager;
        private PVServerInfo selectedVisionServer;
        private bool isScanning;

        /// <summary>True when the dialog may hand back a server to connect to.</summary>
        public bool AllowConnection { get; private set; }

        public ExtendedObservableCollection<PVServerInfo> VisionServers { get; private set; }

        public PVServerInfo SelectedVisionServer
        {
            get => selectedVisionServer;
            set
            {
                // The connect command is re-evaluated only when UpdateValue reports that the
                // selection really changed.
                if (UpdateValue(value, ref selectedVisionServer))
                    ConnectAndCloseCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsScanning
        {
            get => isScanning;
            private set
            {
                // Scanning disables the Scan command until the scan completes.
                if (UpdateValue(value, ref isScanning))
                    ScanCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called with true to connect to the selected server, false to just close.</summary>
        public Action<bool> PerformDone { get; set; }

        public DelegateCommand ScanCommand { get; private set; }

        public DelegateCommand ConnectAndCloseCommand { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        public ScanVisionServersViewModel(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IVisionPromptService visionPromptService,
            PvDiscoveryManager discoveryManager, bool allowConnection)
            : base(languageService, logService)
        {
            this.discoveryManager = discoveryManager;
            AllowConnection = allowConnection;
            VisionServers = new ExtendedObservableCollection<PVServerInfo>();

            ScanCommand = new DelegateCommand(Scan, () => !IsScanning);
            // With allowConnection false this command is never enabled, so the dialog can only
            // close.
            ConnectAndCloseCommand = new DelegateCommand(() => PerformDone?.Invoke(true), () => AllowConnection && SelectedVisionServer != null);
            CloseCommand = new DelegateCommand(() => PerformDone?.Invoke(false));

            // The handlers are attached before the first Scan call, so a quick completion is not
            // missed.
            discoveryManager.ScanCompleted += DiscoveryManager_ScanCompleted;
            discoveryManager.ErrorDetected += OnErrorDetected;
            Scan();
        }

        private void Scan()
        {
            // IsScanning is set before the scan starts. It is cleared only in ScanCompleted, so
            // Scan stays disabled until completion arrives.
            IsScanning = true;
            discoveryManager.PerformScan();
        }

        private void DiscoveryManager_ScanCompleted(object sender, EventArgs e)
        {
            // Completion is not handled inline. The list and the selection are updated through
            // BeginInvoke.
            BeginInvoke(() =>
            {
                // The selection is kept when the same server answers again.
                string selectedAddress = SelectedVisionServer?.IpAddress;
                VisionServers.Clear();
                VisionServers.AddRange(discoveryManager.Servers);
                // If the previous address no longer answers, the selection becomes null and
                // Connect is disabled.
                SelectedVisionServer = VisionServers.FirstOrDefault(s => s.IpAddress == selectedAddress);
                IsScanning = false;
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The discovery manager is passed in and can outlive this view model. Detaching stops
            // it calling into a disposed instance.
            discoveryManager.ScanCompleted -= DiscoveryManager_ScanCompleted;
            discoveryManager.ErrorDetected -= OnErrorDetected;
            base.Dispose(disposing);
        }
    }
}
