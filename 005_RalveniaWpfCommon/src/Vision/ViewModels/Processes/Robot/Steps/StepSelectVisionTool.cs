/*
 * Wizard step that enables Next only when both VisionTool and VisionProcess are set in the shared
 * settings. Availability is recomputed directly each time the step is selected. It is also
 * recomputed through BeginInvoke whenever either property changes.
 */
using System;

using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    internal class StepSelectVisionTool : StepBase
    {
        private readonly VisionSettings settings;

        public StepSelectVisionTool(ILanguageService languageService, ILogService logService, VisionSettings settings)
            : base(languageService, logService, "StepSelectVisionToolTemplate")
        {
            this.settings = settings;
            IsPreviousAvailable = true;

            Title = Translate("PV_Step_SelectVisionTool_Title");
            Instructions = Translate("PV_Step_SelectVisionTool_Instructions");
            Details = Translate("PV_Step_SelectVisionTool_Details");
            this.settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Either property can clear the other's condition, so both names trigger a recheck.
            if (e.PropertyName == nameof(VisionSettings.VisionTool) || e.PropertyName == nameof(VisionSettings.VisionProcess))
                BeginInvoke(new Action(UpdateStates));
        }

        private void UpdateStates()
        {
            // A null in either property keeps Next off.
            IsNextAvailable = settings.VisionTool != null && settings.VisionProcess != null;
        }

        /// <summary>
        /// The constructor does not compute Next, so selecting the step sets it from the current
        /// settings before the base selection logic runs.
        /// </summary>
        protected override void OnSelected()
        {
            UpdateStates();

            base.OnSelected();
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the shared settings so they stop calling into this step.
            settings.PropertyChanged -= Settings_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
