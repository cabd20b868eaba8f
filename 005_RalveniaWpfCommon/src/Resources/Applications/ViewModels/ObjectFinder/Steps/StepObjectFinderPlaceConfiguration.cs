/*
 * Asks whether object finder placement is static or a static pallet, storing the answer in the
 * place properties' Mode.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    internal class StepObjectFinderPlaceConfiguration : StepAskQuestion
    {
        /// <summary>
        /// Uses StepAskQuestion's index mapping, with options added after the getter and setter are
        /// assigned.
        /// </summary>
        public StepObjectFinderPlaceConfiguration(ILanguageService languageService, ILogService logService, ObjectFinderPlaceProperties properties)
            : base(languageService, logService)
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_ObjectFinderPlaceConfiguration_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderPlaceConfiguration_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ObjectFinderPlaceConfiguration_Instructions");
            Details = Translate("CALVOBEX_Step_ObjectFinderPlaceConfiguration_Details");

            // Static shows as index 0, and any other mode shows as index 1. Writing index 0 stores
            // Static, and any other index stores StaticPallet, so modes other than these two are
            // replaced when the user answers.
            GetCurrentOption = new Func<int>(() => properties.Mode == ObjectFinderPlaceMode.Static ? 0 : 1);
            SetCurrentOption = new Action<int>(value => properties.Mode = (value == 0 ? ObjectFinderPlaceMode.Static : ObjectFinderPlaceMode.StaticPallet ));

            // Option order must stay Static, then StaticPallet, to match the index mapping above.
            AddOption("CALVOBEX_Step_PickPlaceConfiguration_Place_Static");
            AddOption("CALVOBEX_Step_PickPlaceConfiguration_Place_StaticPallet");
        }
    }
}
