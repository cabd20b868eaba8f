using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
    /// <summary>
    /// Classifier training process
    /// </summary>
    public class ClassifierTrainProcess : VisionProcessBase<ClassifierTrainSettings>
    {
        /// <summary>
        /// The language service
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// The log service
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// The communication service
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The robot comm service
        /// </summary>
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// The directory monitor
        /// </summary>
        private readonly DirectoryMonitor directoryMonitor;

        /// <summary>
        /// The classify command
        /// </summary>
        private ClassifierLocateAutoCommand classifyCommand;

        /// <summary>
        /// Is a sample currently added (used for UI)
        /// </summary>
        public bool IsAddingSample => classifyCommand.IsRunning;

        /// <summary>True while a sample is added or the solve runs.</summary>
        public bool IsRunning => classifyCommand.IsRunning || ClassifySolveCommand.IsRunning;

        /// <summary>
        /// Gets the capture positive sample command.
        /// </summary>
        /// <value>
        /// The capture positive sample command.
        /// </value>
        public DelegateCommand ClassifyPositiveSampleCommand { get; private set; }

        /// <summary>
        /// Gets the capture negative sample command.
        /// </summary>
        /// <value>
        /// The capture negative sample command.
        /// </value>
        public DelegateCommand ClassifyNegativeSampleCommand { get; private set; }

        /// <summary>
        /// Gets the solve classifier sample command.
        /// </summary>
        /// <value>
        /// The solve classifier sample command.
        /// </value>
        public ClassifierSolveCommand ClassifySolveCommand { get; private set; }

        /// <summary>
        /// Gets the delete selected training images command.
        /// </summary>
        /// <value>
        /// The delete selected training images command.
        /// </value>
        public DelegateCommand DeleteSelectedTrainingImagesCommand { get; private set; }

        /// <summary>
        /// Gets the classify cancel command.
        /// </summary>
        /// <value>
        /// The classify cancel command.
        /// </value>
        public DelegateCommand ClassifyCancelCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassifierTrainProcess"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot comm service.</param>
        /// <param name="camera">The camera.</param>
        /// <param name="model">The model.</param>
        public ClassifierTrainProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, RemoteCamera camera, ClassifierModelInformation model)
            : base(languageService, logService, communicationService, robotCommService)
        {
            // Fields are assigned before Settings and the monitor are built, because both are
            // constructed from these services.
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // Settings exists before the monitor is created, so the monitor callbacks below can
            // always reach it.
            Settings = new ClassifierTrainSettings(languageService, logService);
            Settings.Camera = camera;
            Settings.ModelInformation = model;

            directoryMonitor = new DirectoryMonitor(languageService, logService);
            directoryMonitor.Address = communicationService.ConnectedAddress;
            // The positive and negative edit training folders are both watched by one monitor. Its
            // events report which folder they came from through their path argument.
            directoryMonitor.Folders = new[] { model.PositiveEditTrainingFolder, model.NegativeEditTrainingFolder };
            // Monitor events arrive off the UI thread. Each handler below forwards its work
            // through BeginInvoke.
            directoryMonitor.FileRemoved += OnTrainingImageRemoved;
            directoryMonitor.NewFileDetected += OnNewTrainingImageDetected;
            directoryMonitor.FileCountChanged += OnFileCountChanged;
        }

        /// <summary>
        /// Changes the state of the directory monitoring.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void ChangeDirectoryMonitoringState(bool enable)
        {
            if (enable)
            {
                directoryMonitor.Enable();
            }
            else
            {
                directoryMonitor.Disable();
            }
        }

        /// <summary>
        /// Initialize commands
        /// </summary>
        protected override void InitializeCommands()
        {
            // One locate command serves both the positive and the negative sample command.
            // Settings.IsPositiveSample tells it which kind to capture, so both sample commands
            // are disabled together while it runs.
            classifyCommand =
                new ClassifierLocateAutoCommand(logService, communicationService, robotCommService, Settings);
            // Errors from every command go to OnErrorDetected, so the process reports all failures
            // through a single path.
            classifyCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            classifyCommand.PropertyChanged += ClassifyCommand_PropertyChanged;

            ClassifyPositiveSampleCommand = new DelegateCommand(OnClassifyPositiveSample, () => classifyCommand.CanExecute());
            ClassifyPositiveSampleCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ClassifyNegativeSampleCommand = new DelegateCommand(OnClassifyNegativeSample, () => classifyCommand.CanExecute());
            ClassifyNegativeSampleCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The solve command gets the same directory monitor, so it sees the same training
            // folders that this process watches.
            ClassifySolveCommand = new ClassifierSolveCommand(logService, languageService, communicationService, robotCommService, directoryMonitor, Settings);
            ClassifySolveCommand.PropertyChanged += ClassifySampleCommand_PropertyChanged;
            ClassifySolveCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            DeleteSelectedTrainingImagesCommand = new DelegateCommand(OnDeleteSelectedTrainingImages, CanDeleteSelectedTrainingImages);
            DeleteSelectedTrainingImagesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ClassifyCancelCommand = new DelegateCommand(OnClassifyCancel, OnCanClassifyCancel);
            ClassifyCancelCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // All command properties are assigned before the base call, so they exist before
            // anything further is set up.
            base.InitializeCommands();
        }

        /// <summary>
        /// Update command states
        /// </summary>
        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            ClassifyPositiveSampleCommand.RaiseCanExecuteChanged();
            ClassifyNegativeSampleCommand.RaiseCanExecuteChanged();
            ClassifySolveCommand.RaiseCanExecuteChanged();
            DeleteSelectedTrainingImagesCommand.RaiseCanExecuteChanged();
            ClassifyCancelCommand.RaiseCanExecuteChanged();

            // IsAddingSample is computed from classifyCommand and has no setter. Its change is
            // announced here whenever the command states are refreshed.
            OnPropertyChanged("IsAddingSample");
            OnPropertyChanged(nameof(IsRunning));
        }

        /// <summary>
        /// Settings changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            // The process counts as complete exactly when a solution has been generated. Clearing
            // SolutionGenerated clears IsComplete again.
            if (propertyName == nameof(ClassifierTrainSettings.SolutionGenerated))
            {
                IsComplete = Settings.SolutionGenerated;
            }

            // Selecting or deselecting a training image changes whether the delete command can
            // run.
            if (propertyName == "IsSelected")
            {
                UpdateCommandStates();
            }
        }

        /// <summary>
        /// Gets the available vision tools.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>
        /// Selectable vision tool instances.
        /// </returns>
        protected override VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
        {
            // Only acquire tools on this process's camera are offered. The type name is compared
            // in lower case, so "Acquire" and "ACQUIRE" also match.
            return process.VisionTools.Where(vt => vt.VisionTool.TypeName.ToLower() == "acquire" && vt.VisionTool.CameraNumber == Settings.Camera.CameraNumber).Select(vt => vt.VisionTool).ToArray();
        }

        /// <summary>
        /// Dispose of this object.
        /// </summary>
        /// <param name="disposing">If true, dispose of managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The monitor is stopped first, so no further file events queue work after the base
            // class has disposed.
            directoryMonitor.Disable();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Classifies the sample.
        /// </summary>
        private void OnClassifyPositiveSample()
        {
            // The flag must be set before Execute, because the shared command reads it from
            // Settings.
            Settings.IsPositiveSample = true;
            classifyCommand.Execute(null);
        }

        /// <summary>
        /// on classify negative sample as an asynchronous operation.
        /// </summary>
        private void OnClassifyNegativeSample()
        {
            // The flag must be set before Execute, because the shared command reads it from
            // Settings.
            Settings.IsPositiveSample = false;
            classifyCommand.Execute(null);
        }

        /// <summary>
        /// Determines whether [can delete selected training images].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can delete selected training images; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeleteSelectedTrainingImages()
        {
            // Delete is enabled when at least one image is selected in either list. With both
            // lists empty it stays disabled.
            return Settings.PositiveImages.Any(i => i.IsSelected) || Settings.NegativeImages.Any(i => i.IsSelected);
        }

        /// <summary>
        /// Deletes the selected training images.
        /// </summary>
        private void OnDeleteSelectedTrainingImages()
        {
            // Selected images are copied into a list before deleting. The source collections can
            // then change through removal events without disturbing the loop.
            List<ClassifierImage> images =
                Settings.PositiveImages.Where(i => i.IsSelected).ToList();
            images.AddRange(Settings.NegativeImages.Where(i => i.IsSelected));
            foreach (var image in images)
            {
                // The full remote name is built by plain concatenation, so image.Path must already
                // end with a separator.
                directoryMonitor.DeleteFile(image.Path + image.Name);
            }
        }

        /// <summary>
        /// Can classifier cancel
        /// </summary>
        /// <returns>true if can classifier cancel</returns>
        private bool OnCanClassifyCancel()
        {
            // Cancel applies only to a solve that is in progress. Sample capture cannot be
            // cancelled here.
            return ClassifySolveCommand.IsSolving;
        }

        /// <summary>
        /// Classifier cancel
        /// </summary>
        private void OnClassifyCancel()
        {
            communicationService.CancelClassifierTraining();
        }

        /// <summary>
        /// Called when [training image removed].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="fileName">Name of the file.</param>
        private void OnTrainingImageRemoved(string path, string fileName)
        {
            // Settings is updated on the UI thread. Any exception is dropped, so one bad event
            // cannot stop later ones.
            Action action = () =>
            {
                try
                {
                    Settings.TrainingImageRemoved(path, fileName);
                }
                catch
                {
                    /* Do nothing */
                }
            };
            BeginInvoke(action);
        }

        /// <summary>
        /// Called when [new training image detected].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="file">The file.</param>
        /// <param name="ftpHandle">The FTP handle.</param>
        private void OnNewTrainingImageDetected(string path, DirectoryEntry file, IFtpClient ftpHandle)
        {
            // The download runs on the monitor's thread through its FTP handle, before the UI work
            // is queued.
            string tempFile = null;

            try
            {
                var ext = System.IO.Path.GetExtension(file.EntryName);
                tempFile = FileUtils.GetTempFile(ext);
                ftpHandle.GetFile(path + file.EntryName, tempFile);
            }
            catch
            {
                // If the download fails, Settings is still told about the file, but with a null
                // temp path.
                tempFile = null;
            }

            var action = new Action(() =>
            {
                try
                {
                    // Settings receives the temp copy and is expected to read it during this call,
                    // because the copy is deleted straight afterwards.
                    Settings.NewTrainingImageDetected(path, file, tempFile);
                    // The temp file is deleted only when the Settings call succeeds. If that call
                    // throws, the file stays in the temp folder.
                    FileUtils.DeleteFile(tempFile);
                }
                catch
                {
                    /* Do nothing */
                }
            });
            BeginInvoke(action);
        }

        /// <summary>
        /// Called when [file count changed].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="count">The count.</param>
        private void OnFileCountChanged(string path, int count)
        {
            // File counts are passed to Settings on the UI thread, and exceptions are dropped.
            Action action = () =>
            {
                try
                {
                    Settings.TrainingImageFileCountChanged(path, count);
                }
                catch
                {
                    /* Do nothing */
                }
            };
            BeginInvoke(action);
        }

        /// <summary>
        /// Classify sample command property changed
        /// </summary>
        /// <param name="sender">Command sender</param>
        /// <param name="e">Property arguments</param>
        private void ClassifySampleCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both running and solving change which commands are enabled, including Cancel.
            if (e.PropertyName == "IsRunning" || e.PropertyName == "IsSolving")
            {
                // Change notifications can come from a worker thread, so the refresh is sent to
                // the UI thread.
                BeginInvoke(new Action(() => { UpdateCommandStates(); }));
            }
        }

        /// <summary>
        /// Classify command property changed
        /// </summary>
        /// <param name="sender">Command sender</param>
        /// <param name="e">Property arguments</param>
        private void ClassifyCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning affects the sample commands and IsAddingSample. Other property
            // changes are ignored.
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(new Action(() => { UpdateCommandStates(); }));
            }
        }
    }
}
