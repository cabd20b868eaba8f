/*
 * Final setup step, where the process locates the vision target automatically. Progress is watched
 * through the process's AutoLocateCommand. Whenever the command's IsRunning changes, the button
 * states are recomputed on the dispatcher. Both buttons are locked while a locate runs. Next opens
 * once a run ends with a target position defined.
 */
using Ralvenia.Common.Communication.Processes.Vision.TeachOffset;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepAutomaticTeachLocation : StepBase
    {
        private readonly TeachOffsetProcess process;
        public StepAutomaticTeachLocation(ILanguageService languageService, ILogService logService, TeachOffsetProcess process) 
            : base(languageService, logService, "StepAutomaticTeachLocationTemplate")
        {
            this.process = process;

            IsPreviousAvailable = true;

            Title = Translate("PV_Step_AutomaticTeachLocation_Title");
            TableOfContentsTitle = Translate("PV_Step_AutomaticTeachLocation_TableOfContents_Title");
            Instructions = Translate("PV_Step_AutomaticTeachLocation_Instructions");
            Details = Translate("PV_Step_AutomaticTeachLocation_Details");

            // The subscription to the process's command is removed in Dispose, because the process
            // outlives the step.
            this.process.AutoLocateCommand.PropertyChanged += LocateCommand_PropertyChanged;
        }
        private void LocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning changes trigger a refresh. A change to IsVisionTargetPositionDefined
            // alone is not watched here.
            if (e.PropertyName == nameof(OffsetTeachLocateAutoCommand.IsRunning))
                BeginInvoke(new System.Action(() =>
                {
                    UpdateStates();
                }));
        }
        private void UpdateStates()
        {
            var cmd = process.AutoLocateCommand;
            // Example: after a run finishes with IsRunning false and a defined target, both
            // buttons are enabled. If no target is defined, only Previous is enabled.
            IsNextAvailable = !cmd.IsRunning && process.Settings.IsVisionTargetPositionDefined;
            IsPreviousAvailable = !cmd.IsRunning;
        }
        protected override void Dispose(bool disposing)
        {
            process.AutoLocateCommand.PropertyChanged -= LocateCommand_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
