/*
 * Teaches a pallet's origin position, reading and writing PalletProperties.OriginPosition through
 * the base step's delegates, with pick or place wording chosen by isPick.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepTeachPalletOriginPosition : StepStaticPositionTeach
    {
        /// <summary>
        /// The lambdas capture properties, so each read and write goes to OriginPosition on that
        /// same object.
        /// </summary>
        public StepTeachPalletOriginPosition(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver,
            PalletProperties properties, bool isPick) :
            base(languageService, logService, notificationService, robotProcessDriver,
                "CALVOBEX_Step_PickPalletOriginPosition_Title",
                "CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Title",
                "CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Instructions",
                "CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Details",
                () => properties.OriginPosition, t => properties.OriginPosition = t)
        {
            // The base constructor has already translated the pick keys. This branch sets all four
            // texts again, and uses the place keys when isPick is false.
            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_PickPalletOriginPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PickPalletOriginPosition_TableOfContents_Details");
            }
            else
            {
                // Example: isPick false gives the PlacePalletOriginPosition title,
                // table-of-contents title, instructions and details.
                Title = Translate("CALVOBEX_Step_PlacePalletOriginPosition_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_PlacePalletOriginPosition_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_PlacePalletOriginPosition_TableOfContents_Instructions");
                Details = Translate("CALVOBEX_Step_PlacePalletOriginPosition_TableOfContents_Details");
            }
        }
    }
}
