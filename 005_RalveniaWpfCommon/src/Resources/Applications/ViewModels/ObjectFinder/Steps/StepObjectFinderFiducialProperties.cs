/*
 * Wizard step that exposes the object finder vision properties to its template for editing,
 * leaving Previous and Next always enabled.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    /// <summary>
    /// Holds no logic beyond its titles. All editing happens through bindings to Properties.
    /// </summary>
    internal class StepObjectFinderFiducialProperties : StepBase
    {
        /// <summary>
        /// This is the instance passed in, so edits made in the template change the shared
        /// properties directly.
        /// </summary>
        public ObjectFinderVisionProperties Properties { get; private set; }

        public StepObjectFinderFiducialProperties(ILanguageService languageService, ILogService logService, ObjectFinderVisionProperties properties)
            : base(languageService, logService, "StepObjectFinderFiducialPropertiesTemplate")
        {
            Properties = properties;

            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_ObjectFinderFiducialProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderFiducialProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ObjectFinderFiducialProperties_Instructions");
            Details = Translate("CALVOBEX_Step_ObjectFinderFiducialProperties_Details");
        }
    }
}
