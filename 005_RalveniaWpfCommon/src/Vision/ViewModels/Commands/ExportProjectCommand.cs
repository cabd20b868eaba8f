/*
 * Exports the engine's active project to a zip file the user chooses. OnBeforeExecution prompts
 * for the path, defaulting to the project name plus .zip, and stores it. OnExecute backs up the
 * remote /Project Data/<project> folder into a temporary folder named after the project and zips
 * it. In a finally block it deletes the temporary folder and clears the stored path.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ExportProjectCommand : BackgroundCommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly VisionFileManagerConnection visionFileManagerConnection;

		private readonly IWorkingSource workSource;

		private string outputFileName;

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

		public ExportProjectCommand(ILogService logService, IVisionPromptService visionPromptService, 
			IVisionEngineClientService communicationService, IWorkingSource workSource, FileManager fileManager) : base(logService)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			visionFileManagerConnection = fileManager.FileConnections.FirstOrDefault(fc => fc is VisionFileManagerConnection) as VisionFileManagerConnection;
		}

		#endregion

		#region Methods
		protected override bool OnCanExecute()
		{
			// Needs a connection, an idle work source, a vision file connection found in the
			// constructor and an active project name.
			return IsConnected
				&& !workSource.IsRunning
				&& visionFileManagerConnection != null
				&& !string.IsNullOrEmpty(communicationService.ActiveProjectName);
		}

		protected override bool OnBeforeExecution()
		{
			if (GetFileName(communicationService.ActiveProjectName, out string fileName))
			{
				outputFileName = fileName;
				return true;
			}
			return false;
		}

		protected override void OnExecute()
		{
			string projectName = communicationService.ActiveProjectName;
			string fileName = outputFileName;

			// The active project name is read again here, so if it was cleared after the prompt
			// nothing is exported.
			if (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(fileName)) return;

			string tempArchive = FileUtils.CreateTempFolder();
			try
			{
				string archiveFolder = System.IO.Path.Combine(tempArchive, projectName);
				Directory.CreateDirectory(archiveFolder);

				//Create the path to the source folder in the Visual server portion of the disk.
				string folder = $@"/Project Data/{projectName}";

				visionFileManagerConnection.BackupDirectory(archiveFolder, folder, "VisionProject", true);

				// Removed first because ZipFile.CreateFromDirectory throws when the target file
				// exists. Only the contents of the project folder go into the archive, not the
				// folder itself.
				FileUtils.DeleteFile(fileName);
				ZipFile.CreateFromDirectory(archiveFolder, fileName);
			}
			finally
			{
				// Runs on failure too, so a failed backup leaves no temporary data and the next
				// run has to prompt again.
				FileUtils.DeleteDirectory(tempArchive);
				outputFileName = string.Empty;
			}
		}

		private bool GetFileName(string projectName, out string fileName)
		{
			return visionPromptService.SelectOutputFile("PV_ExportProjectCommand_Title", new[] { "PV_ExportProjectCommand_Title" }, new[] { ".zip" }, ".zip", $"{projectName}.zip", out fileName);
		}
		#endregion
	}
}
