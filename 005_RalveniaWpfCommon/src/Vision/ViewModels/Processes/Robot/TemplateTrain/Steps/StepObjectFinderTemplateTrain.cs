/*
 * Training step of the template wizard. It shows translated texts and enables navigation from the
 * training state. It listens to the process and its TrainCommand, and on IsComplete or IsRunning
 * notifications it queues UpdateStates through BeginInvoke.
 */
using System.ComponentModel;
using Ralvenia.Common.Communication.Processes.Vision.ObjectFinding;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain.Steps
{
	internal class StepObjectFinderTemplateTrain : StepBase
	{
		public StepObjectFinderTemplateTrain(ILanguageService languageService, ILogService logService, ObjectFinderTrainProcess trainProcess)
			: base(languageService, logService, nameof(StepObjectFinderTemplateTrain) + "Template")
		{
			IsPreviousAvailable = true;
			this.trainProcess = trainProcess;

			Title = Translate("PV_Step_StepObjectFinderTemplateTrain_Title");
			TableOfContentsTitle = Translate("PV_Step_StepObjectFinderTemplateTrain_TableOfContents_Title");
			Instructions = Translate("PV_Step_StepObjectFinderTemplateTrain_Instructions");

			this.trainProcess.PropertyChanged += TrainProcess_PropertyChanged;
			this.trainProcess.TrainCommand.PropertyChanged += TrainProcess_PropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			trainProcess.PropertyChanged -= TrainProcess_PropertyChanged;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Next is enabled only when training is idle and a solution exists. Previous is enabled
		/// only when training is idle and no solution exists yet. While TrainCommand runs, both are
		/// disabled.
		/// </summary>
		private void UpdateStates()
		{
			IsNextAvailable = !trainProcess.TrainCommand.IsRunning && trainProcess.Settings.SolutionGenerated;
			IsPreviousAvailable = !trainProcess.TrainCommand.IsRunning && !trainProcess.Settings.SolutionGenerated;
		}

		/// <summary>
		/// Notifications for other properties are ignored.
		/// </summary>
		private void TrainProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(trainProcess.IsComplete) || e.PropertyName == nameof(trainProcess.IsRunning))
			{
				BeginInvoke(() =>
				{
					UpdateStates();
				});
			}
		}

		private readonly ObjectFinderTrainProcess trainProcess;
	}
}
