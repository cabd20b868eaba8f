/*
 * Teach-tail step that enables Next only after the process settings hold a pick position. The step
 * watches PickPosition on the shared settings and re-evaluates on the dispatcher. Previous is
 * available from the start.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Processes.Vision.TeachOffset;

using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepAlignRobotToPick: StepBase
    {
        private readonly TeachOffsetProcess process;
        public StepAlignRobotToPick(ILanguageService languageService, ILogService logService, TeachOffsetProcess process): base(languageService, logService, "StepAlignRobotWithPickTemplate")
        {
            this.process = process;
            IsPreviousAvailable = true;

            Title = Translate("PV_Step_AlignRobotWithPick_Title");
            TableOfContentsTitle = Translate("PV_Step_AlignRobotWithPick_TableOfContents_Title");
            Instructions = Translate("PV_Step_AlignRobotWithPick_Instructions");
            Details = Translate("PV_Step_AlignRobotWithPick_Details");

            // The settings outlive this step, so this subscription is removed again in Dispose.
            this.process.Settings.PropertyChanged += Settings_PropertyChanged;
        }
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PickPosition changes affect this step. The update is queued with BeginInvoke
            // instead of running inside the notification.
            if (e.PropertyName == nameof(TeachOffsetSettings.PickPosition))
                BeginInvoke(new System.Action(() =>
                {
                    UpdateStates();
                }));
        }
        private void UpdateStates()
        {
            // A null pick position keeps Next disabled.
            IsNextAvailable = process.Settings.PickPosition != null;
        }
        protected override void Dispose(bool disposing)
        {
            // Unhooks from the longer-lived settings so they no longer call into the disposed
            // step.
            process.Settings.PropertyChanged -= Settings_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
