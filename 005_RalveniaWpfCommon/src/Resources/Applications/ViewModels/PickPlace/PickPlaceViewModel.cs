/*
 * Runs a step-by-step wizard that collects settings for a pick-and-place sample and then generates
 * it. The constructor builds and initializes a PickPlaceApplicationSampleProcess, then creates
 * each wizard step bound to a part of Process.Settings. A fixed set of steps is placed in
 * ProcessSteps. Optional steps (dump teach, static teach, pallet dimensions and pallet point
 * teach) are inserted after anchor steps or removed, according to the current settings. Changes
 * reported by Process.Settings rerun that update so the list follows the user's choices. Disposing
 * the view model disposes the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.PickPlace;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.PickPlace.Steps;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.PickPlace
{
    internal class PickPlaceViewModel : UIRobotProcess
    {
        #region Fields
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly INotificationService notificationService;
        private readonly ProjectManager projectManager;
        private readonly int robotNumber;
        private readonly IRobotProcessDriver robotProcessDriver;

        // Step: ask user about using a dump position
        private StepAskUseDump stepAskUserDump;
        /// <summary>
        /// Holds a StepTeachDumpPosition instance, and is the only step controlled by
        /// UseDumpPosition; it sits right after stepAskUserDump while that flag is true.
        /// </summary>
        private StepStaticPositionTeach stepDumnpPositionTeach;

        // Step: ask the approach heights for the PICK properties
        private StepAskApproachHeights stepPickApproachHeights;

        // Step: What are the PICK point's teach instructions?
        private StepStaticPositionTeach stepTeachStaticPick;

        // Step: What are the PICK pallet's teach instructions?
        private StepAskPalletDimensions stepAskPickPalletDimensions;
        /// <summary>
        /// Pick pallet steps: dimensions, origin and X are shown whenever the pick mode is not
        /// Static, while Y and Z also depend on the pallet mode, as worked out in
        /// UpdatePickPlaceProcessSteps.
        /// </summary>
        private StepStaticPositionTeach stepTeachPickPalletOrigin;
        private StepStaticPositionTeach stepTeachPickPalletX;
        private StepStaticPositionTeach stepTeachPickPalletY;
        private StepStaticPositionTeach stepTeachPickPalletZ;

        // Step: ask the approach heights for the PLACE properties
        private StepAskApproachHeights stepPlaceApproachHeights;

        // Step: What are the PLACE point's teach instructions?
        private StepStaticPositionTeach stepTeachStaticPlace;

        // Step: What are the PLACE pallet's teach instructions?
        private StepAskPalletDimensions stepAskPlacePalletDimensions;
        /// <summary>
        /// Place-side counterparts of the pick pallet steps, inserted after
        /// stepPlaceApproachHeights under the same rules.
        /// </summary>
        private StepStaticPositionTeach stepTeachPlacePalletOrigin;
        private StepStaticPositionTeach stepTeachPlacePalletX;
        private StepStaticPositionTeach stepTeachPlacePalletY;
        private StepStaticPositionTeach stepTeachPlacePalletZ;

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PickPlaceViewModel(ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            IGplNameService nameService,
            IStatementRegistry statementRegistry,
            IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator,
            IRobotProcessDriver robotProcessDriver,
            JogControlManager jogControlManager,
            JogToManager jogToManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager,
            RobotVisualizerHelper robotVisualizerHelper,
            ControllerHelper controllerHelper,
            int robotNumber)
            : base(languageService,
                logService,
                notificationService,
                controllerHelper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.robotProcessDriver = robotProcessDriver;
            this.projectManager = projectManager;
            VisualizerHelper = robotVisualizerHelper;
            this.robotNumber = robotNumber;

            // The dispatcher is set through the object initializer, so it is in place before
            // Initialize is called below.
            Process = new PickPlaceApplicationSampleProcess(
                languageService,
                logService,
                robotProcessDriver,
                nameService,
                statementRegistry,
                applicationSampleProjectFileGenerator,
                controllerHelper,
                jogControlManager,
                jogToManager,
                projectManager,
                gpoDataManager,
                sequenceDataManager,
                visualDisplayDataManager,
                robotNumber)
            {
                Dispatcher = new WpfProcessDispatcher()
            };

            // The error handler is attached before Initialize, so any error the process raises
            // while initializing also reaches DisplayError.
            Process.ErrorDetected += (ex) => { DisplayError(ex); };
            Process.Initialize();

            // Every step created in InitializeSteps binds to objects under Process.Settings, so
            // steps are built only after the process exists; this handler then keeps the step list
            // in line with later edits.
            Process.Settings.PropertyChanged += Settings_PropertyChanged;
            InitializeSteps();
        }

        #endregion

        #region Properties

        #region Processes

        /// <summary>
        ///     The process this view model represents.
        /// </summary>
        public PickPlaceApplicationSampleProcess Process { get; private set; }

        #endregion

        #region Helpers

        /// <summary>
        ///     A helper containing topics and logic for visualizing the current robot position.
        /// </summary>
        public RobotVisualizerHelper VisualizerHelper { get; private set; }

        #endregion

        #endregion

        #region Methods

        #region Public

        #endregion

        #region Protected

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The process is disposed whatever the value of disposing, and before the base class
            // runs its own disposal.
            Process.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Private

        #region Initialization

        /// <summary>
        ///     Instantiate all the required sample steps.
        /// </summary>
        private void InitializeSteps()
        {
            #region Everything

            // Steps that are always shown are locals; steps that come and go are kept in fields so
            // the update methods can remove and re-insert the very same instances, keeping any
            // state they hold.
            StepOverview overviewStep = new StepOverview(languageService, logService, "CALVOBEX_Step_Overview_PickPlace_Instructions", "CALVOBEX_Step_Overview_PickPlace_Details");

            StepProjectProperties projectPropertiesStep = new StepProjectProperties(languageService, logService, projectManager, Process.Settings.ProjectProperties);

            StepGripperProperties gripperPropertiesStep = new StepGripperProperties(languageService, logService, Process.Settings.GripperProperties);

            // The safe position, dump question and dump teach steps all share
            // InitialPositionProperties, so the dump question writes the same UseDumpPosition flag
            // that gates the dump teach step.
            StepTeachSafePosition initialPositionStep = new StepTeachSafePosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.InitialPositionProperties);
            stepAskUserDump = new StepAskUseDump(languageService, logService, Process.Settings.InitialPositionProperties);
            stepDumnpPositionTeach = new StepTeachDumpPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.InitialPositionProperties);

            #endregion

            #region Pick

            StepPickPlaceConfiguration stepPickConfiguration = new StepPickPlaceConfiguration(languageService, logService, true, Process.Settings.PickProperties);
            stepPickApproachHeights = new StepAskApproachHeights(languageService, logService, Process.Settings.PickProperties.ApproachProperties);

            // Static Pick
            stepTeachStaticPick = new StepStaticPositionTeach(languageService, logService, notificationService, robotProcessDriver,
                "CALVOBEX_Step_StaticPickPosition_Title", "CALVOBEX_Step_StaticPickPosition_TableOfContents_Title",
                "CALVOBEX_Step_StaticPickPosition_TableOfContents_Instructions", "CALVOBEX_Step_StaticPickPosition_TableOfContents_Details",
                () => Process.Settings.PickProperties.Position,
                t => { Process.Settings.PickProperties.Position = t; });

            // Pallet Pick
            stepAskPickPalletDimensions = new StepAskPalletDimensions(languageService, logService, Process.Settings.PickProperties.PalletProperties);
            // The pick pallet teach steps pass true as their last argument, while the place
            // versions below pass false.
            stepTeachPickPalletOrigin = new StepTeachPalletOriginPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            stepTeachPickPalletX = new StepTeachPalletXPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            stepTeachPickPalletY = new StepTeachPalletYPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            stepTeachPickPalletZ = new StepTeachPalletZPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);

            #endregion

            #region Place

            StepPickPlaceConfiguration stepPlaceConfiguration = new StepPickPlaceConfiguration(languageService, logService, false, Process.Settings.PlaceProperties);
            stepPlaceApproachHeights = new StepAskApproachHeights(languageService, logService, Process.Settings.PlaceProperties.ApproachProperties);

            // Static Place
            stepTeachStaticPlace = new StepStaticPositionTeach(languageService, logService, notificationService, robotProcessDriver,
                "CALVOBEX_Step_StaticPlacePosition_Title", "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Title",
                "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Instructions", "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Details",
                () => Process.Settings.PlaceProperties.Position,
                t => { Process.Settings.PlaceProperties.Position = t; });

            // Pallet Place
            stepAskPlacePalletDimensions = new StepAskPalletDimensions(languageService, logService, Process.Settings.PlaceProperties.PalletProperties);
            stepTeachPlacePalletOrigin = new StepTeachPalletOriginPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            stepTeachPlacePalletX = new StepTeachPalletXPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            stepTeachPlacePalletY = new StepTeachPalletYPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            stepTeachPlacePalletZ = new StepTeachPalletZPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);

            #endregion

            #region Generate

            // The generate step gets this view model, the process and its GenerateCommand, so
            // generation runs against the settings gathered by the earlier steps.
            StepGenerate generateStep = new StepGenerate(languageService, logService, this, Process, Process.GenerateCommand);

            StepCompleted completedStep = new StepCompleted(languageService, logService);

            #endregion

            // Only the fixed steps are added here, in display order; the two approach-height steps
            // also act as anchors after which the conditional pick and place steps are inserted.
            ProcessSteps.Add(overviewStep);
            ProcessSteps.Add(projectPropertiesStep);
            ProcessSteps.Add(gripperPropertiesStep);
            ProcessSteps.Add(initialPositionStep);
            ProcessSteps.Add(stepAskUserDump);
            ProcessSteps.Add(stepDumnpPositionTeach);
            ProcessSteps.Add(stepPickConfiguration);
            ProcessSteps.Add(stepPickApproachHeights);
            ProcessSteps.Add(stepPlaceConfiguration);
            ProcessSteps.Add(stepPlaceApproachHeights);
            ProcessSteps.Add(generateStep);
            ProcessSteps.Add(completedStep);

            // The wizard starts on the overview step, and UpdateAvailableSteps then inserts the
            // optional steps that the current settings call for.
            CurrentStep = ProcessSteps.First();

            UpdateAvailableSteps();
        }

        /// <summary>
        ///     Update the steps that will be available.
        /// </summary>
        /// <remarks>
        ///     This depends on the pick and place modes selected as well as
        ///     whether we use a dump position or not.
        /// </remarks>
        private void UpdateAvailableSteps()
        {
            UpdateDumpPositionSteps();
            UpdatePickPlaceSteps();
        }

        /// <summary>
        ///     Add or remove dump position teach steps.
        /// </summary>
        private void UpdateDumpPositionSteps()
        {
            // When UseDumpPosition is true, stepDumnpPositionTeach goes right after
            // stepAskUserDump; when false it is removed and, with an empty negative list, nothing
            // takes its place.
            UpdateConditionalProcessSteps(() => Process.Settings.InitialPositionProperties.UseDumpPosition, stepAskUserDump,
                new StepBase[] { stepDumnpPositionTeach },
                new StepBase[] { });
        }

        /// <summary>
        ///     Add or remove steps depending on whether static or pallet mode
        ///     is selected.
        /// </summary>
        private void UpdatePickPlaceSteps()
        {
            // Pick is updated before place; the place anchor's index is looked up afresh inside
            // the second call, so steps inserted or removed on the pick side do not throw it off.
            UpdatePickPlaceProcessSteps(Process.Settings.PickProperties, stepPickApproachHeights,
                stepTeachStaticPick,
                stepAskPickPalletDimensions,
                stepTeachPickPalletOrigin,
                stepTeachPickPalletX,
                stepTeachPickPalletY,
                stepTeachPickPalletZ);

            UpdatePickPlaceProcessSteps(Process.Settings.PlaceProperties, stepPlaceApproachHeights,
                stepTeachStaticPlace,
                stepAskPlacePalletDimensions,
                stepTeachPlacePalletOrigin,
                stepTeachPlacePalletX,
                stepTeachPlacePalletY,
                stepTeachPlacePalletZ);
        }

        /// <summary>
        ///     Control displaying the static teach step and the pallet configuration
        ///     steps depending on the currently selected mode.
        /// </summary>
        private void UpdatePickPlaceProcessSteps(PickPlaceProperties properties, StepBase anchorStep,
            StepBase staticStep,
            StepBase palletDimensionSteps,
            StepBase palletTeachOriginStep,
            StepBase palletTeachXStep,
            StepBase palletTeachYStep,
            StepBase palletTeachZStep)
        {
            // Any mode other than Static is handled as pallet mode.
            bool isStatic = properties.Mode == PickPlaceMode.Static;
            var stepsToRemove = new List<StepBase>();
            var stepsToAdd = new List<StepBase>();

            if (isStatic)
            {
                stepsToRemove.Add(palletDimensionSteps);
                stepsToRemove.Add(palletTeachOriginStep);
                stepsToRemove.Add(palletTeachXStep);
                stepsToRemove.Add(palletTeachYStep);
                stepsToRemove.Add(palletTeachZStep);
                stepsToAdd.Add(staticStep);
            }
            else
            {
                stepsToRemove.Add(staticStep);
                stepsToAdd.Add(palletDimensionSteps);
                stepsToAdd.Add(palletTeachOriginStep);
                stepsToAdd.Add(palletTeachXStep);

                // Only the pallet mode decides Y and Z: OriginXY adds Y, OriginXYZ adds Y and Z,
                // and any other mode keeps just origin and X.
                switch (properties.PalletProperties.Mode)
                {
                    case PalletMode.OriginXY:
                        stepsToAdd.Add(palletTeachYStep);
                        stepsToRemove.Add(palletTeachZStep);
                        break;
                    case PalletMode.OriginXYZ:
                        stepsToAdd.Add(palletTeachYStep);
                        stepsToAdd.Add(palletTeachZStep);
                        break;
                    default:
                        stepsToRemove.Add(palletTeachYStep);
                        stepsToRemove.Add(palletTeachZStep);
                        break;
                }
            }

            // The anchor's index is read before removal; this method only inserts the conditional
            // steps after their anchor, so removing them leaves that index valid.
            int position = ProcessSteps.IndexOf(anchorStep);
            ProcessSteps.RemoveRange(stepsToRemove);

            // The position advances even when a step is already present, so the wanted steps line
            // up at anchor+1, +2 and so on in list order. Example: anchor at index 7, pallet mode
            // OriginXYZ, none of the steps present: dimensions go to 8, origin to 9, X to 10, Y to
            // 11 and Z to 12.
            foreach (StepBase stepToAdd in stepsToAdd)
            {
                if (ProcessSteps.Contains(stepToAdd) == false)
                {
                    ProcessSteps.Insert(position + 1, stepToAdd);
                }

                position++;
            }
        }

        /// <summary>
        ///     Show or hde some steps depending on what overall settings were configured.
        /// </summary>
        private void UpdateConditionalProcessSteps(Func<bool> checkFunction,
            StepBase anchorStep, IEnumerable<StepBase> positiveSteps, IEnumerable<StepBase> negativeSteps)
        {
            // Generic form of the show/hide logic: when the check holds, the positive steps are
            // shown and the negative ones removed; otherwise the reverse. The shown steps are
            // placed directly after the anchor.
            bool conditionMet = checkFunction();

            var stepsToRemove = new List<StepBase>();
            var stepsToAdd = new List<StepBase>();

            if (conditionMet)
            {
                stepsToRemove.AddRange(negativeSteps);
                stepsToAdd.AddRange(positiveSteps);
            }
            else
            {
                stepsToRemove.AddRange(positiveSteps);
                stepsToAdd.AddRange(negativeSteps);
            }

            int position = ProcessSteps.IndexOf(anchorStep);
            ProcessSteps.RemoveRange(stepsToRemove);

            // The insert index never moves here, so the list is reversed first to keep its order.
            // Example: adding [A, B] after an anchor at 3 inserts B at 4, then A at 4, giving A,
            // B.
            stepsToAdd.Reverse();
            foreach (StepBase stepToAdd in stepsToAdd)
            {
                if (ProcessSteps.Contains(stepToAdd) == false)
                {
                    ProcessSteps.Insert(position + 1, stepToAdd);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only two property names matter: a change named Mode rebuilds the conditional steps for
        /// both pick and place, and UseDumpPosition rebuilds the dump step; any other name leaves
        /// the step list unchanged.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PickPlaceProperties.Mode) ||
                e.PropertyName == nameof(PickPlaceProperties.Mode))
            {
                UpdatePickPlaceSteps();
            }

            // The name is compared as a literal string, so renaming the property would stop the
            // dump steps from being updated, with no compile error.
            if (e.PropertyName == "UseDumpPosition")
            {
                UpdateDumpPositionSteps();
            }
        }

        #endregion

        #endregion
    }
}
