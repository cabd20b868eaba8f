/*
 * Turns a registered statement into code text and makes sure the project's Resource.gpl declares
 * every resource that statement needs. OnBeforeExecution creates a fresh statement instance from
 * the registry. For the built-in conditional and loop statements it uses a fixed text template.
 * For any other statement it shows the instance editor, validates the result and generates the
 * code. The instance, definition and text are written back onto the
 * GenerateCodeFromStatementArguments passed as CommandParameter, and OnExecute reads them from
 * there. OnExecute then adds missing resources to Resource.gpl, creating the file if needed, and
 * hands the text to the AfterOperationCompleted callback.
 */
using System;
using System.Linq;
using System.Text;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using System.Windows;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class GenerateCodeFromStatementCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        /// <summary>
        /// Used both to show the statement instance editor and to report validation or generation
        /// failure to the user.
        /// </summary>
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IWorkingSource workingSource;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IModuleResourceFileHelper moduleResourceFileHelper;
        private readonly IGplFormatter gplFormatter;
        private readonly IGplNameService gplNameService;
        /// <summary>
        /// Used to create the default Resource.gpl, add project files for file-mode resources, and
        /// tell when its background work has finished.
        /// </summary>
        private readonly ProjectManager projectManager;
        /// <summary>
        /// Reads and rewrites the text of Resource.gpl.
        /// </summary>
        private readonly GplProgramFileManager gplProgramFileManager;

        public GenerateCodeFromStatementCommand(
            ILanguageService languageService,
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry,
            IWorkingSource workingSource,
            IProjectCompilationHelper projectCompilationHelper,
            IModuleResourceFileHelper moduleResourceFileHelper,
            IGplFormatter gplFormatter,
            IGplNameService gplNameService,
            ProjectManager projectManager,
            GplProgramFileManager gplProgramFileManager)
            : base(logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.statementRegistry = statementRegistry;
            this.workingSource = workingSource;
            this.projectCompilationHelper = projectCompilationHelper;
            this.moduleResourceFileHelper = moduleResourceFileHelper;
            this.gplFormatter = gplFormatter;
            this.gplNameService = gplNameService;
            this.projectManager = projectManager;
            this.gplProgramFileManager = gplProgramFileManager;
        }

        /// <summary>
        /// Only the identifier is checked here; the project and whether the registry knows the
        /// identifier are checked later in GetArguments.
        /// </summary>
        protected override bool OnCanExecute()
        {
            var arguments = CommandParameter as GenerateCodeFromStatementArguments;
            return !workingSource.IsRunning && arguments != null && !string.IsNullOrEmpty(arguments.StatementIdentifier);
        }

        protected override bool OnBeforeExecution()
        {
            // Any missing argument, project or registry entry cancels execution before any UI is
            // shown.
            if (!GetArguments(out var arguments, out var project, out var statementInstance, out var statementDefinition)) return false;
            // For the statements with a fixed template, the editor and validation are skipped
            // entirely and the template becomes the text.
            if (!CheckConditional(statementDefinition, out var text))
            {
                // Cancelling the editor cancels the command.
                if (!calvoBexPromptService.ShowStatementInstanceEditorUI(project, statementDefinition, statementInstance)) return false;
                // Validation errors or a failed generation leave text null; the user is notified
                // and nothing is generated.
                if (!CheckForErrors(statementDefinition, statementInstance, out text))
                {
                    calvoBexPromptService.NotifyStatementErrors();
                    return false;
                }
            }
            // These values are stored on the shared argument object because OnExecute reads them
            // from CommandParameter rather than receiving them directly.
            arguments.StatementInstance = statementInstance;
            arguments.StatementDefinition = statementDefinition;
            arguments.StatementText = text;
            return true;
        }

        protected override void OnExecute()
        {
            var arguments = CommandParameter as GenerateCodeFromStatementArguments;
            var project = arguments?.Project;
            var statementInstance = arguments?.StatementInstance;
            var statementDefinition = arguments?.StatementDefinition;

            // Guards against the argument object not having been filled by a successful
            // OnBeforeExecution.
            if (project == null || statementInstance == null || statementDefinition == null) return;
            var resourceIdentifiers = statementDefinition.GetResources(statementInstance);
            var resourceFile = GetResourceFile(project);
            if (resourceFile == null) return;
            var text = gplProgramFileManager.GetFileText(project, resourceFile);
            // Only the identifiers already declared in the file's current text are collected, so
            // each resource is added at most once.
            var existingResourceIdentifiers = moduleResourceFileHelper.GetResourceDetails(text).Select(r => r.Identifier).ToArray();
            // For example, if the statement needs A and B and the file already declares B, only A
            // is added.
            var resourceIdentifiersToAdd = resourceIdentifiers.Where(r => !existingResourceIdentifiers.Contains(r)).ToArray();
            if (resourceIdentifiersToAdd.Any())
            {
                foreach (var resourceIdentifier in resourceIdentifiersToAdd)
                {
                    var resource = statementRegistry.GetResource(resourceIdentifier);
                    if (resource != null)
                    {
                        // AddResource returns new text, which is chained so each addition builds
                        // on the previous one.
                        text = moduleResourceFileHelper.AddResource(resource, text);
                        // File-mode resources also need their data written as a separate project
                        // file; the wait lets the project manager finish before the next resource
                        // is processed.
                        if (resource.Mode == ResourceMode.ResourceFile)
                        {
                            projectManager.AddProjectFile(project, resource.FileName, resource.Data);
                            Wait(() => !projectManager.IsBackgroundExecuting, 10000);
                        }
                    }
                }
                // The file is rewritten and re-parsed only when at least one resource was added;
                // otherwise its contents are left untouched.
                UpdateFileContents(project, resourceFile, text);
                projectCompilationHelper.ForceParse(project, resourceFile);
            }
            var globalVariablesText = arguments.StatementText;
            // The callback is skipped when the text is empty; a conditional template or a
            // successful generation produces non-empty text.
            if (!string.IsNullOrEmpty(globalVariablesText)) arguments.AfterOperationCompleted?.Invoke(globalVariablesText);
        }

        /// <summary>
        /// All out values are set to null first, so every early false return leaves them defined.
        /// Each call asks the registry for a new statement instance.
        /// </summary>
        private bool GetArguments(out GenerateCodeFromStatementArguments arguments, out GplProject project, out StatementInstance statementInstance, out StatementDefinitionBase statementDefinition)
        {
            statementInstance = null;
            statementDefinition = null;
            project = null;
            arguments = CommandParameter as GenerateCodeFromStatementArguments;
            if (arguments == null) return false;
            project = arguments.Project;
            if (project == null) return false;
            var statementIdentifier = arguments?.StatementIdentifier;
            if (string.IsNullOrEmpty(statementIdentifier)) return false;
            statementInstance = statementRegistry.CreateStatement(statementIdentifier);
            if (statementInstance == null) return false;
            statementDefinition = statementRegistry.GetStatement(statementInstance);
            if (statementDefinition == null) return false;
            return true;
        }

        /// <summary>
        /// Maps a statement definition to fixed template text. For example, an IfStatement yields
        /// the two lines "If True Then" and "End If" and returns true. Any definition not listed
        /// leaves text null, so the result is false.
        /// </summary>
        private bool CheckConditional(StatementDefinitionBase statementDefinition, out string text)
        {
            text = null;
            switch (statementDefinition)
            {
                case WhileStatement _: text = "Do While True" + Environment.NewLine + "Loop"; break;
                case SelectStatement _: text = "Select True" + Environment.NewLine + "Case True" + Environment.NewLine + Environment.NewLine + "End Select"; break;
                case IfStatement _: text = "If True Then" + Environment.NewLine + "End If"; break;
                case ForStatement _: text = "For i = 1 To 10" + Environment.NewLine + "Next i"; break;
                case EndStatement _: text = "End"; break;
                case ElseStatement _: text = "Else"; break;
                case CaseStatement _: text = "Case True"; break;
            }
            return !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Validates and generates the statement inside a throwaway sequence so that the validator
        /// and generator have a state to work against. The result is false, with text left null,
        /// when validation reports any error.
        /// </summary>
        private bool CheckForErrors(StatementDefinitionBase statementDefinition, StatementInstance statementInstance, out string text)
        {
            text = null;
            var sequence = new GplSequence(languageService, logService);
            // The new sequence's first state hosts the statement; this relies on a fresh
            // GplSequence starting with at least one state.
            var state = sequence.States.First();
            state.AddStatement(statementInstance);

            var validationErrors = statementRegistry.GetValidator(statementInstance).Validate(statementDefinition, sequence, state, statementInstance);
            if (validationErrors.Any()) return false;

            var codeSegment = statementRegistry.GetGenerator(statementInstance).Generate(state, statementDefinition, statementInstance);
            // Placeholders are resolved in place: in every line, each variable's TokenName is
            // replaced by its Name, one variable after another.
            for (int index = 0; index < codeSegment.Lines.Count; index++)
            {
                var line = codeSegment.Lines[index];
                foreach (var variable in codeSegment.Variables) line = line.Replace(variable.TokenName, variable.Name);
                codeSegment.Lines[index] = line;
            }

            var builder = new StringBuilder();
            foreach(var line in codeSegment.Lines.Lines)
            {
                // Each line is trimmed and written on its own line, so the result carries no
                // indentation; the final Trim drops the trailing newline.
                builder.AppendLine(line.Trim());
            }

            text = builder.ToString().Trim();
            return true;
        }

        /// <summary>
        /// Looks up Resource.gpl by a case-insensitive name match and, if it is missing, asks the
        /// project manager to create the default file and waits for it. The lookup is repeated
        /// afterwards, so the result is still null if the file did not appear within the wait.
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
        /// Formats the text into lines and writes them while the file is referenced. UpdateDocument
        /// is bracketed by ReferenceFile and DereferenceFile, so the reference is released right
        /// after the write.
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
