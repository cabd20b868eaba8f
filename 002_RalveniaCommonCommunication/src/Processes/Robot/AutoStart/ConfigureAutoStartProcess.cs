/*
 * Process that reads and writes a robot's auto-start parameters through a controller, keeping them
 * in one ConfigureAutoStartSettings object that both commands share. Initialization starts a read.
 * A successful write then marks the process complete. Whenever either command's IsRunning changes,
 * UpdateCommandStates is queued on the background executor; it recomputes IsAccessingSettings and
 * re-raises can-execute for both commands. The write command's busy check reads
 * IsAccessingSettings, so a write cannot start while a read or another write is running.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Robot.AutoStart
{
    public class ConfigureAutoStartProcess : RobotProcessBase<ConfigureAutoStartSettings>
    {
        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;

        private bool isAccessingSettings;

        #endregion

        #region Properties

        public bool IsAccessingSettings
        {
            get
            {
                return this.isAccessingSettings;
            }
            set
            {
                this.UpdateValue(value, ref this.isAccessingSettings, "IsAccessingSettings");
            }
        }

        public ReadAutoStartSettingsCommand ReadAutoStartSettingsCommand { get; private set; }
        public WriteAutoStartSettingsCommand WriteAutoStartSettingsCommand { get; private set; }

        #endregion

        #region Constructor

        public ConfigureAutoStartProcess(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber)
            : base(languageService, logService, new RobotProcessControllerDriver(controllerHelper, robotNumber))
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;

            // Settings must be assigned before InitializeCommands runs, because both commands
            // capture this instance when they are created.
            this.Settings = new ConfigureAutoStartSettings(this.languageService, this.logService);
        }

        #endregion

        #region Lifecycle

        protected override void InitializeCommands()
        {
            this.ReadAutoStartSettingsCommand = new ReadAutoStartSettingsCommand(this.languageService, this.logService, this.controllerHelper, this.robotNumber, this.Settings);
            // Command errors are passed into this process's own error path.
            this.ReadAutoStartSettingsCommand.ErrorDetected += (sender, ex) => this.OnErrorDetected(ex);
            this.ReadAutoStartSettingsCommand.PropertyChanged += ReadWriteAutoStartSettingsCommand_PropertyChanged;

            this.WriteAutoStartSettingsCommand = new WriteAutoStartSettingsCommand(this.languageService, this.logService, this.controllerHelper, this.robotNumber, this.Settings,
                () => this.IsAccessingSettings, this.OnAutoStartSettingsWritten);
            this.WriteAutoStartSettingsCommand.ErrorDetected += (sender, ex) => this.OnErrorDetected(ex);
            this.WriteAutoStartSettingsCommand.PropertyChanged += ReadWriteAutoStartSettingsCommand_PropertyChanged;

            base.InitializeCommands();
        }

        protected override void OnInitialize()
        {
            // Loads the controller values into Settings as the first step of initialization; the
            // null argument is the command parameter.
            this.ReadAutoStartSettingsCommand.Execute(null);

            base.OnInitialize();
        }

        protected override void UpdateCommandStates()
        {
            // This is updated before RaiseCanExecuteChanged, so the write command's busy check
            // sees the new value when its can-execute is queried again.
            this.IsAccessingSettings = this.ReadAutoStartSettingsCommand.IsRunning || this.WriteAutoStartSettingsCommand.IsRunning;

            this.ReadAutoStartSettingsCommand.RaiseCanExecuteChanged();
            this.WriteAutoStartSettingsCommand.RaiseCanExecuteChanged();

            base.UpdateCommandStates();
        }

        #endregion

        #region Event Handlers

        private void OnAutoStartSettingsWritten()
        {
            Action action = () =>
            {
                // Completion is set through BeginInvoke on the background executor, not directly
                // inside the write command's call.
                this.IsComplete = true;
            };

            this.BeginInvoke(action);
        }

        private void ReadWriteAutoStartSettingsCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                // Only IsRunning changes trigger a recompute; the commands' other property changes
                // are ignored.
                this.BeginInvoke(new Action(this.UpdateCommandStates));
            }
        }

        #endregion
    }
}
