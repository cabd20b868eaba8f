using System.ComponentModel;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Vision.Files
{
    /// <summary>
    /// File manager connection to the vision server's file system over FTP, open while the
    /// vision client is connected. A backup copies the whole server tree.
    /// </summary>
    public class VisionFileManagerConnection : FileManagerConnectionBase
    {
        /// <summary>FTP account of the vision server.</summary>
        private const string UserName = "Ralvenia";
        private const string Password = "<ftp-password>";

        private readonly ILogSource logSource;
        private readonly IVisionEngineClientService visionEngineClientService;
        private FtpClient client;

        protected override IFtpClient Client => this.client;

        /// <summary>
        /// Both conditions are needed, since the service's IsConnected can change before its
        /// PropertyChanged handler here has run.
        /// </summary>
        public override bool IsActive => this.client != null && this.visionEngineClientService.IsConnected;

        public override string IPAddress => this.visionEngineClientService.ConnectedAddress;

        public VisionFileManagerConnection(ILanguageService languageService, ILogService logService, string name, IVisionEngineClientService visionEngineClientService)
            : base(languageService, name)
        {
            this.logSource = logService.GetLogSource(nameof(VisionFileManagerConnection));
            this.visionEngineClientService = visionEngineClientService;
            // The FTP client exists only while the vision client is connected; the handler creates
            // and drops it.
            this.visionEngineClientService.PropertyChanged += this.VisionEngineClientService_PropertyChanged;
        }

        public override void PerformBackup(string destinationPath)
        {
            // The backup starts at the server's root "/".
            this.BackupDirectory(destinationPath, "/", DirectoryTag, true);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribed first so a connection change during disposal cannot create a new FTP
            // client.
            this.visionEngineClientService.PropertyChanged -= this.VisionEngineClientService_PropertyChanged;
            this.client?.Disconnect();
            base.Dispose(disposing);
        }

        /// <summary>Opens or drops the FTP client when the vision client connects or disconnects.</summary>
        private void VisionEngineClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IVisionEngineClientService.IsConnected))
                return;

            // The old client is disconnected before being replaced, so at most one FTP session is
            // open.
            this.client?.Disconnect();
            // The FTP host is the address the vision client connected to.
            this.client = this.visionEngineClientService.IsConnected
                ? new FtpClient(this.visionEngineClientService.ConnectedAddress, UserName, Password)
                : null;
            // Raised on both connect and disconnect, on whichever thread raised the service's
            // PropertyChanged.
            this.OnConnectionStateChanged();
        }
    }
}
