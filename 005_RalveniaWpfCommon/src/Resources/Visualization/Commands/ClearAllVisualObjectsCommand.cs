/*
 * A scene command that removes all project data from the visualizer after the user confirms. It is
 * available only while an active display exists. On execution it asks the injected function for
 * the project, stops if there is none, shows a confirmation prompt naming that project, and only
 * after confirmation calls the injected clear handler.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using System;
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;

    public class ClearAllVisualObjectsCommand : VisualizerCommandBase
    {
        private readonly IGDSPromptService calvobexPrompService;
        private readonly Action clearVisualObjectsHandler;
        /// <summary>
        /// Called on every execution, so the current project is used rather than the one present at
        /// construction.
        /// </summary>
        private readonly Func<GplProject> visualizerProjectHelper;

        public ClearAllVisualObjectsCommand(ILogService logService, ILanguageService languageService, IGDSPromptService calvobexPrompService, IVisualizerContext visualizerContext, Func<GplProject> visualizerProjectHelper, Action clearVisualObjectsHandler)
            : base(logService, languageService, visualizerContext)
        {
            this.calvobexPrompService = calvobexPrompService;
            this.visualizerProjectHelper = visualizerProjectHelper;
            this.clearVisualObjectsHandler = clearVisualObjectsHandler;

            ImageName = "iconshock/eraser.png";
            Description = Translate("CALVOBEX_VisualizerControl_RemoveAllProjectData");
            ShortName = Translate("CALVOBEX_VisualizerControl_RemoveAllProjectData_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
        }

        protected override void OnCheckAvailability()
        {
            // Tied to the active display, not to whether a project exists.
            IsAvailable = VisualizerContext.ActiveDisplay != null;
        }

        protected override void OnExecute()
        {
            GplProject project = visualizerProjectHelper();

            if (project == null)
            {
                // With no project, no prompt is shown and nothing is cleared.
                return;
            }

            if (!calvobexPrompService.ConfirmClearVisualScene(project.Name, true, true))
            {
                // A declined prompt returns without calling the clear handler.
                return;
            }

            clearVisualObjectsHandler();
        }
    }
}
