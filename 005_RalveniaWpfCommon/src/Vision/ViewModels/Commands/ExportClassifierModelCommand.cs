/*
 * Exports the selected classifier model to a zip file the user chooses. OnBeforeExecution asks for
 * the output path and stores it in a field. OnExecute then copies the vision file manager's /Cache
 * tree into a temporary folder, keeping only entries that belong to the model, and zips that
 * folder. It deletes the temporary folder and clears the stored path in a finally block.
 * Availability requires a connection, an idle work source and a non-empty model name.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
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
	public class ExportClassifierModelCommand : ExportCommandBase
	{
		#region Fields

		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly VisionFileManagerConnection visionFileManagerConnection;

		private readonly IWorkingSource workingSource;

		private readonly Func<ClassifierModelInformation> selectedModelSource;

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

		private string SelectedModel
		{
			get
			{
				return selectedModelSource()?.Name;
			}
		}

		#endregion

		#region Constructors

		public ExportClassifierModelCommand(ILogService logService, IVisionPromptService visionPromptService,
			IVisionEngineClientService communicationService, IWorkingSource workingSource, FileManager fileManager,
			Func<ClassifierModelInformation> selectedModelSource) : base(logService)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workingSource = workingSource;
			this.selectedModelSource = selectedModelSource;
			// The first file connection of type VisionFileManagerConnection, or null if the file
			// manager holds none.
			visionFileManagerConnection = fileManager.FileConnections.FirstOrDefault(fc => fc is VisionFileManagerConnection) as VisionFileManagerConnection;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			return IsConnected && !workingSource.IsRunning && !string.IsNullOrEmpty(SelectedModel);
		}

		protected override bool OnBeforeExecution()
		{
			if (GetFileName(SelectedModel, out string fileName))
			{
				outputFileName = fileName;
				return true;
			}
			return false;
		}

		protected override void OnExecute()
		{
			string classifierModel = SelectedModel;
			string fileName = outputFileName;
			// Returns without work when OnBeforeExecution has not stored a path, or when the model
			// selection has changed to none in the meantime.
			if (string.IsNullOrEmpty(classifierModel) || string.IsNullOrEmpty(fileName)) return;

			string tempArchive = FileUtils.CreateTempFolder();
			try
			{
				string cacheFolder = Path.Combine(tempArchive, "Cache");
				Directory.CreateDirectory(cacheFolder);

				string baseClassifierFolder = "/Cache/Classifier/";
				string baseModelFolder = $"/Cache/Classifier/{classifierModel}/";
				string folder = "/Cache";

				// Filter passed to BackupDirectory with an entry name and whether it is a
				// directory. A file is kept when it lies in the model's folder or its base name
				// matches the model name. A directory is kept when it matches /Cache or
				// /Cache/Classifier/ (both checked with true) or the model folder itself (checked
				// with false).
				Func<string, bool, bool> UseObject = (name, isDirectory) =>
				{
					if (!isDirectory) return IsFileInFolder(baseModelFolder, name) || (DoesFileNameBaseMatch(classifierModel, name));

					//Include folder or sub if either match.
					return DoesFolderMatch(folder, name, true) || DoesFolderMatch(baseClassifierFolder, name, true) || DoesFolderMatch(baseModelFolder, name, false);
				};

				visionFileManagerConnection.BackupDirectory(cacheFolder, folder, "Cache", true, UseObject);

				// ZipFile.CreateFromDirectory throws if the destination file already exists, so a
				// file the user agreed to replace is removed first.
				FileUtils.DeleteFile(fileName);
				ZipFile.CreateFromDirectory(cacheFolder, fileName);
			}
			finally
			{
				FileUtils.DeleteDirectory(tempArchive);
				outputFileName = string.Empty;
			}
		}

		private bool GetFileName(string modelName, out string fileName)
		{
			return visionPromptService.SelectOutputFile("PV_ExportClassifierModelCommand_Title", new[] { "PV_ExportClassifierModelCommand_Title" }, new[] { ".zip" }, ".zip", $"{modelName}.zip", out fileName);
		}

		#endregion
	}
}
