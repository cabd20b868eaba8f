/*
 * Adds the statement resource files that a sequence needs but its project lacks. OnCanExecute and
 * OnBeforeExecution each ask SequenceUtils for the missing resources of the CommandParameter
 * sequence in the selected project, and store the result in resourcesToAdd. After the user
 * confirms, OnExecute writes each resource to a temp folder and adds it to the project one at a
 * time. The command is enabled only when nothing else runs, a project is selected, the parameter
 * is a GplSequence and at least one resource is missing.
 */
using System;
using System.IO;
using System.Linq;

using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class IncludeSequenceResourcesCommand : BackgroundCommandBase
	{
		private readonly ILanguageService languageService;
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly IStatementRegistry statementRegistry;
		private readonly ProjectManager projectManager;
		private readonly Func<bool> getIsRunning;
		private readonly Func<GplProject> getSelectedProject;

		/// <summary>
		/// Shared by all three overrides. It starts as an empty array so Any() has something to
		/// test before the first lookup.
		/// </summary>
		private StatementResource[] resourcesToAdd;

		public IncludeSequenceResourcesCommand(ILogService logService, ILanguageService languageService, IGDSPromptService calvoBexPromptService, IStatementRegistry statementRegistry, ProjectManager projectManager, Func<bool> getIsRunning, Func<GplProject> getSelectedProject) : base(logService)
		{
			this.languageService = languageService;
			this.calvoBexPromptService = calvoBexPromptService;
			this.statementRegistry = statementRegistry;
			this.projectManager = projectManager;
			this.getIsRunning = getIsRunning;
			this.getSelectedProject = getSelectedProject;

			this.resourcesToAdd = new StatementResource[0];
		}

		protected override bool OnCanExecute()
		{
			// --------------------------------------------------------
			// Check For Concurrent Execution
			// --------------------------------------------------------
			if(this.getIsRunning())
			{
				return false;
			}

			// --------------------------------------------------------
			// Check Parameters
			// --------------------------------------------------------
			var project = this.getSelectedProject();
			var sequence = this.CommandParameter as GplSequence;

			if(project is null || sequence is null)
			{
				return false;
			}

			// --------------------------------------------------------
			// Check Whether Resources Are Missing
			// --------------------------------------------------------
			this.resourcesToAdd = SequenceUtils.GetMissingProjectResources(this.statementRegistry, sequence, project);

			return this.resourcesToAdd.Any();
		}

		protected override bool OnBeforeExecution()
		{
			// --------------------------------------------------------
			// Check Prerequisites
			// --------------------------------------------------------
			var project = this.getSelectedProject();
			var sequence = this.CommandParameter as GplSequence;

			if(project is null || sequence is null)
			{
				return false;
			}

			// Recomputed because the project or sequence may have changed since OnCanExecute. An
			// empty result cancels the run before the confirmation prompt is shown.
			this.resourcesToAdd = SequenceUtils.GetMissingProjectResources(this.statementRegistry, sequence, project);

			if(this.resourcesToAdd.Any() == false)
			{
				return false;
			}
			
			// --------------------------------------------------------
			// Confirm Adding To Project
			// --------------------------------------------------------
			return this.calvoBexPromptService.ConfirmAddProjectResources(project);
		}

		protected override void OnExecute()
		{
			// OnExecute does not look the resources up again. It copies the list that
			// OnBeforeExecution computed into a local and works from that.
			var project = this.getSelectedProject();

			if(project is null)
			{
				return;
			}

			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			var resourcesToAdd = this.resourcesToAdd;
			string tempFolder;

			// --------------------------------------------------------
			// Create Temp Folder
			// --------------------------------------------------------
			tempFolder = FileUtils.CreateTempFolder();

			try
			{

				// --------------------------------------------------------
				// Add Statement Files To Project
				// --------------------------------------------------------
				foreach (var statementResource in resourcesToAdd)
				{
					// Each resource is written under its own FileName in the temp folder and added
					// to the project from there. Waiting for the project manager to go idle (limit
					// 15000) before the next write keeps the adds one at a time. It also means
					// each add has ended, or its wait has run out, before the finally block
					// removes the folder.
					var filePath = Path.Combine(tempFolder, statementResource.FileName);

					// Write Out
					FileUtils.WriteAllBytes(filePath, statementResource.Data);

					// Add To Project
					this.projectManager.AddProjectFile(project, filePath);

					// Wait for add to complete
					this.WaitCondition(() => this.projectManager.IsBackgroundExecuting == false, 15000);
				}

			}
			finally
			{
				FileUtils.DeleteDirectory(tempFolder);
			}
		}
	}
}
