using System;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Managers.DataLogs
{
    /// <summary>
    /// Represents a manager class used that is used to operate and acquire data from a base station data logger function.
    /// </summary>
    public class DataLogManager : ManagerControllerBase
    {
        /// <summary>
        /// The default data log extension.
        /// </summary>
        public const string DefaultDataLogExtension = ".pdl";
        
        /// <summary>
        /// Path on the controller where the DataLog command writes the log before it is copied to
        /// the client.
        /// </summary>
        private const string DefaultDataLogFile = "/Datalog.pdl";

        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;

        private readonly string logConfigurationFolder;
        private readonly string cacheFolder;
        private readonly BackgroundMonitor backgroundMonitor;
        private readonly DataLogConfiguration activeConfiguration;
        private readonly DataLoggerStatus status;

        /// <summary>
        /// Occurs when a data log is detected.
        /// </summary>
        public event EventHandler<DataLogEventArgs> DataLogDetected;

        private bool configurationInitialized;
        private DataLogConfiguration selectedConfiguration;

        /// <summary>
        /// Gets the active configuration.
        /// </summary>
        public DataLogConfiguration ActiveConfiguration
        {
            get { return this.activeConfiguration; }
        }

        /// <summary>
        /// Gets the logger status.
        /// </summary>
        public DataLoggerStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a data log is automatically pulled from memory when data logging is complete.
        /// This setting is persisted as a client setting. 
        /// </summary>
        public bool AutoLoadWhenComplete
        {
            // Read from the settings service on every access, so changes made elsewhere are picked
            // up.
            get { return this.settingsService.GetSetting("DataLogManager_AutoLoadWhenComplete", false); }
            set
            {
                // Skips the write and the notification when the value is unchanged.
                if (this.AutoLoadWhenComplete == value) return;
                this.settingsService.UpdateSetting("DataLogManager_AutoLoadWhenComplete", value);
                this.OnPropertyChanged("AutoLoadWhenComplete");
            }
        }

        /// <summary>
        /// Gets the available configurations.
        /// </summary>
        public ExtendedObservableCollection<DataLogConfiguration> AvailableConfigurations { get; private set; }
        
        /// <summary>
        /// Gets the selected configuration.
        /// </summary>
        public DataLogConfiguration SelectedConfiguration
        {
            get { return this.selectedConfiguration; }
            set { this.UpdateValue(value, ref selectedConfiguration, "SelectedConfiguration"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogManager"/> class using the specified language service, log service, setting service, controller, configuration folder and cache folder.
        /// </summary>
        public DataLogManager(ILanguageService languageService, ILogService logService, ISettingsService settingsService, ControllerHelper controller, string logConfigurationFolder, string cacheFolder) :
            base(languageService, logService, controller, "DataLogManager")
        {
            this.languageService = languageService;
            this.settingsService = settingsService;
            this.logConfigurationFolder = logConfigurationFolder;
            this.cacheFolder = cacheFolder;
            this.activeConfiguration = new DataLogConfiguration();
            this.status = new DataLoggerStatus();
            this.backgroundMonitor = new BackgroundMonitor(logService, BackgroundMonitor);
            this.backgroundMonitor.Interval = 250; // ms

            this.AvailableConfigurations = new ExtendedObservableCollection<DataLogConfiguration>();
            // Reads the configuration folder in the constructor. A missing folder or an unreadable
            // file throws here.
            this.InitializeAvailableConfigurations();
            this.status.PropertyChanged += Status_PropertyChanged;
        }

        /// <summary>
        /// Reads data logs from the specifed files.
        /// </summary>
        /// <param name="fileNames">A collection of file paths.</param>
        public void ReadLogFiles(params string[] fileNames)
        {
            // A null array throws here. An empty array queues nothing.
            if (!fileNames.Any()) return;
            Action loadFile = () => { foreach (var fileName in fileNames) this.OnDataLogDetected(DataLogSource.File, fileName); };
            this.BeginInvoke(loadFile);
        }

        /// <summary>
        /// Pulls a data log from the unit into the specified file path.
        /// </summary>
        /// <param name="fileName">The file to export data to.</param>
        public void PullDataLog(string fileName)
        {
            // Add this to the back of the queue
            Action backup = () =>
            {
                // Reads the log into the destination file before parsing, so parsing works on the
                // moved file.
                this.ReadGPLDataLog(fileName);
                this.OnDataLogDetected(DataLogSource.File, fileName);
            };
            this.BeginInvoke(backup);
        }

        /// <summary>
        /// Pulls a data log from the unit into memory.
        /// </summary>
        public void PullDataLog()
        {
            Action backup = () =>
            {
                string fileName = this.ReadGPLDataLog();
                this.OnDataLogDetected(DataLogSource.Memory, fileName);
            };
            this.BeginInvoke(backup);
        }

        /// <summary>
        /// Applies the current collection elements and trigger configuration.
        /// </summary>
        public void ApplyParameters()
        {
            Action writeConfiguration = () =>
            {
                var elements = this.activeConfiguration.CollectionElements;
                this.Controller.DataLoggerInfo.WriteCollectionElements(elements);
                this.Controller.DataLoggerInfo.WriteTriggerConfiguration(activeConfiguration.TriggerConfiguration);
            };
            this.BeginInvoke(writeConfiguration);
        }

        /// <summary>
        /// Initializes data logging and primes the trigger.
        /// </summary>
        public void PrimeTrigger()
        {
            Action loadLogger = () =>
            {
                // Disable polling to lock-out configuration updates.
                this.backgroundMonitor.Stop();
                try
                {
                    // Set before Load, so the UI shows the logger as active even if loading then
                    // fails.
                    this.Status.IsActive = true;
                    int statusCode = this.Controller.DataLoggerInfo.Load(true, out string message);
                    // A negative status code is a controller error, and it is turned into a
                    // translated exception.
                    if (statusCode < 0) throw new InvalidOperationException(this.TranslateEnumeration((ControllerError)statusCode) + ": " + message);

                    // Wait for the data logger resources to initialize.
                    this.Wait(() => { return !this.Controller.DataLoggerInfo.IsLoading; }, 20000);
                    this.Controller.DataLoggerInfo.Enable = true;
                }
                finally
                {
                    // Polling restarts even when loading fails.
                    this.backgroundMonitor.Start();
                }
            };
            this.BeginInvoke(loadLogger);
        }

        /// <summary>
        /// Stops data logging.
        /// </summary>
        public void StopCollection()
        {
            Action stopLogger = () =>
            {
                this.Controller.DataLoggerInfo.Enable = false;
            };
            this.BeginInvoke(stopLogger);
        }

        /// <summary>
        /// Renames the selected configuration to the specified name.
        /// </summary>
        public void RenameSelectConfiguration(string name)
        {
            var configuration = this.SelectedConfiguration;
            if (configuration == null) return;
            // An unchanged name is not written back to disk.
            if (configuration.Name == name) return;
            configuration.Name = name;
            // The file name comes from the Identifier, so saving overwrites the same file.
            DataLogConfiguration.SaveToFile(configuration, this.logConfigurationFolder);
        }

        /// <summary>
        /// Exports the selected configuration to the specified file path.
        /// </summary>
        public void ExportSelectConfiguration(string fileName)
        {
            var configuration = this.SelectedConfiguration;
            if (configuration == null) return;
            // Copies the file already on disk, so changes to the selected configuration that have
            // not been saved are not exported. File.Copy throws if the destination exists.
            File.Copy(DataLogConfiguration.GetFileName(configuration, logConfigurationFolder), fileName);
        }

        /// <summary>
        /// Imports configurations from the specified file paths.
        /// </summary>
        /// <param name="fileNames">The files to import from.</param>
        public void ImportConfigurations(System.Collections.Generic.IEnumerable<string> fileNames)
        {
            foreach(string fileName in fileNames)
            {
                var configuration = DataLogConfiguration.LoadFromFile(fileName);
                // Matching is by Identifier. An import with the same identifier replaces the
                // existing entry and its file.
                var existing = this.AvailableConfigurations.FirstOrDefault(c => c.Identifier == configuration.Identifier);
                if (existing != null)
                {
                    this.AvailableConfigurations.Remove(existing);
                    FileUtils.DeleteFile(DataLogConfiguration.GetFileName(existing, this.logConfigurationFolder));
                }
                DataLogConfiguration.SaveToFile(configuration, this.logConfigurationFolder);
                this.AvailableConfigurations.Add(configuration);
            }
        }

        /// <summary>
        /// Adds a new configuration.
        /// </summary>
        public void AddNewConfiguration(DataLogConfiguration newConfiguration)
        {
            DataLogConfiguration.SaveToFile(newConfiguration, this.logConfigurationFolder);
            this.AvailableConfigurations.Add(newConfiguration);
        }

        /// <summary>
        /// Deletes the selected configuration.
        /// </summary>
        public void DeleteSelectedConfiguration()
        {
            var configuration = this.SelectedConfiguration;
            if (configuration == null) return;
            this.AvailableConfigurations.Remove(configuration);
            FileUtils.DeleteFile(DataLogConfiguration.GetFileName(configuration, this.logConfigurationFolder));
        }

        /// <summary>
        /// Saves the selected configuration.
        /// </summary>
        public void SaveSelectedConfiguration()
        {
            var configuration = this.SelectedConfiguration;
            if (configuration == null) return;
            // The file is deleted first, then written again under the same name.
            FileUtils.DeleteFile(DataLogConfiguration.GetFileName(configuration, this.logConfigurationFolder));
            DataLogConfiguration.SaveToFile(configuration, this.logConfigurationFolder);
        }

        /// <summary>
        /// Enables the manager.
        /// </summary>
        protected override void OnEnable()
        {
            this.Controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
            if (this.Controller.IsActive)
            {
                this.backgroundMonitor.Start();
            }
            base.OnEnable();
        }

        /// <summary>
        /// Disables the manager.
        /// </summary>
        protected override void OnDisable()
        {
            this.Controller.ConnectionStateChanged -= this.Controller_ConnectionStateChanged;
            this.backgroundMonitor.Stop();
            this.activeConfiguration.Clear();
            this.configurationInitialized = false;
            base.OnDisable();
        }

        private void InitializeAvailableConfigurations()
        {
            // Only the top folder is scanned for files with the configuration extension.
            var files = Directory.GetFiles(this.logConfigurationFolder, "*" + DataLogConfiguration.DefaultExtension, SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                var configuration = DataLogConfiguration.LoadFromFile(file);
                this.AvailableConfigurations.Add(configuration);
            }
        }

        private void InitializeActiveConfiguration()
        {
            // Controller must be connected to initialize configuration.
            this.Controller.DataLoggerInfo.UpdateTriggerConfiguration(this.activeConfiguration.TriggerConfiguration);

            // Update the active configuration.
            var elements = this.Controller.DataLoggerInfo.ReadCollectionElements();
            this.activeConfiguration.UpdateElements(elements);
        }

        private string ReadGPLDataLog()
        {
            string processCommand = "DataLog 0, " + DefaultDataLogFile;
            // Asks the controller to write its log to DefaultDataLogFile. A negative objStatusCode
            // means the command failed.
            MessageObj mesObj = this.Controller.Handle.SendCmd(processCommand);
            if (mesObj.objStatusCode < 0) throw new InvalidOperationException(this.TranslateEnumeration((ControllerError)mesObj.objStatusCode));

            // Create a temporary file on the client, so that the cache folder is checked before reading.
            var tempFile = FileUtils.GetTempFile(DefaultDataLogExtension);
            // Only the unique name of the temp file is used, and the log is placed in the cache
            // folder.
            string datLogFile = Path.Combine(this.cacheFolder, Path.GetFileName(tempFile));

            this.Controller.FileSystem.GetFile(DefaultDataLogFile, datLogFile);
            // The controller-side file is removed once it has been copied to the client.
            this.Controller.FileSystem.RemoveFile(DefaultDataLogFile);
            this.AnnotateDataLog(datLogFile);
            return datLogFile;
        }

        private void AnnotateDataLog(string dataLogFile)
        {
            // Reads the current configuration again from the controller, so the time offset
            // matches what the log was recorded with.
            this.InitializeActiveConfiguration();
            DataLogReader.Annotate(dataLogFile, "time_offset", this.activeConfiguration.TriggerConfiguration.TimeOffset);
        }

        private void ReadGPLDataLog(string destinationFilePath)
        {
            // Read the data log into a temporary file.
            string tempFilePath = this.ReadGPLDataLog();
            try
            {
                // Move the temporary file to the specified destination file.
                FileUtils.DeleteFile(destinationFilePath);
                // File.Move requires that the destination does not exist, which is why it is
                // deleted first.
                File.Move(tempFilePath, destinationFilePath);
            }
            finally
            {
                // Runs after a successful move too. At that point the temp path no longer exists.
                FileUtils.DeleteFile(tempFilePath);
            }
        }

        private void OnDataLogDetected(DataLogSource source, string dataLogFile)
        {
            // This call is blocking.
            var dataLog = DataLogReader.ReadFile(this.languageService, dataLogFile);
            var args = new DataLogEventArgs(source, dataLogFile, dataLog);
            this.DataLogDetected?.Invoke(this, args);
        }

        private void BackgroundMonitor()
        {
            if (this.IsPaused) return;
            this.Controller.DataLoggerInfo.UpdateStatus(this.status);

            // Initialize the active configuration from the detected values on the controller.
            if (!this.configurationInitialized)
            {
                this.InitializeActiveConfiguration();
                this.configurationInitialized = true;
            }
        }

        private void Controller_ConnectionStateChanged(bool enabled)
        {
            if (enabled)
            {
                this.backgroundMonitor.Start();
            }
            else
            {
                this.backgroundMonitor.Stop();
                // Cleared first, so the IsActive change below pulls no log from the
                // disconnected controller.
                this.configurationInitialized = false;
                // Resets the status to idle.
                this.status.IsActive = false;
                this.status.PercentOfBufferFilled = 0.0d;
                this.status.TriggerState = DataLoggerTriggerState.NotTriggered;
            }
        }

        private void Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pulls the log automatically when IsActive goes from true to false after
            // initialization and the setting is on.
            if (e.PropertyName == "IsActive" && this.configurationInitialized)
                if (this.AutoLoadWhenComplete && !this.status.IsActive) this.PullDataLog();
        }
    }
}
