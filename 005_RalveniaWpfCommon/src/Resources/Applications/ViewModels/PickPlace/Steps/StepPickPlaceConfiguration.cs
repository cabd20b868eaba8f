/*
 * Builds the two-option wizard question that sets a PickPlaceProperties mode, either for the pick
 * side or for the place side. The isPick flag picks the translated texts and option labels. The
 * option index is mapped to and from the properties' Mode through the getter and setter delegates.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.PickPlace;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.PickPlace.Steps
{
    /// <summary>
    ///     A step to ask if we are going to be using a static pick or a pallet
    /// </summary>
    internal class StepPickPlaceConfiguration : StepAskQuestion
    {
        #region Constructors

        public StepPickPlaceConfiguration(ILanguageService languageService, ILogService logService, bool isPick,
            PickPlaceProperties properties) : base(languageService, logService)
        {
            // Both navigation buttons are enabled from the start, since the current answer is
            // always read back from the properties.
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            // Only the text keys differ between pick and place; the mode mapping below is the same
            // for both sides.
            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_StaticPickConfiguration_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_StaticPickConfiguration_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_StaticPickConfiguration_Instructions");
                Details = Translate("CALVOBEX_Step_StaticPickConfiguration_Details");
            }
            else
            {
                Title = Translate("CALVOBEX_Step_StaticPlaceConfiguration_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_StaticPlaceConfiguration_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_StaticPlaceConfiguration_Instructions");
                Details = Translate("CALVOBEX_Step_StaticPlaceConfiguration_Details");
            }

            // Index 0 stands for Static and index 1 for any other mode. Choosing 1 writes
            // StaticPallet, and reading a Static mode gives 0.
            GetCurrentOption = () => properties.Mode == PickPlaceMode.Static ? 0 : 1;
            SetCurrentOption = (value) => properties.Mode = value == 0 ? PickPlaceMode.Static : PickPlaceMode.StaticPallet;

            // Options are added in index order, so the static label must come first and the pallet
            // label second to match the mapping above.
            if (isPick)
            {
                AddOption("CALVOBEX_Step_PickPlaceConfiguration_Pick_Static");
                AddOption("CALVOBEX_Step_PickPlaceConfiguration_Pick_StaticPallet");
            }
            else
            {
                AddOption("CALVOBEX_Step_PickPlaceConfiguration_Place_Static");
                AddOption("CALVOBEX_Step_PickPlaceConfiguration_Place_StaticPallet");
            }
        }

        #endregion
    }
}
