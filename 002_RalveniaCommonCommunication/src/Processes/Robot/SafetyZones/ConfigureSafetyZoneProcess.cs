/*
 * Reads a robot's safety zone definitions from the controller, exposes them for editing through
 * the settings collection, and writes them back. ReadSafetyZonesCommand runs when the process
 * initializes, and its result replaces Settings.SafetyZones. WriteSafetyZonesCommand takes a
 * snapshot of that collection when it runs and, once it finishes, marks the process complete.
 * Collection changes and the write command's IsRunning changes both lead back to
 * UpdateCommandStates, so the two commands re-evaluate whether they can run.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Robot.SafetyZones
{
    public class ConfigureSafetyZoneProcess : RobotProcessBase<ConfigureSafetyZoneSettings>
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        /// <summary>
        /// Kept to build the two commands, which talk to the controller helper directly rather than
        /// through RobotProcessDriver.
        /// </summary>
        private readonly int robotNumber;

        public ReadSafetyZonesCommand ReadSafetyZonesCommand { get; private set; }
        public WriteSafetyZonesCommand WriteSafetyZonesCommand { get; private set; }

        public ConfigureSafetyZoneProcess(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber)
            : base(languageService, logService, new RobotProcessControllerDriver(controllerHelper, robotNumber))
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;

            Settings = new ConfigureSafetyZoneSettings(languageService, logService);
        }

        protected override void InitializeCommands()
        {
            ReadSafetyZonesCommand = new ReadSafetyZonesCommand(languageService, logService, controllerHelper, robotNumber, OnSafetyZoneRead);
            ReadSafetyZonesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The factory copies the collection with ToArray on each call, so the write command
            // sees the zones as they are when it checks or executes.
            WriteSafetyZonesCommand = new WriteSafetyZonesCommand(logService, controllerHelper, robotNumber, () => { return Settings.SafetyZones.ToArray(); }, OnSafetyZonesWritten);
            WriteSafetyZonesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };
            WriteSafetyZonesCommand.PropertyChanged += new PropertyChangedEventHandler(WriteSafetyZonesCommand_PropertyChanged);

            base.InitializeCommands();
        }

        protected override void OnInitialize()
        {
            // Loads the current zones from the controller as the process starts, before the base
            // initialization runs.
            ReadSafetyZonesCommand.Execute(null);
            base.OnInitialize();
        }

        protected override void UpdateCommandStates()
        {
            ReadSafetyZonesCommand.RaiseCanExecuteChanged();
            WriteSafetyZonesCommand.RaiseCanExecuteChanged();
            base.UpdateCommandStates();
        }

        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            // The settings raise SafetyZones on every collection change. Refreshing here lets the
            // write command enable once zones are present, since it refuses an empty list.
            if (propertyName == "SafetyZones")
            {
                UpdateCommandStates();
            }
        }

        private void OnSafetyZoneRead(SafetyZoneItem[] safetyZones)
        {
            Action action = new Action(() =>
            {
                // Clear then AddRange replaces the zones rather than appending, so reading twice
                // does not duplicate entries.
                Settings.SafetyZones.Clear();
                Settings.SafetyZones.AddRange(safetyZones);
            });

            // Invoke this action on the main UI thread
            BeginInvoke(action);
        }

        private void OnSafetyZonesWritten()
        {
            Action action = new Action(() =>
                {
                    IsComplete = true;
                });

            BeginInvoke(action);
        }

        private void WriteSafetyZonesCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The write command's CanExecute depends on IsRunning, so both commands are refreshed
            // when it starts or finishes. The refresh is posted through BeginInvoke like the other
            // updates.
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(new Action(UpdateCommandStates));
            }
        }
    }
}
