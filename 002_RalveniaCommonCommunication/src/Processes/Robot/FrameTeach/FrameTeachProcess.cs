/*
 * Teaches a robot user frame from three recorded poses: an origin, a point along positive X and a
 * point along positive Y. Three ReadRobotPositionCommand instances share OnRecord and differ only
 * by the index 0, 1 or 2 that selects which setting to fill. CalculateFrameCommand becomes
 * available once all three points differ from the default transform, rejects X or Y points closer
 * than 5 to the origin, and stores the result in Settings.CalculatedLocation. Re-recording any
 * point clears IsComplete until the frame is calculated again.
 */
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Robot.FrameTeach
{
    public class FrameTeachProcess : RobotProcessBase<FrameTeachSettings>
    {
        private readonly ILogService logService;

        /// <summary>
        /// Default-constructed like the three points in FrameTeachSettings, so CanCalculateFrame
        /// can treat a point still equal to it as not yet recorded.
        /// </summary>
        private readonly GplTransform identityTransform;

        public ReadRobotPositionCommand RecordOriginCommand { get; private set; }
        public ReadRobotPositionCommand RecordPositiveXCommand { get; private set; }
        public ReadRobotPositionCommand RecordPositiveYCommand { get; private set; }
        public DelegateCommand CalculateFrameCommand { get; private set; }

        public FrameTeachProcess(ILanguageService languageService, ILogService logService, Controllers.ControllerHelper controllerHelper, int robotNumber)
            : this(languageService, logService, new RobotProcessControllerDriver(controllerHelper, robotNumber))
        {
        }

        public FrameTeachProcess(ILanguageService languageService, ILogService logService, IRobotProcessDriver robotProcessDriver)
            : base(languageService, logService, robotProcessDriver)
        {
            this.logService = logService;
            Settings = new FrameTeachSettings(languageService, logService);
            identityTransform = new GplTransform();
        }

        protected override void InitializeCommands()
        {
            CalculateFrameCommand = new DelegateCommand(OnCalculateFrame, CanCalculateFrame);
            // Errors the command reports through ErrorDetected are passed on to the process's own
            // error handling.
            CalculateFrameCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The index argument is handed back to OnRecord, which maps 0 to the origin, 1 to
            // positive X and 2 to positive Y.
            RecordOriginCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 0, OnRecord);
            RecordOriginCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            RecordPositiveXCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 1, OnRecord);
            RecordPositiveXCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            RecordPositiveYCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 2, OnRecord);
            RecordPositiveYCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            base.InitializeCommands();
        }

        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            CalculateFrameCommand.RaiseCanExecuteChanged();
            RecordOriginCommand.RaiseCanExecuteChanged();
            RecordPositiveXCommand.RaiseCanExecuteChanged();
            RecordPositiveYCommand.RaiseCanExecuteChanged();
        }

        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            // These names match the ones FrameTeachSettings passes to UpdateValue. A newly
            // recorded point makes any earlier frame stale, so the process is marked incomplete,
            // while a change to CalculatedLocation does not reset it.
            if (propertyName == "XLocation" || propertyName == "YLocation" || propertyName == "OriginLocation")
            {
                IsComplete = false;
            }

            // Raised for every setting change because CanCalculateFrame reads all three points.
            CalculateFrameCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only when each of the three points is at a nonzero distance from the default
        /// transform, meaning each has been recorded to something other than its starting value.
        /// </summary>
        private bool CanCalculateFrame()
        {
            return
                GplTransform.DistanceBetween(identityTransform, Settings.OriginLocation) > 0 &&
                GplTransform.DistanceBetween(identityTransform, Settings.XLocation) > 0 &&
                GplTransform.DistanceBetween(identityTransform, Settings.YLocation) > 0;
        }

        private void OnCalculateFrame()
        {
            // Do some GPL math to figure out this calculation
            if (GplTransform.DistanceBetween(Settings.OriginLocation, Settings.XLocation) < 5 ||
                GplTransform.DistanceBetween(Settings.OriginLocation, Settings.YLocation) < 5)
            {
                throw new ArgumentException(Translate("Common_FrameTeachProcess_PointsTooClose"));
            }

            // Only the X, Y and Z positions of the recorded transforms build the frame; their
            // orientations are not passed on.
            GplVector o = new GplVector(Settings.OriginLocation.X, Settings.OriginLocation.Y, Settings.OriginLocation.Z);
            GplVector a = new GplVector(Settings.XLocation.X, Settings.XLocation.Y, Settings.XLocation.Z);
            GplVector b = new GplVector(Settings.YLocation.X, Settings.YLocation.Y, Settings.YLocation.Z);
            var calculatedTransform = new GplTransform(o, a, b);

            Settings.CalculatedLocation = calculatedTransform;
            // Set here only after CalculatedLocation has been assigned.
            IsComplete = true;
        }

        private void OnRecord(int index, GplTransform toolTransform, GplTransform location)
        {
            // The assignment is posted through BeginInvoke rather than run inside the callback, as
            // ConfigureSafetyZoneProcess does. An index outside 0 to 2 leaves every setting
            // unchanged.
            Action action = new Action(() =>
                {
                    switch (index)
                    {
                        case 0: // Origin
                            Settings.OriginLocation = location;
                            break;
                        case 1: // X Positive
                            Settings.XLocation = location;
                            break;
                        case 2: // Y Positive
                            Settings.YLocation = location;
                            break;
                        default:
                            return;
                    }
                });

            BeginInvoke(action);
        }
    }
}
