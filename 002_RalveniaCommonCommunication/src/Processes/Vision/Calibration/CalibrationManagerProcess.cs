/*
 * Runs the calibration-file manager: it lists calibration files found on the controller and on the
 * vision server and copies a selected file from one side to the other. Three commands hold the
 * work. A scan fills the two file lists in Settings through a callback, and two
 * TransferCalibrationCommand instances copy whichever file is selected in the opposite list.
 * Selection changes and command run-state changes re-evaluate whether each command can execute. A
 * finished transfer starts a new scan so both lists show the copied file. Collection updates and
 * state refreshes are posted through BeginInvoke instead of being done inside the callbacks.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Processes.Vision.Calibration
{
    public class CalibrationManagerProcess : Process<CalibrationManagerSettings>
    {
        #region Private Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly IVisionEngineClientService visionEngineClientService;

        #endregion

        #region Public Properties

        /// <summary>
        /// True while any of the three commands runs; UpdateCommandStates raises its change
        /// notification because the value is derived and has no setter of its own.
        /// </summary>
        public bool IsRunning
        {
            get { return (ScanCalibrationsCommand.IsRunning || CopyToControllerCommand.IsRunning || CopyToVisionServerCommand.IsRunning); }
        }

        public bool IsControllerConnected
        {
            get { return controllerHelper.IsActive; }
        }

        public bool IsControllerNotConnected
        {
            get { return !IsControllerConnected; }
        }

        public ScanCalibrationsCommand ScanCalibrationsCommand { get; private set; }

        public TransferCalibrationCommand CopyToControllerCommand { get; private set; }

        public TransferCalibrationCommand CopyToVisionServerCommand { get; private set; }

        #endregion

        #region Constructor

        public CalibrationManagerProcess(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper,
            IVisionEngineClientService visionEngineClientService)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.visionEngineClientService = visionEngineClientService;

            // Settings must exist before InitializeCommands, because the transfer commands capture
            // lambdas that read the selected files from Settings.
            Settings = new CalibrationManagerSettings(languageService, logService);

            InitializeCommands();
        }

        #endregion

        #region Process Implementation

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Lists both sides as soon as the process starts, so the lists are populated without
            // user action.
            this.ScanCalibrationsCommand.Execute(null);
        }

        /// <summary>
        /// Each transfer command's CanExecute reads a selected file, so a selection change must
        /// re-raise CanExecuteChanged or the copy buttons keep their old state.
        /// </summary>
        protected override void SettingChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "SelectedControllerCalibration":
                case "SelectedVisionServerCalibration":
                    UpdateCommandStates();
                    break;
            }

            base.SettingChanged(propertyName);
        }

        #endregion

        #region Initialization

        private void InitializeCommands()
        {
            this.ScanCalibrationsCommand = new ScanCalibrationsCommand(languageService, logService, controllerHelper, visionEngineClientService, OnCalibrationFilesDetected);
            this.ScanCalibrationsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            this.ScanCalibrationsCommand.PropertyChanged += ScanCalibrationsCommand_PropertyChanged;

            // Copies to the controller use the file selected in the vision-server list, and copies
            // to the vision server use the controller selection. The lambdas read the selection at
            // call time, not at construction.
            this.CopyToControllerCommand = new TransferCalibrationCommand(logService, controllerHelper,
                visionEngineClientService, true, () => { return Settings.SelectedVisionServerCalibration; });
            this.CopyToControllerCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            this.CopyToControllerCommand.PropertyChanged += CopyCommand_PropertyChanged;

            this.CopyToVisionServerCommand = new TransferCalibrationCommand(logService, controllerHelper,
                visionEngineClientService, false, () => { return Settings.SelectedControllerCalibration; });
            this.CopyToVisionServerCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            this.CopyToVisionServerCommand.PropertyChanged += CopyCommand_PropertyChanged;
        }

        #endregion

        #region CommandBase Implementation

        protected override void UpdateCommandStates()
        {
            this.ScanCalibrationsCommand.RaiseCanExecuteChanged();
            this.CopyToControllerCommand.RaiseCanExecuteChanged();
            this.CopyToVisionServerCommand.RaiseCanExecuteChanged();
            OnPropertyChanged("IsRunning");

            base.UpdateCommandStates();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The scan reports each side separately (isController tells which list). The update is
        /// queued with BeginInvoke instead of changing the observable collections inside the
        /// callback.
        /// </summary>
        private void OnCalibrationFilesDetected(bool isController, CalibrationFileInfo[] files)
        {
            BeginInvoke(() =>
            {
                UpdateCalibrationFiles(isController, files);
            });
        }

        /// <summary>
        /// Replaces the whole list, so files that vanished from a side disappear after the next
        /// scan.
        /// </summary>
        private void UpdateCalibrationFiles(bool isController, CalibrationFileInfo[] files)
        {
            if (isController)
            {
                Settings.ControllerCalibrationFiles.Clear();
                Settings.ControllerCalibrationFiles.AddRange(files);
            }
            else
            {
                Settings.VisionServerCalibrationFiles.Clear();
                Settings.VisionServerCalibrationFiles.AddRange(files);
            }
        }

        private void ScanCalibrationsCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the end of a scan refreshes command states, because the scan enables or
            // disables the other commands through IsRunning.
            if ((e.PropertyName == "IsRunning") && (!this.ScanCalibrationsCommand.IsRunning))
            {
                BeginInvoke(() =>
                {
                    UpdateCommandStates();
                });
            }
        }

        private void CopyCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                var c = (sender as TransferCalibrationCommand);
                // When a transfer has just stopped, the target side has a new file, so a rescan is
                // started right away. The state refresh below is posted for both the start and the
                // end of a transfer.
                if ((c != null) && (!c.IsRunning))
                {
                    this.ScanCalibrationsCommand.Execute(null);
                }

                BeginInvoke(() =>
                {
                    UpdateCommandStates();
                });
            }
        }

        #endregion

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            // Temporary folders from scanning are cleared before base disposal, while the command
            // still exists.
            this.ScanCalibrationsCommand.ClearTemporaryFolders();
            base.Dispose(disposing);
        }

        #endregion
    }
}
