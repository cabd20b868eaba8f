/*
 * Wizard step that shows translated texts asking the user to confirm the target on the gripper; it
 * holds no state and allows moving either way at once.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward.Steps
{
    /// <summary>
    /// Step 4: confirm target on gripper.
    /// </summary>
    internal class StepTargetOnGripper : StepBase
    {
        public StepTargetOnGripper(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepTargetOnGripperTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            // Each text is looked up once, in the constructor, from its own translation key.
            Title = Translate("PV_Step_TargetOnGripper_Title");
            TableOfContentsTitle = Translate("PV_Step_TargetOnGripper_TableOfContents_Title");
            Instructions = Translate("PV_Step_TargetOnGripper_Instructions");
            Details = Translate("PV_Step_TargetOnGripper_Details");
        }
    }
}
