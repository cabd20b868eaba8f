/*
 * Gripper servo commands and joint lock and free commands for one robot are built here, and every
 * command's CanExecute state is refreshed when either jog manager reports a change or the
 * IsConfigured setting changes. InitializeCommands creates the commands from
 * Settings.GripperProperties and sends each command's ErrorDetected to OnErrorDetected. Derived
 * classes must assign GenerateCommand, since UpdateCommandStates calls it first without a null
 * check. The constructor subscribes to both jog managers, and Dispose unsubscribes from them.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Processes.Robot;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.ComponentModel;

namespace Ralvenia.Common.Code.Processes
{
    public abstract partial class ApplicationSampleProcessBase<T> : RobotProcessBase<T>
        where T : ApplicationSampleSettingsBase
    {
        private readonly ILogService logService;
        private readonly JogControlManager jogControlManager;
        private readonly JogToManager jogToManager;
        private readonly ControllerHelper controllerHelper;
        /// <summary>
        /// Passed to the move and lock/free commands so that they act on this robot.
        /// </summary>
        private readonly int robotNumber;

        /// <summary>
        /// Not created in this class; a derived class assigns it. The jog handlers treat a non-null
        /// value as the sign that the commands exist.
        /// </summary>
        public GenerateCommandBase<T> GenerateCommand { get; protected set; }
        
        public RecordServoPositionCommand RecordServoGripperOpenPositionCommand { get; private set; }

        public RecordServoPositionCommand RecordServoGripperClosePositionCommand { get; private set; }

        public MoveServoPositionCommand MoveServoGripperOpenPositionCommand { get; private set; }

        public MoveServoPositionCommand MoveServoGripperClosePositionCommand { get; private set; }
        
        public BackgroundCommandBase LockJointsCommand { get; private set; }

        public BackgroundCommandBase FreeJointsCommand { get; private set; }

        public ApplicationSampleProcessBase(ILanguageService languageService, 
                                            ILogService logService, 
                                            IRobotProcessDriver robotProcessDriver,
                                            JogControlManager jogControlManager,
                                            JogToManager jogToManager,
                                            ControllerHelper controllerHelper,
                                            int robotNumber) 
            : base(languageService, logService, robotProcessDriver)
        {
            this.logService = logService;
            this.jogControlManager = jogControlManager;
            this.jogToManager = jogToManager;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;

            // Change events can arrive before InitializeCommands has run, so the handler checks
            // that the commands exist before it refreshes them.
            this.jogToManager.PropertyChanged += JogToManager_PropertyChanged;
            this.jogControlManager.PropertyChanged += JogControlManager_PropertyChanged;
        }

        protected override void InitializeCommands()
        {
            // The last argument picks the position: true for the open command and false for the
            // close command. Both commands share the same GripperProperties instance.
            RecordServoGripperOpenPositionCommand = new RecordServoPositionCommand(logService, 
                                                                                   RobotProcessDriver, 
                                                                                   Settings.GripperProperties,
                                                                                   true);
            // The lambda drops the sender and passes the exception to the process's
            // OnErrorDetected, so command errors surface through the process.
            RecordServoGripperOpenPositionCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            
            RecordServoGripperClosePositionCommand = new RecordServoPositionCommand(logService,
                                                                                    RobotProcessDriver,
                                                                                    Settings.GripperProperties,
                                                                                    false);
            RecordServoGripperClosePositionCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            MoveServoGripperOpenPositionCommand = new MoveServoPositionCommand(logService, jogControlManager, jogToManager,
                                                                               controllerHelper, Settings.GripperProperties,
                                                                               robotNumber, true);
            MoveServoGripperOpenPositionCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            MoveServoGripperClosePositionCommand = new MoveServoPositionCommand(logService, jogControlManager, jogToManager,
                                                                                controllerHelper, Settings.GripperProperties,
                                                                                robotNumber, false);
            MoveServoGripperClosePositionCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // For LockFreeJointsCommand the flag is reversed compared with the servo commands:
            // false builds the lock command and true builds the free command.
            LockJointsCommand = new LockFreeJointsCommand(logService, jogControlManager, controllerHelper, robotNumber, false);
            LockJointsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            FreeJointsCommand = new LockFreeJointsCommand(logService, jogControlManager, controllerHelper, robotNumber, true);
            FreeJointsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The base call runs after the commands above are assigned, so they already exist when
            // it runs.
            base.InitializeCommands();
        }

        protected override void UpdateCommandStates()
        {
            // GenerateCommand is used without a null check, so calling this before a derived class
            // assigns it throws NullReferenceException.
            GenerateCommand.RaiseCanExecuteChanged();
            RecordServoGripperOpenPositionCommand.RaiseCanExecuteChanged();
            RecordServoGripperClosePositionCommand.RaiseCanExecuteChanged();
            MoveServoGripperOpenPositionCommand.RaiseCanExecuteChanged();
            MoveServoGripperClosePositionCommand.RaiseCanExecuteChanged();
            LockJointsCommand.RaiseCanExecuteChanged();
            FreeJointsCommand.RaiseCanExecuteChanged();
            base.UpdateCommandStates();
        }

        protected override void SettingChanged(string propertyName)
        {
            // Only an IsConfigured change refreshes command states here; every other property name
            // goes straight to the base handler.
            if (propertyName == nameof(ApplicationSampleSettingsBase.IsConfigured))
            {
                UpdateCommandStates();
            }

            base.SettingChanged(propertyName);
        }

        /// <summary>
        /// Jogging changes whether the servo and joint commands can run; commands exist only after
        /// InitializeCommands.
        /// </summary>
        private void JogToManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // GenerateCommand stands in for all commands because it is assigned last or
            // separately; if it is null, the event is ignored.
            if (GenerateCommand != null)
            {
                UpdateCommandStates();
            }
        }

        /// <summary>
        /// Changes from the jog control manager are handled exactly like jog-to changes.
        /// </summary>
        private void JogControlManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            JogToManager_PropertyChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing removes the managers' references to this process, so its handlers no
            // longer run after disposal.
            jogToManager.PropertyChanged -= JogToManager_PropertyChanged;
            jogControlManager.PropertyChanged -= JogControlManager_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
