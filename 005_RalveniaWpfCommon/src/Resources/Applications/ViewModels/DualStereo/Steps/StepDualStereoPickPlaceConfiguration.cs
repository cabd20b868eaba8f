using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps {
   /// <summary>
   /// Two-option question step; option 0 maps to the modes without a pallet and option 1 to the pallet ones.
   /// </summary>
   internal class StepDualStereoPickPlaceConfiguration : StepAskQuestion {
      #region Public Functions

      public StepDualStereoPickPlaceConfiguration(
         ILanguageService languageService,
         ILogService logService,
         bool isPick,
         DualStereoProperties properties)
         : base(languageService, logService) {
         IsPreviousAvailable = true;
         IsNextAvailable = true;

         if (isPick) {
            Title = Translate("CALVOBEX_Step_DualStereoPickConfiguration_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPickConfiguration_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_DualStereoPickConfiguration_Instructions");
            Details = Translate("CALVOBEX_Step_DualStereoPickConfiguration_Details");
         } else {
            Title = Translate("CALVOBEX_Step_DualStereoPlaceConfiguration_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPlaceConfiguration_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_DualStereoPlaceConfiguration_Instructions");
            Details = Translate("CALVOBEX_Step_DualStereoPlaceConfiguration_Details");
         }

         // Any mode other than Static or StaticDualStereo (a pallet mode) reads as option 1.
         GetCurrentOption = () => (properties.Mode == DualStereoMode.Static || properties.Mode == DualStereoMode.StaticDualStereo) ? 
            0 :
            1;

         // Writing an option converts the current mode and keeps the dual stereo choice
         // as it was.
         SetCurrentOption = (value) => {
            UpdateOption(properties, value);
         };

         if (isPick) { 
            AddOption("CALVOBEX_Step_StepDualStereoPickPlaceConfiguration_Pick_Static");
            AddOption("CALVOBEX_Step_StepDualStereoPickPlaceConfiguration_Pick_StaticPallet");
         } else {
            AddOption("CALVOBEX_Step_StepDualStereoPickPlaceConfiguration_Place_Static");
            AddOption("CALVOBEX_Step_StepDualStereoPickPlaceConfiguration_Place_StaticPallet");
         }

      }

      #endregion Public Functions

      #region Private Functions

      /// <summary>
      /// A mode already on the chosen side is left unchanged, and values other than 0 and 1 do
      /// nothing.
      /// </summary>
      private void UpdateOption(DualStereoProperties properties, int value) {
         switch (value) { 
            case 0:
               switch (properties.Mode) {
                  // For example, StaticPalletDualStereo with option 0 becomes StaticDualStereo, not
                  // Static.
                  case DualStereoMode.StaticPallet: properties.Mode = DualStereoMode.Static; break;
                  case DualStereoMode.StaticPalletDualStereo: properties.Mode = DualStereoMode.StaticDualStereo; break;
               }
               break;

            case 1:
               switch (properties.Mode) {
                  case DualStereoMode.Static: properties.Mode = DualStereoMode.StaticPallet; break;
                  case DualStereoMode.StaticDualStereo: properties.Mode = DualStereoMode.StaticPalletDualStereo; break;
               }
               break;
         }
      }

      #endregion Private Functions
   }
}
