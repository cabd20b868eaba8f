using System;
using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Processes.Vision;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    // Defines the step used to allow the user to set the robot to the picture position for one of the stations.
    class StepMovePicturePosition : StepBase
    {
        // Maximum allowed difference from the picture position.
        private const int acceptableDifferenceInmm = 10;

        // Reference to the background monitor used to poll the robot.
        private readonly BackgroundMonitor backgroundMonitor;

        // Reference to the robot comm service.
        private readonly IRobotVisionCalibrationService robotCommService;

        // Reference to the vision settings.
        private readonly VisionSettings settings;

        public StepMovePicturePosition(ILanguageService languageService, ILogService logService, IRobotVisionCalibrationService robotCommService, VisionSettings settings, bool forLocatingTargetAfterAlignment)
            : base(languageService, logService, "StepMovePicturePositionTemplate")
        {
            this.robotCommService = robotCommService;
            this.settings = settings;

            this.IsPreviousAvailable = true;

            this.Title = Translate("PV_Step_MovePicturePosition_Title");
            this.TableOfContentsTitle = Translate("PV_Step_MovePicturePosition_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_MovePicturePosition_Instructions");

            if (forLocatingTargetAfterAlignment)
                this.Details = Translate("PV_Step_MovePicturePosition_Details_TargetAfterAlignment");
            else
                this.Details = Translate("PV_Step_MovePicturePosition_Details");

            // The monitor repeatedly calls BackgroundMonitor. It runs only between OnSelected and
            // OnUnselected.
            this.backgroundMonitor = new BackgroundMonitor(logService, BackgroundMonitor);
        }

        protected override void OnSelected()
        {
            // Starting polling the robot to see if the robot has been moved to the accepted picture location.
            this.backgroundMonitor.Start();
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            // Stop polling the robot.
            this.backgroundMonitor.Stop();
            base.OnUnselected();
        }

        /// <summary>
        /// Skips the poll while the robot service is busy or disconnected, so requests do not pile
        /// up.
        /// </summary>
        private void BackgroundMonitor()
        {
            // Get the location from the robot.
            if (!this.robotCommService.IsRunning && this.robotCommService.IsConnected)
                this.robotCommService.GetRobotLocation(this.settings.RobotNumber, UpdateLocation);
        }

        /// <summary>
        /// The result callback can arrive off the UI thread, so the button state is set through
        /// BeginInvoke.
        /// </summary>
        private void UpdateLocation(GplLocation location, GplTransform toolTransform)
        {
            this.BeginInvoke(() => UpdateLocationInternal(location, toolTransform));
        }

        private void UpdateLocationInternal(GplLocation location, GplTransform toolTransform)
        {
            // Set the next button availability if the robot is in the correct location.
            var diff = (location * -toolTransform * -this.settings.PicturePosition).ToArray();
            bool notWithinRange = diff.Any(comp => Math.Abs(comp) > acceptableDifferenceInmm);
            this.IsNextAvailable = !notWithinRange;
        }
    }
}
