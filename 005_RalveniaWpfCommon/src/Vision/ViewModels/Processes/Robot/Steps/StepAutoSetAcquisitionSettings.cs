/*
 * Keeps Previous and Next disabled while the auto-set acquisition command runs, and re-enables
 * them when it stops. The command's PropertyChanged handler is attached in OnSelected and detached
 * in OnUnselected, so changes made while the step is not shown are ignored. The buttons keep
 * whatever state they last had.
 */
using System.ComponentModel;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Communication.Processes.Vision;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    // Defines the step used to automatically set the acquisition settings.
    class StepAutoSetAcquisitionSettings : StepBase
    {
        private readonly AutoSetSettingsCommand autoSetCommand;

        public StepAutoSetAcquisitionSettings(ILanguageService languageService, ILogService logService, AutoSetSettingsCommand autoSetCommand) :
                                          base(languageService, logService, "StepAutoSetAcquisitionSettingsTemplate")
        {
            this.autoSetCommand = autoSetCommand;

            this.IsPreviousAvailable = true;
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_AutoSetAcquisitionSettings_Title");
            this.Instructions = Translate("PV_Step_AutoSetAcquisitionSettings_Instructions");
            this.Details = Translate("PV_Step_AutoSetAcquisitionSettings_Details");
        }

        private void UpdateState()
        {
            // Both buttons follow the same rule: disabled exactly while the command reports
            // IsRunning.
            this.IsPreviousAvailable = !this.autoSetCommand.IsRunning;
            this.IsNextAvailable = !this.autoSetCommand.IsRunning;
        }

        protected override void OnSelected()
        {
            this.autoSetCommand.PropertyChanged += this.AutoSetComand_PropertyChanged;
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            this.autoSetCommand.PropertyChanged -= this.AutoSetComand_PropertyChanged;
            base.OnUnselected();
        }

        private void AutoSetComand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning changes trigger a refresh; the refresh is passed to the base
            // BeginInvoke instead of being called directly.
            if (e.PropertyName == "IsRunning")
                this.BeginInvoke(this.UpdateState);
        }
    }
}
