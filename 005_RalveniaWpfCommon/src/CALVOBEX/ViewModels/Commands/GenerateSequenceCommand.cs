/*
 * Generates or refreshes sequence resources for a GPL project file as a background command.
 * CommandParameter must be a GenerateSequenceArguments carrying the project, file and sequence,
 * plus optional callbacks. OnCanExecute enables the command only when project-level resources are
 * missing or CheckForDifferences returns false. OnBeforeExecution makes sure the GPL code file
 * exists and asks before adding project resources. OnExecute checks for a version upgrade, adds
 * missing resources, regenerates, and wraps this work in the before and after callbacks.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    internal class GenerateSequenceCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IWorkingSource workingSource;

        public GenerateSequenceCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            SequenceDataManager sequenceDataManager,
            IWorkingSource workingSource) : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.sequenceDataManager = sequenceDataManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            // A parameter of any other type gives null args, which disables the command through
            // the null checks below.
            var args = this.CommandParameter as GenerateSequenceArguments;
            var gPLProject = args?.Project;
            var gPLSequence = args?.Sequence;
            if (this.workingSource.IsRunning || gPLProject == null || gPLSequence == null)
            {
                return false;
            }

            // The command is enabled only when there is something to do: either project-level
            // resources are missing or the sequence data differs (CheckForDifferences is false).
            var projectResourcesMissing = this.sequenceDataManager.AreProjectLevelResourcesMissing(args.Project, args.File);
            var shouldUpdateSequenceResources = !this.sequenceDataManager.CheckForDifferences(args.Project, args.File);
            return
                projectResourcesMissing || shouldUpdateSequenceResources;
        }

        protected override bool OnBeforeExecution()
        {
            var args = this.CommandParameter as GenerateSequenceArguments;
            var gPLProject = args?.Project;
            var gPLFile = args?.File;
            if (gPLProject == null || gPLFile == null)
            {
                return false;
            }

            // When no code file is found, execution is always cancelled. The user is notified only
            // when a file name can be resolved, otherwise the cancel is silent.
            var gPLCodeFile = this.sequenceDataManager.GetGplCodeFile(gPLProject, gPLFile);
            if (gPLCodeFile == null)
            {
                var fileName = this.sequenceDataManager.GetGplCodeFileName(gPLProject, gPLFile);
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                this.calvoBexPromptService.NotifyMissingSequenceGplFile(fileName);

                return false;
            }

            // When resources are present this returns true without prompting. When they are
            // missing, the user's answer to ConfirmAddProjectResources decides whether OnExecute
            // runs.
            return
                !this.sequenceDataManager.AreProjectLevelResourcesMissing(gPLProject, gPLFile) ||
                this.calvoBexPromptService.ConfirmAddProjectResources(gPLProject);
        }

        protected override void OnExecute()
        {
            var args = this.CommandParameter as GenerateSequenceArguments;
            var gPLProject = args?.Project;
            var gPLFile = args?.File;
            if (gPLProject == null || gPLFile == null)
            {
                return;
            }

            // BeforeGeneration runs before any manager call and AfterGeneration after all of them,
            // and both are optional. If a manager call throws, AfterGeneration is not reached.
            args.BeforeGeneration?.Invoke();

            // The version upgrade check comes first, followed by the resource test and then the
            // difference check, in that order.
            this.sequenceDataManager.CheckForVersionUpgrade(gPLProject, gPLFile);

            // The resource test is repeated here against the state left by the upgrade call, not
            // taken from OnBeforeExecution.
            var addProjectLevelResources = this.sequenceDataManager.AreProjectLevelResourcesMissing(gPLProject, gPLFile);
            if (addProjectLevelResources)
            {
                this.sequenceDataManager.UpdateProjectLevelResources(gPLProject, gPLFile);
            }

            // GenerateAndUpdate runs only when CheckForDifferences returns false, the same
            // condition OnCanExecute uses for shouldUpdateSequenceResources.
            var hasDifferences = this.sequenceDataManager.CheckForDifferences(gPLProject, gPLFile);
            if (!hasDifferences)
            {
                this.sequenceDataManager.GenerateAndUpdate(gPLProject, gPLFile);
            }

            args.AfterGeneration?.Invoke();
        }

        #endregion
    }
}
