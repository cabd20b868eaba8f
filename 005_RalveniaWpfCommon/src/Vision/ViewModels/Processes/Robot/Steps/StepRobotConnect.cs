/*
 * First wizard step for any VisionProcessBase<T>. Next is enabled while the process reports its
 * controller connected. The first time a connection is seen, the supplied command runs once; both
 * wizards pass NextStepCommand, so the step advances by itself. UpdateStates is queued through
 * BeginInvoke at construction and on each IsControllerConnected change.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    internal class StepRobotConnect<T> : StepBase where T : VisionSettings
    {
        private readonly VisionProcessBase<T> process;

        private readonly ICommand onConnectionCommand;
        private bool onConnectionCommandIssued; // Meant to prevent issuing the command repeatedly when the process connects/disconnects

        public StepRobotConnect(ILanguageService languageService, ILogService logService, VisionProcessBase<T> process, ICommand onConnectionCommand)
            : base(languageService, logService, "StepRobotConnectTemplate")
        {
            this.process = process;
            this.onConnectionCommand = onConnectionCommand;

            Title = Translate("PV_Step_RobotConnect_Title");
            TableOfContentsTitle = Translate("PV_Step_RobotConnect_TableOfContents_Title");
            Instructions = Translate("PV_Step_RobotConnect_Instructions");
            Details = Translate("PV_Step_RobotConnect_Details");
            IsPreviousAvailable = false;

            this.process.PropertyChanged += Process_PropertyChanged;
            // Evaluates the state once at start, so a controller that is already connected also
            // triggers the command.
            BeginInvoke(new Action(UpdateStates));
        }

        private void Process_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof yields "IsControllerConnected", the same name the process raises.
            if (e.PropertyName == nameof(process.IsControllerConnected))
                BeginInvoke(new Action(UpdateStates));
        }

        private void UpdateStates()
        {
            IsNextAvailable = process.IsControllerConnected;

            // The flag is set before Execute and is not cleared in this class. A disconnect
            // followed by a reconnect only toggles Next and does not run the command again.
            if (IsNextAvailable && !onConnectionCommandIssued)
            {
                onConnectionCommandIssued = true;

                // A null command leaves only the Next enablement.
                onConnectionCommand?.Execute(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            process.PropertyChanged -= Process_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
