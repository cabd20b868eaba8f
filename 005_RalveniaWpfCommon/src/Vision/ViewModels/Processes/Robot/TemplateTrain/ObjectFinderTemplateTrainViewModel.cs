/*
 * Builds and runs the object-finder template training wizard. The constructor creates the training
 * process, gives it a WPF dispatcher, initializes it and loads its saved settings. It then
 * subscribes to the process events and builds the ordered step list. The offset step sits right
 * after the train step only while the template's UseOffset is true, and UpdateSteps restores that
 * rule at start-up and after every UseOffset change. A SolutionGenerated notification moves the
 * wizard forward on its own, and disposal saves the settings before the process is disposed.
 */
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Processes.Vision.ObjectFinding;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain.Steps;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain
{
	internal class ObjectFinderTemplateTrainViewModel : UIRobotProcess
	{
		/// <summary>
		/// Gives the steps and the view access to the one training process owned by this view
		/// model; the connect step receives it through this property.
		/// </summary>
		public ObjectFinderTrainProcess Process
		{
			get
			{
				return trainProcess;
			}
		}

		/// <summary>
		/// The process must be created, initialized and loaded with settings before InitializeSteps
		/// runs, because several steps are built from Process.Settings.
		/// </summary>
		public ObjectFinderTemplateTrainViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, ISettingsService settingsService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, RemoteCamera camera, ObjectFinderTemplateInformation template, bool isNewTemplate)
			: base(languageService, logService, notificationService, robotCommService.Helper)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.settingsService = settingsService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;
			this.isNewTemplate = isNewTemplate;

			trainProcess = new ObjectFinderTrainProcess(languageService, logService, communicationService, robotCommService, camera, template);
			trainProcess.Dispatcher = new WpfProcessDispatcher();
			trainProcess.Initialize();
			trainProcess.Settings.Load(settingsService);

			// Errors raised by the process are shown through the base view model's DisplayError.
			trainProcess.ErrorDetected += ex =>
			{
				DisplayError(ex);
			};

			// These handlers are attached only after InitializeSteps, so solveStep and
			// offsetSetStep already exist when a notification arrives.
			trainProcess.Settings.PropertyChanged += Settings_PropertyChanged;
			InitializeSteps();
			trainProcess.Settings.TemplateInformation.PropertyChanged += TemplateInformation_PropertyChanged;
		}

		private void InitializeSteps()
		{
			// Steps are created in display order. Only solveStep and offsetSetStep are kept in
			// fields, because UpdateSteps and GetNextStep need them later.
			StepRobotConnect<ObjectFinderTrainSettings> connectStep = new StepRobotConnect<ObjectFinderTrainSettings>(languageService, logService, Process, NextStepCommand);
			StepSelectVisionTool selectVisionToolStep = new StepSelectVisionTool(languageService, logService, Process.Settings);
			StepTeachPicturePosition snapStep = new StepTeachPicturePosition(languageService, logService, robotCommService, Process.Settings);
			StepAdjustAcquisitionSettings adjustAcquisitionStep = new StepAdjustAcquisitionSettings(languageService, logService, communicationService, Process.Settings);
			StepSelectObjectFinderTemplateOptions selectOptionsStep = new StepSelectObjectFinderTemplateOptions(languageService, logService);
			solveStep = new StepObjectFinderTemplateTrain(languageService, logService, trainProcess);
			// The details text differs between training a new template and retraining an existing
			// one.
			solveStep.Details = isNewTemplate ? Translate("PV_Step_StepObjectFinderTemplateTrain_NewDetails") : Translate("PV_Step_StepObjectFinderTemplateTrain_Details");

			offsetSetStep = new StepObjectFinderOffsetSet(languageService, logService, trainProcess);
			StepComplete completeStep = new StepComplete(languageService, logService);
			completeStep.Details = Translate("PV_Step_Complete_ObjectFinderTemplateTrainViewModelDetails");
			// After completion the user cannot step back into the wizard.
			completeStep.IsPreviousAvailable = false;

			// All eight steps are added, including the offset step. UpdateSteps below then removes
			// the offset step when UseOffset is false, which leaves seven.
			ProcessSteps.Add(connectStep);
			ProcessSteps.Add(selectVisionToolStep);
			ProcessSteps.Add(snapStep);
			ProcessSteps.Add(adjustAcquisitionStep);
			ProcessSteps.Add(selectOptionsStep);
			ProcessSteps.Add(solveStep);
			ProcessSteps.Add(offsetSetStep);
			ProcessSteps.Add(completeStep);

			UpdateSteps();

			// The wizard always starts at the robot connect step.
			CurrentStep = ProcessSteps.First();
		}

		/// <summary>
		/// Keeps the offset step in the list only while UseOffset is true. It is inserted directly
		/// after the train step: if solveStep is at index 5, offsetSetStep goes to index 6. The
		/// Contains checks make repeated calls harmless.
		/// </summary>
		private void UpdateSteps()
		{
			if (trainProcess.Settings.TemplateInformation.UseOffset)
			{
				if (!ProcessSteps.Contains(offsetSetStep))
				{
					int solveIndex = ProcessSteps.IndexOf(solveStep);
					ProcessSteps.Insert(solveIndex + 1, offsetSetStep);
				}
			}
			else
			{
				if (ProcessSteps.Contains(offsetSetStep))
				{
					ProcessSteps.Remove(offsetSetStep);
				}
			}
		}

		protected override StepBase GetNextStep()
		{
			StepBase result = base.GetNextStep();

			if (result == solveStep && !isNewTemplate)
			{
				communicationService.ShowObjectFinderTemplatePicture("@Edit");
			}

			return result;
		}

		/// <summary>
		/// Settings are saved before the process is disposed, and this happens whatever the value
		/// of disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			trainProcess.Settings.Save(settingsService);
			trainProcess.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Any SolutionGenerated notification, whatever its value, queues NextStepCommand through
		/// BeginInvoke, so a finished training advances the wizard without a click.
		/// </summary>
		private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(trainProcess.Settings.SolutionGenerated))
			{
				BeginInvoke(() =>
				{
					NextStepCommand.Execute();
				});
			}
		}

		/// <summary>
		/// A UseOffset change queues UpdateSteps through BeginInvoke, so the step list is changed
		/// inside that queued call rather than directly inside the event.
		/// </summary>
		private void TemplateInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(trainProcess.Settings.TemplateInformation.UseOffset))
			{
				BeginInvoke(() =>
				{
					UpdateSteps();
				});
			}
		}

		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly ISettingsService settingsService;
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly bool isNewTemplate;

		private readonly ObjectFinderTrainProcess trainProcess;

		/// <summary>
		/// Kept as fields so UpdateSteps can find and reinsert these steps, and GetNextStep can
		/// recognize the train step.
		/// </summary>
		private StepBase solveStep;
		private StepBase offsetSetStep;
	}
}
