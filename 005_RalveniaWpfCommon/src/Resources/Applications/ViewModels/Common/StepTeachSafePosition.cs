/*
 * Teach step for the safe position, built entirely from StepStaticPositionTeach by handing it four
 * translation keys and a getter and setter bound to SafePosition of the given
 * InitialPositionProperties.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepTeachSafePosition : StepStaticPositionTeach
    {
        /// <summary>
        /// The lambdas capture properties, so every read and write the base makes goes to
        /// SafePosition on that same object, and anything else holding that object sees the taught
        /// value.
        /// </summary>
        public StepTeachSafePosition(ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            IRobotProcessDriver robotProcessDriver,
            InitialPositionProperties properties) : base(languageService,
                logService,
                notificationService,
                robotProcessDriver,
                "CALVOBEX_Step_TeachSafePosition_Title",
                "CALVOBEX_Step_TeachSafePosition_TableOfContents_Title",
                "CALVOBEX_Step_TeachSafePosition_TableOfContents_Instructions",
                "CALVOBEX_Step_TeachSafePosition_TableOfContents_Details",
                () => properties.SafePosition,
                t => properties.SafePosition = t)
        {
        }
    }
}
