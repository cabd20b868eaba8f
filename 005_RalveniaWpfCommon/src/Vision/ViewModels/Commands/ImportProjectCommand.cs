/*
 * Imports a vision project from a zip archive. OnBeforeExecution prompts for the archive, extracts
 * it to a temporary folder and reads the project folder from its manifest. It derives the project
 * name from that folder and confirms any overwrite of an existing project, keeping the folder and
 * name in fields only on success. OnExecute clears the engine's current project, restores the
 * archive under the VisionProject category and loads the imported project by name. It then deletes
 * the temporary folder and resets both fields in a finally block.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ImportProjectCommand : BackgroundCommandBase
	{
		#region Fields

		private readonly ILanguageService languageService;

		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly VisionFileManagerConnection visionFileManagerConnection;

		private string archiveFolder;

		private string importProjectName;

		#endregion

		#region Properties

		public bool IsConnected
		{
			get
			{
				return communicationService.IsConnected;
			}
		}

		#endregion

		#region Constructors

		public ImportProjectCommand(ILogService logService, ILanguageService languageService,
			IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource,
			FileManager fileManager) : base(logService)
		{
			this.languageService = languageService;
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			visionFileManagerConnection = fileManager.FileConnections.FirstOrDefault(fc => fc is VisionFileManagerConnection) as VisionFileManagerConnection;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			return IsConnected && !workSource.IsRunning && visionFileManagerConnection != null;
		}

		protected override bool OnBeforeExecution()
		{
			if (!GetFileName(out string archiveFile)) return false;

			string tempArchive = FileUtils.CreateTempFolder();
			// Cleared only once everything is approved. On cancel, a bad manifest or any
			// exception, the finally block deletes the extracted archive.
			bool doClean = true;
			try
			{
				ZipFile.ExtractToDirectory(archiveFile, tempArchive);
				if (!visionFileManagerConnection.GetManifestDetails(tempArchive, "Folder", out string folder))
				{
					throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
				}

				//the folder starts with \ and ends with \. The TrimEnd gets rid of the last character, so GetFileName gets the desired base name.
				string projectName = System.IO.Path.GetFileName(folder.TrimEnd(System.IO.Path.DirectorySeparatorChar));

				// For example, a manifest folder of \ trims to an empty string, which gives an
				// empty name and is rejected.
				if(string.IsNullOrEmpty(projectName))
				{
					throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
				}

				// Existing project names are matched ignoring case before the overwrite prompt.
				if(communicationService.AvailableProjects.Any(p => string.Compare(p, projectName, true) == 0))
				{
					if(!visionPromptService.ConfirmVisionProjectOverwrite(projectName))
					{
						return false;
					}
				}

				doClean = false;
				archiveFolder = tempArchive;
				importProjectName = projectName;
			}
			finally
			{
				if (doClean)
				{
					FileUtils.DeleteDirectory(tempArchive);
				}
			}

			return true;
		}

		protected override void OnExecute()
		{
			string tempArchive = archiveFolder;
			try
			{
				// The active project is cleared and the engine is allowed to finish, with a limit
				// of 10000 on the wait, before the files are restored.
				communicationService.ClearProject();
				Wait(() => !communicationService.IsRunning, 10000);

				visionFileManagerConnection.RestoreDirectory(tempArchive, "VisionProject");

				if (!string.IsNullOrEmpty(importProjectName))
				{
					// Loads the imported project by name once the restore is done.
					communicationService.LoadProject(importProjectName);
					Wait(() => !communicationService.IsRunning, 10000);
				}				
			}
			finally
			{
				// Runs even if a step throws, removing the extracted files and resetting the state
				// so the next run starts from a new prompt.
				FileUtils.DeleteDirectory(tempArchive);
				importProjectName = string.Empty;
				archiveFolder = string.Empty;
			}
		}

		private bool GetFileName(out string fileName)
		{
			fileName = string.Empty;
			bool result = visionPromptService.SelectFile("PV_ImportProjectCommand_Title",
				new[] { "PV_ExportProjectCommand_Title" }, new[] { ".zip" }, ".zip", false, out string[] fileNames);

			if (result) fileName = fileNames.FirstOrDefault();
			return result;
		}

		#endregion
	}
}
