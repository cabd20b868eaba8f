/*
 * Wizard step that locks navigation while the automatic locate command runs. Each IsRunning change
 * on AutoLocateCommand queues UpdateStates through BeginInvoke. UpdateStates allows Previous
 * whenever the command is idle, and allows Next only when it is idle and the vision target
 * position is defined. The handler is attached in the constructor and removed in Dispose.
 */
using System;

using Ralvenia.Common.Communication.Processes.Vision.LocateTarget;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate.Steps
{
    internal class StepAutomaticLocation : StepBase
    {
        private readonly LocateTargetProcess process;

        public StepAutomaticLocation(ILanguageService languageService, ILogService logService, LocateTargetProcess process)
            : base(languageService, logService, "StepAutomaticLocationTemplate")
        {
            this.process = process;
            // Next is not set here; it is first computed after the command's IsRunning changes.
            IsPreviousAvailable = true;

            Title = Translate("PV_Step_AutomaticLocation_Title");
            TableOfContentsTitle = Translate("PV_Step_AutomaticLocation_TableOfContents_Title");
            Instructions = Translate("PV_Step_AutomaticLocation_Instructions");
            Details = Translate("PV_Step_AutomaticLocation_Details");

            this.process.AutoLocateCommand.PropertyChanged += LocateCommand_PropertyChanged;
        }

        private void LocateCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes on the command are ignored.
            if (e.PropertyName == nameof(LocateAutoCommand.IsRunning))
                BeginInvoke(new Action(UpdateStates));
        }

        private void UpdateStates()
        {
            LocateAutoCommand command = process.AutoLocateCommand;

            // IsVisionTargetPositionDefined is read only at this moment, so a later change to it
            // alone does not update Next.
            IsNextAvailable = !command.IsRunning && process.Settings.IsVisionTargetPositionDefined;
            IsPreviousAvailable = !command.IsRunning;
        }

        protected override void Dispose(bool disposing)
        {
            process.AutoLocateCommand.PropertyChanged -= LocateCommand_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
