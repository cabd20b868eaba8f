/*
 * Brings the project's Resource.gpl in line with requested removals, additions and upgrades. The
 * file is created first if it is missing. Its text is rewritten step by step through
 * RemoveResource and AddResource, and resources kept as separate files have those project files
 * deleted or added alongside. The finished text is formatted, written back and re-parsed.
 * BeforeGeneration and AfterGeneration wrap the whole run; both are invoked even when no resource
 * file could be obtained.
 */
using System;
using System.Linq;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class GenerateResourcesCommand : BackgroundCommandBase
    {
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IModuleResourceFileHelper moduleResourceFileHelper;
        private readonly IGplFormatter gplFormatter;
        private readonly IStatementRegistry statementRegistry;
        private readonly ProjectManager projectManager;
        private readonly GplProgramFileManager gplProgramFileManager;

        public GenerateResourcesCommand(
            ILogService logService,
            IProjectCompilationHelper projectCompilationHelper,
            IModuleResourceFileHelper moduleResourceFileHelper,
            IGplFormatter gplFormatter,
            IStatementRegistry statementRegistry,
            ProjectManager projectManager,
            GplProgramFileManager gplProgramFileManager)
            : base(logService)
        {
            this.projectCompilationHelper = projectCompilationHelper;
            this.moduleResourceFileHelper = moduleResourceFileHelper;
            this.gplFormatter = gplFormatter;
            this.statementRegistry = statementRegistry;
            this.projectManager = projectManager;
            this.gplProgramFileManager = gplProgramFileManager;
        }

        /// <summary>
        /// Enabled whenever a project is present; unlike the other commands here, it does not check
        /// whether work is already running.
        /// </summary>
        protected override bool OnCanExecute()
        {
            var arguments = CommandParameter as GenerateResourcesArguments;
            return arguments?.Project != null;
        }

        protected override void OnExecute()
        {
            var arguments = CommandParameter as GenerateResourcesArguments;
            var project = arguments?.Project;
            if (project == null) return;
            // Runs before Resource.gpl is looked up or created.
            arguments.BeforeGeneration?.Invoke();
            var resourceFile = GetResourceFile(project);
            if (resourceFile != null)
            {
                var text = gplProgramFileManager.GetFileText(project, resourceFile);
                // Removals run before additions, so an identifier listed in both ends up present.
                foreach(var identifier in arguments.ResourcesToRemove) text = RemoveResource(project, text, identifier);
                foreach(var identifier in arguments.ResourcesToAdd) text = AddResource(project, text, identifier);
                // An upgrade is a removal followed by an addition. For file-mode resources this
                // deletes the old project file and writes it again from the data the registry
                // currently holds.
                foreach(var identifier in arguments.ResourcesToUpgrade)
                {
                    text = RemoveResource(project, text, identifier);
                    text = AddResource(project, text, identifier);
                }
                // Only the final text is written, after all three lists are processed, followed by
                // a forced parse of the file.
                UpdateFileContents(project, resourceFile, text);
                projectCompilationHelper.ForceParse(project, resourceFile);
            }
            // Runs even when Resource.gpl could not be obtained and nothing was changed.
            arguments.AfterGeneration?.Invoke();
        }

        /// <summary>
        /// An identifier unknown to the registry leaves the text unchanged. File-mode resources
        /// also add a project file and wait for the project manager before returning.
        /// </summary>
        private string AddResource(GplProject project, string text, Guid identifier)
        {
            var resource = statementRegistry.GetResource(identifier);
            if (resource != null)
            {
                text = moduleResourceFileHelper.AddResource(resource, text);
                if (resource.Mode == ResourceMode.ResourceFile)
                {
                    projectManager.AddProjectFile(project, resource.FileName, resource.Data);
                    Wait(() => !projectManager.IsBackgroundExecuting, 10000);
                }
            }
            return text;
        }

        /// <summary>
        /// The declaration is removed from the text whether or not the registry still knows the
        /// identifier. The project file is deleted only when the registry resolves the identifier
        /// to a file-mode resource and a file with that name exists.
        /// </summary>
        private string RemoveResource(GplProject project, string text, Guid identifier)
        {
            text = moduleResourceFileHelper.RemoveResource(identifier, text);
            var resource = statementRegistry.GetResource(identifier);
            if (resource != null && resource.Mode == ResourceMode.ResourceFile)
            {
                // Matches the resource's file name case-insensitively against the project's files.
                var file = project.Files.FirstOrDefault(f => string.Compare(f.Name, resource.FileName, true) == 0);
                if (file != null)
                {
                    projectManager.DeleteProjectFile(project, file);
                    Wait(() => !projectManager.IsBackgroundExecuting, 10000);
                }
            }
            return text;
        }

        /// <summary>
        /// Same lookup-or-create as in GenerateCodeFromStatementCommand; the result is null if the
        /// default file did not appear within the wait.
        /// </summary>
        private GplFile GetResourceFile(GplProject project)
        {
            var resourceFile = project.Files.FirstOrDefault(f => string.Compare(f.Name, "Resource.gpl", true) == 0);
            if (resourceFile == null)
            {
                projectManager.AddDefaultResourceFile(project);
                Wait(() => !projectManager.IsBackgroundExecuting, 10000);
            }
            return project.Files.FirstOrDefault(f => string.Compare(f.Name, "Resource.gpl", true) == 0);
        }

        /// <summary>
        /// The write happens between ReferenceFile and DereferenceFile.
        /// </summary>
        private void UpdateFileContents(GplProject project, GplFile file, string text)
        {
            var lines = gplFormatter.FormatLines(text, true);
            gplProgramFileManager.ReferenceFile(project, file);
            gplProgramFileManager.UpdateDocument(project, file, lines);
            gplProgramFileManager.DereferenceFile(project, file);
        }
    }
}
