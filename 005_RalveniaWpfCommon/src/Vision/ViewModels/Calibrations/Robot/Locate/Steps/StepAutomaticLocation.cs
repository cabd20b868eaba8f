/*
 * Wizard step that hosts the automatic locate run. It watches the shared LocateAutoCommand and
 * enables Next only once no run is active and a target position is defined. Previous is locked
 * while a run is in progress.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate.Steps
{
	internal class StepAutomaticLocation : Robot.Steps.StepBase
	{
		private readonly LocateCalibrationSettings settings;
		private readonly LocateAutoCommand locateCommand;

		public StepAutomaticLocation(ILanguageService languageService, ILogService logService, LocateCalibrationSettings settings, LocateAutoCommand locateCommand)
	: base(languageService, logService, "StepAutomaticLocationTemplate")
		{
			this.settings = settings;
			this.locateCommand = locateCommand;

			IsPreviousAvailable = true;

			Title = Translate("PV_Step_AutomaticLocation_Title");
			TableOfContentsTitle = Translate("PV_Step_AutomaticLocation_TableOfContents_Title");
			Instructions = Translate("PV_Step_AutomaticLocation_Instructions");
			Details = Translate("PV_Step_AutomaticLocation_Details");

			this.locateCommand.PropertyChanged += LocateCommand_PropertyChanged;
		}

		private void LocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(LocateAutoCommand.IsRunning))
			{
				BeginInvoke(() => 
				{ 
					UpdateStates();
				});
			}
		}

		private void UpdateStates()
		{
			// States are recomputed only on IsRunning changes, so a position set while the command
			// is idle does not enable Next until a run starts or stops.
			IsNextAvailable = !locateCommand.IsRunning && settings.IsVisionTargetPositionDefined;
			IsPreviousAvailable = !locateCommand.IsRunning;
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			// The command is shared with the view model, so the handler is removed here.
			locateCommand.PropertyChanged -= LocateCommand_PropertyChanged;

			base.Dispose(disposing);
		}
	}
}
