/*
 * Teaches a pallet's X position through the static-position base step, which stores the recorded
 * pose in PalletProperties.XPosition and uses the default teach template.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepTeachPalletXPosition : StepStaticPositionTeach
    {
        /// <summary>
        /// No text keys go to the base, so all four texts come from the branch below. The lambdas
        /// read and write XPosition on the captured properties object.
        /// </summary>
        public StepTeachPalletXPosition(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver,
            PalletProperties properties, bool isPick) :
            base(languageService, logService, notificationService, robotProcessDriver, () => properties.XPosition,
                t => properties.XPosition = t)
        {
            // isPick picks between the PickPalletXPosition and PlacePalletXPosition key sets,
            // which differ only in that prefix.
            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_PickPalletXPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PickPalletXPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PickPalletXPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PickPalletXPosition_TableOfContents_Details");
            }
            else
            {
                Title = Translate("CALVOBEX_Step_PlacePalletXPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PlacePalletXPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PlacePalletXPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PlacePalletXPosition_TableOfContents_Details");
            }
        }
    }
}
