using System.Collections.Generic;
using System.ComponentModel;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.RobotComm;

namespace Ralvenia.Common.Communication.Processes.Vision.TeachOffset
{
    /// <summary>
    /// Process for locating the target
    /// </summary>
    public class TeachOffsetProcess : VisionLocationProcess<TeachOffsetSettings>
    {
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// The command to locate a target
        /// </summary>
        public OffsetTeachLocateAutoCommand AutoLocateCommand { get; private set; }

        /// <summary>
        /// The command to move to the target location
        /// </summary>
        public DelegateCommand MoveTargetLocationCommand { get; private set; }

        /// <summary>
        /// The command to depart to the target location
        /// </summary>
        public DelegateCommand DepartTargetLocationCommand { get; private set; }

        /// <summary>
        /// The command to record the J5 position for open
        /// </summary>
        public DelegateCommand RecordJ5OpenPositionCommand { get; private set; }

        /// <summary>
        /// The command to record the J5 position for close
        /// </summary>
        public DelegateCommand RecordJ5ClosePositionCommand { get; private set; }

        /// <summary>
        /// The command to close the gripper
        /// </summary>
        public DelegateCommand CloseGripperCommand { get; private set; }

        /// <summary>
        /// The command to open the gripper 
        /// </summary>
        public DelegateCommand OpenGripperCommand { get; private set; }

        /// <summary>
        /// The command to record the pick position 
        /// </summary>
        public DelegateCommand RecordPickPositionCommand { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="communicationService">The vision communication service.</param>
        /// <param name="robotCommService">The robot communication service.</param>
        /// <param name="projectData">The projects</param>
        public TeachOffsetProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData)
            : this(languageService, logService, communicationService, robotCommService, projectData, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="communicationService">The vision communication service.</param>
        /// <param name="robotCommService">The robot communication service.</param>
        /// <param name="projectData">The projects</param>
        /// <param name="camera">The camera</param>
        public TeachOffsetProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData, RemoteCamera camera)
            : base(languageService, logService, communicationService, robotCommService, projectData)
        {
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // The camera is given after the settings are built. It may be null on the constructor
            // that does not take a camera.
            this.Settings = new TeachOffsetSettings(languageService, logService);
            this.Settings.Camera = camera;
        }

        /// <summary>
        /// Initializes the comands for the process
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            // AutoLocateCommand
            this.AutoLocateCommand = new OffsetTeachLocateAutoCommand(this.logService, this.communicationService, this.robotCommService, this.Settings);
            // Each command sends its errors back through the process's own error event.
            this.AutoLocateCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };
            // The command's IsRunning is watched so that every command's enabled state follows the
            // locate as it starts and ends.
            this.AutoLocateCommand.PropertyChanged += this.AutoLocateCommand_PropertyChanged;

            // MoveTargetLocationCommand
            this.MoveTargetLocationCommand = new DelegateCommand(this.OnMoveTargetLocation, this.CanMoveTargetLocation);
            this.MoveTargetLocationCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // DepartTargetLocationCommand
            this.DepartTargetLocationCommand = new DelegateCommand(this.OnDepartTargetLocation, this.CanMoveTargetLocation);
            this.DepartTargetLocationCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // J5 open position
            this.RecordJ5OpenPositionCommand = new DelegateCommand(this.OnRecordJ5OpenPosition, this.CanRecordJ5Position);
            this.RecordJ5OpenPositionCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // J5 close position
            this.RecordJ5ClosePositionCommand = new DelegateCommand(this.OnRecordJ5ClosePosition, this.CanRecordJ5Position);
            this.RecordJ5ClosePositionCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // Open gripper
            this.OpenGripperCommand = new DelegateCommand(this.OnOpenGripper, this.CanRecordJ5Position);
            // Opening and closing the gripper use the same check as recording J5: a connected
            // controller is enough.
            this.OpenGripperCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // Close gripper
            this.CloseGripperCommand = new DelegateCommand(this.OnCloseGripper, this.CanRecordJ5Position);
            this.CloseGripperCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };

            // Record pick position
            this.RecordPickPositionCommand = new DelegateCommand(this.OnRecordPickPosition, this.CanRecordPickPosition);
            this.RecordPickPositionCommand.ErrorDetected += (sender, ex) =>
            {
                this.OnErrorDetected(ex);
            };
        }

        /// <summary>
        /// Updates the commands
        /// </summary>
        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();
            this.AutoLocateCommand.RaiseCanExecuteChanged();
            this.MoveTargetLocationCommand.RaiseCanExecuteChanged();
            this.DepartTargetLocationCommand.RaiseCanExecuteChanged();
            this.RecordJ5OpenPositionCommand.RaiseCanExecuteChanged();
            this.RecordJ5ClosePositionCommand.RaiseCanExecuteChanged();
            this.OpenGripperCommand.RaiseCanExecuteChanged();
            this.CloseGripperCommand.RaiseCanExecuteChanged();
            this.RecordPickPositionCommand.RaiseCanExecuteChanged();
        }

        protected override void SettingChanged(string propertyName)
        {
            if (propertyName == "VisionTargetPosition" && this.Settings.IsTest)
            {
                // In test mode, pick = target * offset. The taught offset is applied to each newly
                // located target.
                GplTransform visionTargetPosition = this.Settings.VisionTargetPosition;
                GplTransform offset = this.Settings.Offset;
                GplTransform pickPosition = visionTargetPosition * offset;
                this.Settings.CachePosition = new GplLocation(pickPosition);
                // The approach height and tool Z approach are copied onto each newly built cache
                // position, because a new GplLocation would not carry them.
                this.Settings.CachePosition.ZClearance = this.Settings.ApproachHeight;
                this.Settings.CachePosition.ToolZApproach = this.Settings.ToolZApproach;
            }

            // In teach mode, offset = -target * pick. This assumes unary minus is the inverse
            // transform, so that target * offset gives the pick position back in test mode.
            if (propertyName == "PickPosition" && this.Settings.IsTeach)
            {
                GplTransform pickPosition = this.Settings.PickPosition;
                GplTransform targetPosition = this.Settings.VisionTargetPosition;
                // CanRecordPickPosition allows the pick in teach mode only once a target has been
                // located, so the offset is taken against that target.
                this.Settings.Offset = -targetPosition * pickPosition;
                this.Settings.CachePosition = new GplLocation(this.Settings.PickPosition);
                this.Settings.CachePosition.ZClearance = this.Settings.ApproachHeight;
                this.Settings.CachePosition.ToolZApproach = this.Settings.ToolZApproach;
            }

            // The base handler runs after the derived positions are updated, so it sees the new
            // values.
            base.SettingChanged(propertyName);
        }

        /// <summary>
        /// Determines if it is possible to move to the target location
        /// </summary>
        /// <returns></returns>
        private bool CanMoveTargetLocation()
        {
            // Move and depart both use CachePosition, and that is only filled in once a target
            // position exists.
            return this.Settings.IsVisionTargetPositionDefined;
        }

        /// <summary>
        /// Moves to the target location
        /// </summary>
        private void OnMoveTargetLocation()
        {
            this.robotCommService.MoveLocation(this.Settings.CachePosition);
        }

        /// <summary>
        /// Departs to the target location
        /// </summary>
        private void OnDepartTargetLocation()
        {
            this.robotCommService.ApproachLocation(this.Settings.CachePosition);
        }

        /// <summary>
        /// Determines if it is possible to record the J5 position
        /// </summary>
        /// <returns></returns>
        private bool CanRecordJ5Position()
        {
            return this.IsControllerConnected;
        }

        /// <summary>
        /// Handles recording the J5 open position
        /// </summary>
        private void OnRecordJ5OpenPosition()
        {
            void onRecordPosition(GplJointPosition jointPosition)
            {
                // The joint callback can arrive on another thread, so the settings are updated
                // through BeginInvoke.
                this.BeginInvoke(() =>
                {
                    this.RobotJ5PositionRecorded(jointPosition, true);
                });
            }

            this.robotCommService.GetRobotJointLocation(this.Settings.RobotNumber, onRecordPosition);
        }

        /// <summary>
        /// Handles recording the J5 close position
        /// </summary>
        private void OnRecordJ5ClosePosition()
        {
            void onRecordPosition(GplJointPosition jointPosition)
            {
                this.BeginInvoke(() =>
                {
                    this.RobotJ5PositionRecorded(jointPosition, false);
                });
            }

            this.robotCommService.GetRobotJointLocation(this.Settings.RobotNumber, onRecordPosition);
        }

        private void RobotJ5PositionRecorded(GplJointPosition jointPosition, bool open)
        {
            // Replies with fewer than five joints are ignored, and nothing is recorded for them.
            if (jointPosition.Length >= 5)
            {
                if (open)
                {
                    // Index 4 is joint 5, the joint that is moved by MoveAxis(..., 5, ...).
                    this.Settings.J5OpenPosition = jointPosition[4];
                }
                else
                {
                    this.Settings.J5ClosePosition = jointPosition[4];
                }
            }
        }

        /// <summary>
        /// Handles opening the gripper
        /// </summary>
        private void OnOpenGripper()
        {
            // Axis numbers start at 1 here, while the joint array above starts at 0.
            this.robotCommService.MoveAxis(this.Settings.RobotNumber, 5, this.Settings.J5OpenPosition);
        }

        /// <summary>
        /// Handles closing the gripper
        /// </summary>
        private void OnCloseGripper()
        {
            this.robotCommService.MoveAxis(this.Settings.RobotNumber, 5, this.Settings.J5ClosePosition);
        }

        /// <summary>
        /// Determines if it is possible to record the pick position
        /// </summary>
        /// <returns></returns>
        private bool CanRecordPickPosition()
        {
            // This checks the robot service connection, not IsControllerConnected as the J5
            // commands do.
            return this.robotCommService.IsConnected && (!this.Settings.IsTeach || this.Settings.IsVisionTargetPositionDefined);
        }

        /// <summary>
        /// Handles recording the pick position
        /// </summary>
        private void OnRecordPickPosition()
        {
            void onRecordPosition(GplLocation loc, GplTransform tool)
            {
                this.BeginInvoke(() =>
                {
                    // The tool transform in the reply is not used. Only the flange location is
                    // kept.
                    this.RobotPositionRecorded(loc);
                });
            }

            // This only records the position not the tool offsets.
            this.robotCommService.GetRobotLocation(this.Settings.RobotNumber, onRecordPosition);        
        }

        /// <summary>
        /// Stores the recorded robot position as the pick position
        /// </summary>
        /// <param name="location">Robot position recorded</param>
        private void RobotPositionRecorded(GplLocation location)
        {
            // Update the pick position WITHOUT tool
            this.Settings.PickPosition = location;

            // Only teach mode finishes when a pick is recorded. In test mode the process stays
            // open.
            if (this.Settings.IsTeach)
            {
                // We are done
                this.IsComplete = true;
            }
        }

        private void AutoLocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                // The state can change on the locate thread, so command states are refreshed on
                // the process's thread.
                this.BeginInvoke(() => { this.UpdateCommandStates(); });
            }
        }
    }
}
