/*
 * Teaches a pallet's Z position with the static-position base step, which keeps the recorded pose
 * in PalletProperties.ZPosition and shows the default teach template.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepTeachPalletZPosition : StepStaticPositionTeach
    {
        /// <summary>
        /// The delegates passed to the base read and write ZPosition on the captured properties
        /// object. The base receives no text keys, so the branch below supplies every text.
        /// </summary>
        public StepTeachPalletZPosition(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver,
            PalletProperties properties, bool isPick) :
            base(languageService, logService, notificationService, robotProcessDriver, () => properties.ZPosition,
                t => properties.ZPosition = t)
        {
            // Pick wording uses the PickPalletZPosition keys, and place wording uses the
            // PlacePalletZPosition keys.
            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_PickPalletZPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PickPalletZPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PickPalletZPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PickPalletZPosition_TableOfContents_Details");
            }
            else
            {
                Title = Translate("CALVOBEX_Step_PlacePalletZPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PlacePalletZPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PlacePalletZPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PlacePalletZPosition_TableOfContents_Details");
            }
        }
    }
}
