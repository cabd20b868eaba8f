/*
 * Wizard step that shows and edits a DualStereoVisionProperties object for either the pick or the
 * place side. The isPick flag only chooses which translated title, contents title, instructions
 * and details are shown; the same Properties object is exposed in both cases, and back and forward
 * navigation both start enabled.
 */
using System.Reflection;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps {
   internal class StepDualStereoPickPlaceProperties : StepBase {
      #region Public Properties

      public DualStereoVisionProperties Properties { get; private set; }

      #endregion Public Properties

      #region Public Functions

      /// <summary>
      /// The base receives a name built from the class name,
      /// StepDualStereoPickPlacePropertiesTemplate here, so renaming the class changes the string
      /// passed to the base.
      /// </summary>
      public StepDualStereoPickPlaceProperties(
         ILanguageService languageService,
         ILogService logService,
         bool isPick,
         DualStereoVisionProperties properties)
         : base(languageService, logService, MethodInfo.GetCurrentMethod().DeclaringType.Name + "Template") {
         this.Properties = properties;
         // Navigation is open right away; nothing in this step gates it on the values entered.
         IsPreviousAvailable = true;
         IsNextAvailable = true;

         if (isPick) {
            Title = Translate("CALVOBEX_Step_DualStereoPickProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPickProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_DualStereoPickProperties_Instructions");
            Details = Translate("CALVOBEX_Step_DualStereoPickProperties_Details");
         } else {
            Title = Translate("CALVOBEX_Step_DualStereoPlaceProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPlaceProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_DualStereoPlaceProperties_Instructions");
            Details = Translate("CALVOBEX_Step_DualStereoPlaceProperties_Details");
         }
      }

      #endregion Public Functions
   }
}
