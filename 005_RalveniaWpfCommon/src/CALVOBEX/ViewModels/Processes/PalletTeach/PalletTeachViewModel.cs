/*
 * Runs a pallet teach wizard whose step list depends on the pallet mode (one, two or three
 * dimensions). It builds a PalletTeachProcess, loads its settings from the settings service and
 * listens to both the process and its settings through one handler. A Mode change rebuilds the
 * tail of ProcessSteps, while IsComplete turning true advances the wizard. GetNextStep calculates
 * the pallet before entering the completion step and commits results when leaving it. A
 * JogToManager reference is held for the view model's lifetime, and Dispose releases it, saves the
 * settings and disposes the process and the visualizer helper.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Processes.Robot.PalletTeach;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach.Steps;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach
{
    class PalletTeachViewModel : UIRobotProcess
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ISettingsService settingsService;
        private readonly JogToManager jogToManager;

        private readonly IEnumerable<GplProjectData> projectData;
        private readonly PalletTeachProcess palletTeachProcess;

        /// <summary>
        /// Each list holds the mode-specific steps appended after the options and origin steps; the
        /// same step instances are shared across lists.
        /// </summary>
        private readonly List<StepBase> oneDSteps;
        private readonly List<StepBase> twoDSteps;
        private readonly List<StepBase> threeDSteps;

        /// <summary>
        /// Token from GetReference, returned in Dispose.
        /// </summary>
        private Guid jogToManagerReference;

        private StepBase teachOriginStep;

        /// <summary>
        /// Null until the first UpdateSteps, which tells that method that nothing has been appended
        /// yet.
        /// </summary>
        private PalletTeachMode? currentMode;

        /// <summary>
        /// Set while CalculatePalletCommand runs, so the IsComplete handler does not also fire
        /// NextStepCommand.
        /// </summary>
        private bool calculatingPallet;

        public PalletTeachProcess Process => palletTeachProcess;

        public RobotVisualizerHelper VisualizerHelper
        {
            get; private set;
        }

        public PalletTeachViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IJogDriver jogDriver, IRobotProcessDriver robotProcessDriver, JogToManager jogToManager, ControllerHelper controllerHelper, 
            RobotVisualizerHelper robotVisualizerHelper, ISettingsService settingsService, IEnumerable<GplProjectData> projectData,
            FrameData frameData) : base(languageService, logService, notificationService, jogDriver, controllerHelper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.jogToManager = jogToManager;
            this.settingsService = settingsService;
            this.projectData = projectData;
            palletTeachProcess = new PalletTeachProcess(languageService, logService, robotProcessDriver, projectData, frameData)
            {
                Dispatcher = new WpfProcessDispatcher()
            };
            // Settings are loaded only after Initialize, and saved back to the same service in
            // Dispose.
            palletTeachProcess.Initialize();
            palletTeachProcess.Settings.Load(settingsService);

            palletTeachProcess.ErrorDetected += exception => DisplayError(exception);

            VisualizerHelper = robotVisualizerHelper;

            oneDSteps = new List<StepBase>();
            twoDSteps = new List<StepBase>();
            threeDSteps = new List<StepBase>();

            jogToManagerReference = jogToManager.GetReference();

            // Both the process and its settings feed one handler, which tells them apart only by
            // property name ("Mode" or "IsComplete").
            palletTeachProcess.PropertyChanged += PalletTeachProcess_PropertyChanged;

            palletTeachProcess.Settings.PropertyChanged += PalletTeachProcess_PropertyChanged;

            // Runs last because the steps bind to Process commands and settings, and UpdateSteps
            // reads the loaded Mode.
            InitializeSteps();
        }

        private void InitializeSteps()
        {
            var stepOptions = new StepPalletTeachOptions(languageService, logService);

            // The step reads and writes the origin only through these delegates, so it always sees
            // the current Process.Settings values.
            teachOriginStep = new StepPalletTeachLocation(languageService, logService, jogToManager, Process.RecordOriginCommand,
                () => Process.Settings.OriginLocationSource, 
                () => Process.Settings.OriginLocation,
                t => Process.Settings.OriginLocation = t);
            teachOriginStep.Title = Translate("CALVOBEX_Step_StepPalletTeachLocation_Origin_Title");
            teachOriginStep.TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletTeachLocation_Origin_TableOfContents_Title");

            // Options and origin stay at the front in every mode; UpdateSteps only adds or removes
            // what follows them.
            ProcessSteps.Add(stepOptions);
            ProcessSteps.Add(teachOriginStep);

            var teachXStep = new StepPalletTeachLocation(languageService, logService, jogToManager, Process.RecordPositiveXCommand,
                () => Process.Settings.XLocationSource, 
                () => Process.Settings.XLocation,
                t => Process.Settings.XLocation = t);
            teachXStep.Title = Translate("CALVOBEX_Step_StepPalletTeachLocation_X_Title");
            teachXStep.TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletTeachLocation_X_TableOfContents_Title");

            var teachYStep = new StepPalletTeachLocation(languageService, logService, jogToManager, Process.RecordPositiveYCommand,
                () => Process.Settings.YLocationSource, 
                () => Process.Settings.YLocation,
                t => Process.Settings.YLocation = t);
            teachYStep.Title = Translate("CALVOBEX_Step_StepPalletTeachLocation_Y_Title");
            teachYStep.TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletTeachLocation_Y_TableOfContents_Title");

            var teachZStep = new StepPalletTeachLocation(languageService, logService, jogToManager, Process.RecordPositiveZCommand,
                () => Process.Settings.ZLocationSource, 
                () => Process.Settings.ZLocation,
                t => Process.Settings.ZLocation = t);
            teachZStep.Title = Translate("CALVOBEX_Step_StepPalletTeachLocation_Z_Title");
            teachZStep.TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletTeachLocation_Z_TableOfContents_Title");

            var stepPalletComplete = new StepPalletComplete(languageService, logService);

            // A one-dimensional pallet needs only the +X point before completion; the two- and
            // three-dimensional lists add +Y and then +Z.
            oneDSteps.Add(teachXStep);
            oneDSteps.Add(stepPalletComplete);

            twoDSteps.Add(teachXStep);
            twoDSteps.Add(teachYStep);
            twoDSteps.Add(stepPalletComplete);

            threeDSteps.Add(teachXStep);
            threeDSteps.Add(teachYStep);
            threeDSteps.Add(teachZStep);
            threeDSteps.Add(stepPalletComplete);

            UpdateSteps();

            // The options step is the first item in every mode.
            CurrentStep = ProcessSteps.First();
        }

        private void UpdateSteps()
        {
            // Skips work when the mode is unchanged, e.g. a repeated Mode notification with the
            // same value.
            if(currentMode.HasValue && currentMode.Value == Process.Settings.Mode)
            {
                return;
            }

            // Removes the previous mode's tail first; for example, going from two- to
            // one-dimensional turns [Options, Origin, X, Y, Complete] into [Options, Origin] and
            // then into [Options, Origin, X, Complete].
            if (currentMode.HasValue)
            {
                switch (currentMode.Value)
                {
                    case PalletTeachMode.OneDimensionalPallet:
                        ProcessSteps.RemoveRange(oneDSteps);
                        break;
                    case PalletTeachMode.TwoDimensionalPallet:
                        ProcessSteps.RemoveRange(twoDSteps);
                        break;
                    case PalletTeachMode.ThreeDimensionalPallet:
                        ProcessSteps.RemoveRange(threeDSteps);
                        break;
                }
            }

            // Recorded before appending, so a mode outside the three cases still counts as current
            // while appending nothing.
            currentMode = Process.Settings.Mode;

            switch (Process.Settings.Mode)
            {
                case PalletTeachMode.OneDimensionalPallet:
                    ProcessSteps.AddRange(oneDSteps);
                    break;
                case PalletTeachMode.TwoDimensionalPallet:
                    ProcessSteps.AddRange(twoDSteps);
                    break;
                case PalletTeachMode.ThreeDimensionalPallet:
                    ProcessSteps.AddRange(threeDSteps);
                    break;
            }
        }

        protected override StepBase GetNextStep()
        {
            // Captured before the base call so it can be returned unchanged if the pallet
            // calculation fails.
            var currentStep = CurrentStep;

            // Get the next step in the process
            var nextStep = base.GetNextStep();

            // The last step is always the completion step in every mode, so leaving it commits the
            // taught results.
            if (currentStep == ProcessSteps.Last())
            {
                // If the current step was the last step of the process (pallet completion) save the teach settings to the process before going to next
                Process.CommitResultsCommand.Execute();
            }

            if (nextStep == ProcessSteps.Last())
            {
                // If the next step is pallet completion refresh the pallet model
                calculatingPallet = true;
                // The flag is reset in finally so a throwing calculation does not leave automatic
                // advancing blocked.
                try
                {
                    Process.CalculatePalletCommand.Execute();
                }
                finally
                {
                    calculatingPallet = false;
                }
                // A failed calculation keeps the wizard on the step the user is leaving.
                if (!Process.IsComplete)
                {
                    // Pallet calculation was unsuccessful, so stay in the current step
                    nextStep = currentStep;
                }
            }

            return nextStep;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the jog reference taken in the constructor, then saves settings before the
            // process is disposed.
            jogToManager.RemoveReference(jogToManagerReference);

            palletTeachProcess.Settings.Save(settingsService);
            palletTeachProcess.Dispose();

            VisualizerHelper.Dispose();

            base.Dispose(disposing);
        }

        private void PalletTeachProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The rebuild is deferred through BeginInvoke, because ProcessSteps backs the UI.
            if(e.PropertyName == "Mode")
            {
                // Mode has changed, so update the steps list
                BeginInvoke(() => UpdateSteps());
            }
            else if (e.PropertyName == "IsComplete" && Process.IsComplete && !calculatingPallet)
            {
                // A change of IsComplete to true moves the wizard forward, except one set by the
                // calculation inside GetNextStep.
                NextStepCommand.Execute();
            }
        }
    }
}
