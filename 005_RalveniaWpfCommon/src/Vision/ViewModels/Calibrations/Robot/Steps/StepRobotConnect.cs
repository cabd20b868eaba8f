using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
	/// <summary>
	/// Step in a Robot calibration supporting connecting to the robot.
	/// </summary>
	internal class StepRobotConnect : StepBase
	{
		private readonly IRobotVisionCalibrationService robotCommService;

		/// <summary>
		/// Creates a new <see cref="StepRobotConnect"/>.
		/// </summary>
		/// <param name="languageService">Th <see cref="ILanguageService"/> to use.</param>
		/// <param name="logService">The <see cref="ILogService"/> to use.</param>
		/// <param name="robotCommService">The <see cref="IRobotVisionCalibrationService"/> to use.</param>
		public StepRobotConnect(ILanguageService languageService, ILogService logService, IRobotVisionCalibrationService robotCommService)
			: base(languageService, logService, "StepRobotConnectTemplate")
		{
			this.robotCommService = robotCommService;

			Title = Translate("PV_Step_RobotConnect_Title");
			TableOfContentsTitle = Translate("PV_Step_RobotConnect_TableOfContents_Title");
			Instructions = Translate("PV_Step_RobotConnect_Instructions");
			Details = Translate("PV_Step_RobotConnect_Details");

			// This is the first step in the wizard, so there is no earlier step to return to.
			IsPreviousAvailable = false;

			// Next follows the service's IsConnected. The handler is detached in Dispose, because
			// the service can outlive the step.
			this.robotCommService.PropertyChanged += RobotCommService_PropertyChanged;
			UpdateStates();
		}

		/// <summary>
		/// Other property changes on the service are ignored. Only the connection state affects
		/// this step.
		/// </summary>
		private void RobotCommService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IRobotVisionCalibrationService.IsConnected))
			{
				BeginInvoke(() => { UpdateStates(); });
			}
		}

		private void UpdateStates()
		{
			// Next follows the current connection state. This is called when the step is built
			// and again on every IsConnected change.
			IsNextAvailable = robotCommService.IsConnected;
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			robotCommService.PropertyChanged -= RobotCommService_PropertyChanged;

			base.Dispose(disposing);
		}
	}
}
