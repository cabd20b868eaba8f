/*
 * Runs a step-by-step setup wizard for an object-finder pick-and-place sample. It builds an
 * ObjectFinderApplicationSampleProcess, creates wizard steps bound to that process's Settings, and
 * keeps ProcessSteps in line with three user choices: whether a dump position is used, whether a
 * new model is trained, and the place and pallet modes. Each choice has an anchor step. Its update
 * method removes the steps that no longer apply and inserts the needed ones right after that
 * anchor. The updates run once during construction, then again from the TrainNewModel setter and
 * from the Settings PropertyChanged handler.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder
{
	internal class ObjectFinderViewModel : Process.UIRobotProcess
	{
		private bool trainNewModel;
		/// <summary>
		/// Decides whether stepTrainModel follows stepPartUnderCamera in the wizard. The
		/// template-source step reads and writes it through delegates, so a user choice there comes
		/// back through this setter.
		/// </summary>
		public bool TrainNewModel
		{
			get => trainNewModel;
			set
			{
				// The training steps are rebuilt only when UpdateValue returns true, so assigning
				// the current value again leaves the step list untouched.
				if (UpdateValue(value, ref trainNewModel))
				{
					UpdateModelTrainingSteps();
				}
			}
		}


		#region Fields

		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly INotificationService notificationService;

		private readonly IVisionEngineClientService visionEngineClientService;
		private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
		private readonly IRobotProcessDriver robotProcessDriver;

		private readonly ProjectManager projectManager;

		/// <summary>
		/// Steps read this through lambdas such as () =&gt; visionProjectInformation.Camera, so
		/// each read gets the camera, tool or process held at that moment rather than a value
		/// copied at construction.
		/// </summary>
		private readonly ObjectFinderVisionProjectInformation visionProjectInformation;

		#endregion Fields


		#region Properties

		public ObjectFinderApplicationSampleProcess Process { get; private set; }
		private readonly ControllerHelper controllerHelper;
		public RobotVisualizerHelper VisualizerHelper { get; private set; }
		private readonly int robotNumber;

		/// <summary>
		/// These steps are kept as fields because the update methods need them later, as anchors or
		/// as steps to insert and remove. InitializeSteps, which the constructor calls, assigns
		/// them all, so the null! initialisers are never read.
		/// </summary>
		private StepAskUseDump stepAskUserDump = null!;
		private StepStaticPositionTeach stepDumnpPositionTeach = null!;

		private StepAcquisitionSettingsAdjust stepPartUnderCamera = null!;
		private StepObjectFinderTrainProperties stepTrainModel = null!;

		/// <summary>
		/// The static place step and the four pallet steps below are not added to ProcessSteps in
		/// InitializeSteps. UpdatePickPlaceSteps inserts the ones the current place mode needs
		/// after stepPlaceApproachHeights.
		/// </summary>
		private StepObjectFinderPlaceConfiguration stepPlaceConfiguration = null!;
		private StepAskApproachHeights stepPlaceApproachHeights = null!;
		private StepStaticPositionTeach stepTeachStaticPlace = null!;
		private StepAskPalletDimensions stepAskPlacePalletDimensions = null!;
		private StepStaticPositionTeach stepTeachPlacePalletOrigin = null!;
		private StepStaticPositionTeach stepTeachPlacePalletX = null!;
		private StepStaticPositionTeach stepTeachPlacePalletY = null!;
		private StepStaticPositionTeach stepTeachPlacePalletZ = null!;

		#endregion Properties

		public ObjectFinderViewModel(
			ILanguageService languageService,
			ILogService logService,
			INotificationService notificationService,
			IGplNameService nameService,
			IStatementRegistry statementRegistry,
			IVisionEngineClientService visionEngineClientService,
			IRobotVisionCalibrationService robotVisionCalibrationService,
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
			ObjectFinderVisionProjectInformation visionProjectInformation,
			int robotNumber)
			: base(languageService, logService, notificationService, controllerHelper)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.notificationService = notificationService;

			this.visionEngineClientService = visionEngineClientService;
			this.robotVisionCalibrationService = robotVisionCalibrationService;
			this.robotProcessDriver = robotProcessDriver;
			this.projectManager = projectManager;
			this.VisualizerHelper = robotVisualizerHelper;
			this.controllerHelper = controllerHelper;
			this.visionProjectInformation = visionProjectInformation;
			this.robotNumber = robotNumber;

			// Sets the backing field rather than the property, so the setter's step update cannot
			// run before InitializeSteps has created stepPartUnderCamera and stepTrainModel. The
			// constructor calls UpdateModelTrainingSteps itself once the steps exist.
			trainNewModel = true;

			Process = new ObjectFinderApplicationSampleProcess(languageService, logService, robotProcessDriver,
				nameService, statementRegistry, visionEngineClientService,
				applicationSampleProjectFileGenerator, controllerHelper, jogControlManager, jogToManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, robotNumber);

			Process.Dispatcher = new WpfProcessDispatcher();

			// Subscribes before Initialize so that errors raised during initialisation already
			// reach DisplayError.
			Process.ErrorDetected += ex => DisplayError(ex);
			Process.Initialize();

			// Subscribes after Initialize, so settings changes made during initialisation do not
			// trigger step updates before any steps exist.
			Process!.Settings.PropertyChanged += Settings_PropertyChanged;

			// The order matters: InitializeSteps builds the list and applies the dump and place
			// rules through UpdateAvailableSteps, and only after that does
			// UpdateModelTrainingSteps insert stepTrainModel after its anchor.
			InitializeSteps();
			UpdateModelTrainingSteps();
		}

		private void InitializeSteps()
		{
			var stepOverview = new StepOverview(languageService, logService,
				"CALVOBEX_Step_Overview_ObjectFinder_Instructions", "CALVOBEX_Step_Overview_ObjectFinder_Details");
			var stepProjectProperties = new StepProjectProperties(languageService, logService,
				visionEngineClientService, projectManager, Process.Settings.ProjectProperties);
			var stepGripperProperties = new StepGripperProperties(languageService, logService, Process.Settings.GripperProperties);
			var stepTeachSafePosition = new StepTeachSafePosition(languageService, logService, notificationService, robotProcessDriver,
			 Process.Settings.InitialPositionProperties);

			stepAskUserDump = new StepAskUseDump(languageService, logService, Process.Settings.InitialPositionProperties);
			stepDumnpPositionTeach = new StepTeachDumpPosition(languageService, logService, notificationService,
				robotProcessDriver, Process.Settings.InitialPositionProperties);


			// Camera and tool arguments are passed as getters so that each step resolves them when
			// it uses them.
			var stepTeachPickPicturePosition = new StepTeachPicturePosition(languageService, logService, notificationService,
				visionEngineClientService, robotProcessDriver, Process.Settings.PickProperties.VisionProperties, () => visionProjectInformation.Camera, true);

			// This step and stepPartUnderCamera both send acquisition changes to
			// OnAcquisitionSettingUpdated, which writes them into the same
			// PickProperties.VisionProperties object.
			var stepPickAcquisitionSettingsAdjust = new StepAcquisitionSettingsAdjust(languageService, logService, visionEngineClientService,
				() => visionProjectInformation.Camera,
				() => visionProjectInformation.AcquisitionTool, 
				(VisionToolInstanceProperty p) => OnAcquisitionSettingUpdated(Process.Settings.PickProperties.VisionProperties ,p));

			var stepObjectFinderPickFiducialProperties = new StepObjectFinderFiducialProperties(languageService, logService, 
				Process.Settings.PickProperties.VisionProperties);
			var stepObjectFinderPickFiducialExecute = new StepObjectFinderFiducialExecute(languageService,logService,notificationService, visionEngineClientService,
				Process.Settings.PickProperties,() => visionProjectInformation.Camera,() => visionProjectInformation.FiducialProcess,() => visionProjectInformation.FiducialTool);

			var stepPickLocateFiducialObject = new StepLocateObjectFinderStereoLocation(languageService, logService, notificationService, 
				visionEngineClientService, robotVisionCalibrationService, controllerHelper, 1, 
				() => visionProjectInformation.Camera,
				() => visionProjectInformation.FiducialTool,
				() => visionProjectInformation.FiducialProcess,
				Process.Settings.PickProperties);

			// The last two arguments read and write TrainNewModel, so this step's choice goes
			// through the property setter and can add or remove stepTrainModel.
			var stepObjectFinderPickTrainSource = new StepObjectFinderTemplateSource(languageService, logService, visionEngineClientService, Process.Settings.PickProperties.VisionProperties,
						 () => TrainNewModel,v => TrainNewModel = v);


			
			// Kept as a field because it is the anchor after which stepTrainModel is inserted. It
			// gets its own translated titles to tell it apart from the earlier acquisition step of
			// the same type.
			stepPartUnderCamera = new StepAcquisitionSettingsAdjust(languageService, logService, visionEngineClientService,
				() => visionProjectInformation.Camera,
				() => visionProjectInformation.AcquisitionTool,
				(VisionToolInstanceProperty p) => OnAcquisitionSettingUpdated(Process.Settings.PickProperties.VisionProperties, p))
			{
				Title = Translate("CALVOBEX_Step_ObjectFinderObjectUnderCamera_Title"),
				TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderObjectUnderCamera_TableOfContents_Title"),
				Instructions = Translate("CALVOBEX_Step_ObjectFinderObjectUnderCamera_Instructions"),
				Details = Translate("CALVOBEX_Step_ObjectFinderObjectUnderCamera_Details")
			};
			// Not added below, because UpdateModelTrainingSteps inserts it only while
			// TrainNewModel is true.
			stepTrainModel = new StepObjectFinderTrainProperties(languageService, logService, notificationService, visionEngineClientService,
				()=>visionProjectInformation.Camera,Process.Settings.PickProperties.VisionProperties);

			var stepTeachPickPosition = new StepStaticPositionTeach(languageService, logService,
				notificationService,
				robotProcessDriver,
				"CALVOBEX_Step_ObjectFinderTeachPickPosition_Title",
				"CALVOBEX_Step_ObjectFinderTeachPickPosition_TableOfContents_Title",
				"CALVOBEX_Step_ObjectFinderTeachPickPosition_TableOfContents_Instructions",
				"CALVOBEX_Step_ObjectFinderTeachPickPosition_TableOfContents_Details",
				() => Process.Settings.PickProperties.Position,
				t => Process.Settings.PickProperties.Position = t);


			var stepObjectFinderPickLocateObject = new StepLocateObjectFinderObject(languageService, logService, notificationService,
				visionEngineClientService, robotVisionCalibrationService, controllerHelper,
				() => visionProjectInformation.Camera, 
				() => visionProjectInformation.ObjectLocationTool,
				() => visionProjectInformation.ObjectLocationProcess, 
				 Process.Settings.PickProperties,robotNumber);

			stepPlaceConfiguration = new StepObjectFinderPlaceConfiguration(languageService, logService, Process.Settings.PlaceProperties);
			stepPlaceApproachHeights = new StepAskApproachHeights(languageService, logService, Process.Settings.PlaceProperties.ApproachProperties);
			stepTeachStaticPlace = new StepStaticPositionTeach(languageService, logService,
				notificationService,
				robotProcessDriver,
				"CALVOBEX_Step_StaticPlacePosition_Title",
				"CALVOBEX_Step_StaticPlacePosition_TableOfContents_Title",
				"CALVOBEX_Step_StaticPlacePosition_TableOfContents_Instructions",
				"CALVOBEX_Step_StaticPlacePosition_TableOfContents_Details",
				() => Process.Settings.PlaceProperties.Position,
				t => Process.Settings.PlaceProperties.Position = t);

			stepAskPlacePalletDimensions = new StepAskPalletDimensions(languageService, logService, Process.Settings.PlaceProperties.PalletProperties);
			stepTeachPlacePalletOrigin = new StepTeachPalletOriginPosition(languageService, logService, notificationService,
				robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
			stepTeachPlacePalletX = new StepTeachPalletXPosition(languageService, logService, notificationService, robotProcessDriver,
				Process.Settings.PlaceProperties.PalletProperties, false);
			stepTeachPlacePalletY = new StepTeachPalletYPosition(languageService, logService, notificationService, robotProcessDriver,
				Process.Settings.PlaceProperties.PalletProperties, false);
			stepTeachPlacePalletZ = new StepTeachPalletZPosition(languageService, logService, notificationService, robotProcessDriver,
				Process.Settings.PlaceProperties.PalletProperties, false);


			var stepGenerate = new StepGenerate(languageService, logService, this, Process, Process.GenerateCommand);
			var stepCompleted = new StepCompleted(languageService, logService);

			// This base order holds the unconditional steps plus stepDumnpPositionTeach, which
			// UpdateDumpPositionSteps may remove again. The conditional steps are placed relative
			// to their anchors afterwards.
			ProcessSteps.Add(stepOverview);
			ProcessSteps.Add(stepProjectProperties);
			ProcessSteps.Add(stepGripperProperties);
			ProcessSteps.Add(stepTeachSafePosition);
			ProcessSteps.Add(stepAskUserDump);
			ProcessSteps.Add(stepDumnpPositionTeach);

			// Pick section. When stepTrainModel is inserted, it lands between stepPartUnderCamera
			// and stepObjectFinderPickLocateObject.
			ProcessSteps.Add(stepTeachPickPicturePosition);
			ProcessSteps.Add(stepPickAcquisitionSettingsAdjust);
			ProcessSteps.Add(stepObjectFinderPickFiducialProperties);
			ProcessSteps.Add(stepObjectFinderPickFiducialExecute);
			ProcessSteps.Add(stepPickLocateFiducialObject);
			ProcessSteps.Add(stepObjectFinderPickTrainSource);
			ProcessSteps.Add(stepPartUnderCamera);
			ProcessSteps.Add(stepObjectFinderPickLocateObject);
			ProcessSteps.Add(stepTeachPickPosition);

			// stepPlaceApproachHeights is the anchor for the place steps, so those steps land
			// between it and stepGenerate.
			ProcessSteps.Add(stepPlaceConfiguration);
			ProcessSteps.Add(stepPlaceApproachHeights);

			ProcessSteps.Add(stepGenerate);
			ProcessSteps.Add(stepCompleted);

			// Starts the wizard on the overview step, the first entry added above.
			CurrentStep = ProcessSteps.First();

			// Applies the dump rule and the place rule to the freshly built list. The training
			// rule is applied by the constructor after this returns.
			UpdateAvailableSteps();
		}

		private void UpdateAvailableSteps()
		{
			UpdateDumpPositionSteps();
			UpdatePickPlaceSteps();
		}

		private void UpdateModelTrainingSteps()
		{
			// With TrainNewModel true, stepTrainModel goes right after stepPartUnderCamera. With
			// it false, stepTrainModel is removed and nothing is added, because the negative list
			// is empty.
			UpdateConditionalProcessSteps(() => TrainNewModel, 
				stepPartUnderCamera, 
				new StepBase []{ stepTrainModel }, 
				new StepBase[] { });
		}

		private void UpdateDumpPositionSteps()
		{
			// If UseDumpPosition is false, stepDumnpPositionTeach is removed. If it is true, the
			// step is put back after stepAskUserDump unless it is already present.
			UpdateConditionalProcessSteps(() => Process.Settings.InitialPositionProperties.UseDumpPosition, 
				stepAskUserDump,
				new StepBase[] { stepDumnpPositionTeach },
				new StepBase[] { });
		}

		private void UpdatePickPlaceSteps()
		{
			// The returned last-inserted step is not used here.
			UpdatePickPlaceProcessSteps(Process.Settings.PlaceProperties, this.stepPlaceApproachHeights,this.stepTeachStaticPlace, this.stepAskPlacePalletDimensions, this.stepTeachPlacePalletOrigin,
				this.stepTeachPlacePalletX, this.stepTeachPlacePalletY, this.stepTeachPlacePalletZ);
		}

		private void UpdateConditionalProcessSteps(Func<bool> checkFunction, StepBase anchorStep, IEnumerable<StepBase> positiveSteps, IEnumerable<StepBase> negativeSteps)
		{
			// The condition is read once, so the choice below reflects the setting at the moment
			// of this call.
			var check = checkFunction();

			var excludeSteps = new List<StepBase>();
			var includeSteps = new List<StepBase>();

			if (check)
			{
				excludeSteps.AddRange(negativeSteps);
				includeSteps.AddRange(positiveSteps);
			}
			else
			{
				excludeSteps.AddRange(positiveSteps);
				includeSteps.AddRange(negativeSteps);
			}

			// The anchor position is taken before any removal. In every call in this class, the
			// removed steps follow their anchor, so the index still points at the anchor.
			var anchorStepIndex = ProcessSteps.IndexOf(anchorStep);
			ProcessSteps.RemoveRange(excludeSteps);

			// Each step is inserted at the same index, just after the anchor, so inserting in
			// reverse restores the given order. For example, [A, B] reversed to [B, A] gives
			// anchor, B, then anchor, A, B.
			includeSteps.Reverse();

			// Insert reversed list after the anchor step
			foreach (var step in includeSteps)
			{
				// A step that is already in the list is skipped and keeps its current position, so
				// repeated updates never add duplicates.
				if (!ProcessSteps.Contains(step))
					ProcessSteps.Insert(anchorStepIndex + 1, step);
			}
		}

		/// <summary>
		/// Static mode shows only the static place teach step. Pallet mode shows dimensions, origin
		/// and X, adds Y for OriginXY, and adds Y and Z for OriginXYZ. Every pallet mode not listed
		/// falls into the default branch and gets only origin and X. The steps go in after the
		/// approach-heights anchor.
		/// </summary>
		private StepBase UpdatePickPlaceProcessSteps(
			ObjectFinderPlaceProperties properties,
			StepBase anchorStep,
			StepBase staticStep,
			StepBase	palletDimensionSteps,
			StepBase palletTeachOriginStep,
			StepBase palletTeachXStep,
			StepBase palletTeachYStep,
			StepBase palletTeachZStep
		)
		{
			// Any place mode other than Static takes the pallet branch.
			var isStatic = (properties.Mode == ObjectFinderPlaceMode.Static);

			var excludeSteps = new List<StepBase>();
			var includeSteps = new List<StepBase>();

			if (isStatic)
			{
				excludeSteps.Add(palletDimensionSteps);
				excludeSteps.Add(palletTeachOriginStep);
				excludeSteps.Add(palletTeachXStep);
				excludeSteps.Add(palletTeachYStep);
				excludeSteps.Add(palletTeachZStep);
				includeSteps.Add(staticStep);
			}
			else
			{
				excludeSteps.Add(staticStep);
				includeSteps.Add(palletDimensionSteps);
				includeSteps.Add(palletTeachOriginStep);

				includeSteps.Add(palletTeachXStep);

				switch (properties.PalletProperties.Mode)
				{
					case PalletMode.OriginXY:
						includeSteps.Add(palletTeachYStep);
						excludeSteps.Add(palletTeachZStep);
						break;

					case PalletMode.OriginXYZ:
						includeSteps.Add(palletTeachYStep);
						includeSteps.Add(palletTeachZStep);
						break;

					// Any PalletMode value not matched above is handled here, not only OriginX.
					default: // OriginX
						excludeSteps.Add(palletTeachYStep);
						excludeSteps.Add(palletTeachZStep);
						break;
				}

			}

			// The anchor index is again taken before removal. Here the excluded steps sit after
			// stepPlaceApproachHeights, so the index is unaffected.
			var anchorStepIndex = ProcessSteps.IndexOf(anchorStep);
			ProcessSteps.RemoveRange(excludeSteps);

			// Insert list in order after the anchor step
			foreach (var step in includeSteps)
			{
				// Unlike the reversed insertion above, each step goes one slot further on. With
				// the anchor at index 16 and [dimensions, origin, X, Y] to add, they land at 17,
				// 18, 19 and 20.
				if (!ProcessSteps.Contains(step))
					ProcessSteps.Insert(anchorStepIndex + 1, step);
				// The index advances even when a step is skipped as already present. An existing
				// step therefore keeps its slot, and the next step goes after it.
				anchorStepIndex ++;
			}

			// the returning step is the last step for this component of the application
			// it is used to make sure that future components are inserted after this component
			return includeSteps.Last();


		}

		private void OnAcquisitionSettingUpdated(ObjectFinderVisionProperties visionProperty, VisionToolInstanceProperty toolProperty )
		{
			// Property names are matched case-insensitively, so "Exposure" and "EXPOSURE" both
			// update Exposure. Names other than exposure and brightness are ignored.
			if (string.Compare(toolProperty.PropertyName, "exposure", ignoreCase: true) == 0)
			{
				visionProperty.Exposure = toolProperty.CurrentValueAsInt32;
			}

			if (string.Compare(toolProperty.PropertyName, "brightness", ignoreCase: true) == 0)
			{
				visionProperty.Brightness = toolProperty.CurrentValueAsInt32;
			}
		}

		private void Settings_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Any change named "Mode" that the Settings object raises rebuilds the place steps.
			if (e.PropertyName == "Mode" || e.PropertyName == "Mode")
			{
				UpdatePickPlaceSteps();
			}

			// nameof yields "UseDumpPosition", so only a change raised under that exact name
			// rebuilds the dump steps.
			if (e.PropertyName == nameof(Process.Settings.InitialPositionProperties.UseDumpPosition))
			{
				UpdateDumpPositionSteps();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The sample process is disposed first, then the base class runs its own disposal.
			Process.Dispose();
			base.Dispose(disposing);
		}
	}
}
