#region

using System.Diagnostics;
using System.Threading;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

#endregion

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
	/// <summary>
	///   A task that executes the classification solution model task by using the vision
	///   engine vision application to run a vision process by using the vision engine trigger
	///   method.  This uses the Robot's vision calibration interface to run the process.
	/// </summary>
	public class ClassifierSolveCommand : ClassifierCommandBase
	{
		#region Fields

		private readonly ILanguageService languageService;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly IVisionEngineClientService communicationService;
		/// <summary>
		/// Disabled during the solve so that folder changes are not picked up while the model is
		/// built.
		/// </summary>
		private readonly DirectoryMonitor directoryMonitor;
        private readonly ClassifierTrainSettings settings;

        #endregion

        #region Is Solving

        private bool isSolving;

		/// <summary>
		///   Indicates whether the classifier is currently solving.  The indication is secondary to the
		///   command being run.  The command will run until either canceled or the generation of the solution
		///   file is complete.  This indicates that the solution file is being created.
		/// </summary>
		public bool IsSolving
		{
			get => isSolving;
			private set
			{
				if (value != isSolving)
				{
					isSolving = value;
					OnPropertyChanged(nameof(IsSolving));
				}
			}
		}

		#endregion

		#region Constructors

		public ClassifierSolveCommand(ILogService logService,
									  ILanguageService languageService,
									  IVisionEngineClientService communicationService,
									  IRobotVisionCalibrationService robotCommService,
									  DirectoryMonitor directoryMonitor,
									  ClassifierTrainSettings settings)
			: base(logService, communicationService, robotCommService, settings)
		{
			this.languageService = languageService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;
			this.directoryMonitor = directoryMonitor;
			this.settings = settings;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The ratio check comes before the directory monitor is disabled and any setting is sent,
		/// so an unbalanced set aborts with nothing changed on the robot or the monitor.
		/// </summary>
		protected override void OnExecute()
		{
			ValidateImageRatio();
			directoryMonitor.Disable();

			InitializeSettings();
			
			// Setup a handler to update the solution generated setting that is called once the solution is generated
			void HandleSolved() => settings.SolutionGenerated = true;
			robotCommService.SolveClassifier(HandleSolved);

			// Wait for the solution to be completed, indicating that it is solving once 5 seconds have elapsed
			var stopwatch = Stopwatch.StartNew();
			while (robotCommService.IsRunning)
			{
				// IsSolving turns on only after 5 s of running, so short runs never show it. The
				// stopwatch stops once it is set.
				if (!IsSolving && stopwatch.ElapsedMilliseconds > 5000)
				{
					IsSolving = true;
					stopwatch.Stop();
				}
				Thread.Sleep(100);
			}
			IsSolving = false;

			// Copy the edit model to the actual model file since the implementation does not do so
			if (settings.SolutionGenerated)
			{
				communicationService.DeleteClassifierModel(settings.ModelInformation.Name);
				Wait(() => !communicationService.IsRunning, 10000);
				communicationService.CopyClassifierModel("@Edit", settings.ModelInformation.Name);
				Wait(() => !communicationService.IsRunning, 10000);
			}
			else
			{
				// The monitor is enabled again only when no solution was made; after a successful
				// solve it stays disabled.
				directoryMonitor.Enable();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		///   Validate that the image ratio is about equal so that we can ensure that an adequate solution
		///   file is generated.  Throw an exception to prevent the solution if not sufficient.
		/// </summary>
		private void ValidateImageRatio()
		{
			// If either count has never been reported, the check is skipped and the solve goes
			// ahead.
			if (!settings.PositiveImageCountInitialized || !settings.NegativeImageCountInitialized)
			{
				// Images counts not initialized
				return;
			}

			bool hasError;
			if (settings.TotalPositiveImages == 0 || settings.TotalNegativeImages == 0)
			{
				// If either is 0 then we have an error because we need some of both images
				hasError = true;
			}
			else
			{
				// Otherwise the counts must be within a factor of two of each other
				var ratio = (double)settings.TotalPositiveImages / settings.TotalNegativeImages;
				hasError = ratio < 0.5 || ratio > 2.0;
			}

			if (hasError)
			{
				// The exception ends OnExecute before anything is sent to the robot.
				throw new System.InvalidOperationException(languageService.GetLanguageText("PV_AddClassifierSampleControl_TrainingWarning"));
			}
		}

        #endregion
    }
}
