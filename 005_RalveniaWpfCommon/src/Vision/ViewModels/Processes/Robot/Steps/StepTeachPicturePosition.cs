/*
 * Wizard step that checks whether the robot stands at the taught picture position. While the step
 * is selected, a BackgroundMonitor runs the BackgroundMonitor method. That method requests the
 * robot's location whenever the robot service is connected and not busy. The callback is passed
 * through BeginInvoke to UpdateStates. UpdateStates enables Next only if the picture position is
 * defined and the location, tool and picture position combine to a transform with every component
 * within 10.
 */
using System;
using System.Linq;

using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    internal class StepTeachPicturePosition : StepBase
    {
        /// <summary>
        /// Created with the BackgroundMonitor method as its callback; it is started and stopped by
        /// step selection.
        /// </summary>
        private readonly BackgroundMonitor backgroundMonitor;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly VisionSettings settings;

        public StepTeachPicturePosition(ILanguageService languageService, ILogService logService, IRobotVisionCalibrationService robotCommService, VisionSettings settings)
            : base(languageService, logService, "StepTeachPicturePositionTemplate")
        {
            this.robotCommService = robotCommService;
            this.settings = settings;

            Title = Translate("PV_Step_TeachPicturePosition_Title");
            TableOfContentsTitle = Translate("PV_Step_TeachPicturePosition_TableOfContents_Title");
            Instructions = Translate("PV_Step_TeachPicturePosition_Instructions");
            Details = Translate("PV_Step_TeachPicturePosition_Details");
            IsPreviousAvailable = true;

            backgroundMonitor = new BackgroundMonitor(logService, BackgroundMonitor);

            this.settings.PropertyChanged += Settings_PropertyChanged;
        }

        protected override void OnSelected()
        {
            // The location checks run only while this step is selected.
            backgroundMonitor.Start();

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            backgroundMonitor.Stop();

            base.OnUnselected();
        }

        private void BackgroundMonitor()
        {
            // While the service is running or disconnected, no request is made and Next keeps its
            // last value.
            if (!robotCommService.IsRunning && robotCommService.IsConnected)
                robotCommService.GetRobotLocation(settings.RobotNumber, CheckCurrentLocation);
        }

        private void CheckCurrentLocation(GplLocation location, GplTransform tool)
        {
            // The location result is passed on through BeginInvoke rather than applied in the
            // callback's own context.
            BeginInvoke(new Action(() => CheckCurrentLocationInternal(location, tool)));
        }

        private void CheckCurrentLocationInternal(GplLocation location, GplTransform tool)
        {
            UpdateStates(location, tool);
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A newly taught position asks the monitor to refresh, so the check is redone against
            // the new target.
            if (e.PropertyName == nameof(settings.PicturePosition))
                backgroundMonitor.Refresh();
        }

        private void UpdateStates(GplLocation location, GplTransform toolTransform)
        {
            // A null or undefined picture position keeps Next off whatever the robot's location.
            if (!(settings.PicturePosition?.IsDefined ?? false))
                IsNextAvailable = false;
            else
            {
                // Combines the current location with the negated tool transform and the negated
                // picture-position transform; each component of the result is tested.
                GplTransform expectedTransform = (GplTransform)location * (-toolTransform) * (-(GplTransform)settings.PicturePosition);

                // The test is strict. A component of 10 or -9.5 passes, while 10.1 makes
                // outsideTolerance true and disables Next.
                bool outsideTolerance = expectedTransform.ToArray().Any(comp => Math.Abs(comp) > 10);

                IsNextAvailable = !outsideTolerance;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the settings handler is removed here.
            settings.PropertyChanged -= Settings_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
