/*
 * Adds an expression the user types to the monitoring list, for the project in the shared
 * execution state. OnCanExecute offers the command only while that project exists, is not idle and
 * is paused. OnExecute reads the project again and asks the prompt service for an expression. It
 * builds an ExpressionVariableItem that gets a delegate for checking whether the project is
 * running, then hands the item to the monitoring manager.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Monitoring.Expressions;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class AddExpressionToWatchCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ControllerHelper controllerHelper;
        private readonly MonitoringManager monitoringManager;
        private readonly ExecutionManager executionManager;
        private readonly ExecutionState executionState;

        public AddExpressionToWatchCommand( ILanguageService languageService,
                                            IGDSPromptService calvoBexPromptService,
                                            ControllerHelper controllerHelper,
                                            MonitoringManager monitoringManager,
                                            ExecutionManager executionManager,
                                            ExecutionState executionState)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.controllerHelper = controllerHelper;
            this.monitoringManager = monitoringManager;
            this.executionManager = executionManager;
            this.executionState = executionState;
        }

        protected override bool OnCanExecute()
        {
            var project = executionState.ExecutionProject;
            // All three checks must pass. A project that is not idle but is running fails
            // IsProjectPaused, and a null project short-circuits before any lookup by name.
            return project != null && !executionManager.IsProjectIdle(project.Name) && executionManager.IsProjectPaused(project.Name);
        }

        protected override void OnExecute()
        {
            var project = executionState.ExecutionProject;
            // Checked again because the execution project can change between the availability
            // check and execution. The paused state is not checked again here.
            if (project == null)
            {
                return;
            }

            // A false result, such as a cancelled dialog, leaves the watch list unchanged. The
            // expression is used only after a true result.
            if (!calvoBexPromptService.ShowWatchExpressionUI( executionState, project, out var expression))
            {
                return;
            }

            // The lambda captures this project, so the item can ask later whether that same
            // project is running instead of keeping a value fixed at creation time.
            System.Func<bool> isProjectRunning = () => executionManager.IsProjectRunning( project.Name);
            var watchItem = new ExpressionVariableItem(languageService, controllerHelper, isProjectRunning, project.Name, expression);
            monitoringManager.AddItem( watchItem);
        }
    }
}
