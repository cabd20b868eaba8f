/*
 * Imports a classifier model from a zip archive in two stages. OnBeforeExecution asks for the
 * archive, extracts it into a temporary folder and checks its manifest. It reads the model name
 * from the first XML file under Cache/Classifier and asks before overwriting a model of the same
 * name, and only when all of that passes does it keep the folder and name in fields. OnExecute
 * then deletes any existing model of that name, restores the folder into the engine's Cache area
 * and refreshes the model list. Its finally block removes the temporary folder and clears both
 * fields.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ImportClassifierModelCommand : BackgroundCommandBase
	{
		#region Fields

		private readonly ILanguageService languageService;

		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly VisionFileManagerConnection visionFileManagerConnection;

		/// <summary>
		/// Temporary extraction folder handed from OnBeforeExecution to OnExecute; empty between
		/// runs.
		/// </summary>
		private string archiveFolder;

		private string importClassifierModelName;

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

		public ImportClassifierModelCommand(ILogService logService, ILanguageService languageService,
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
			// Stays true on every early exit or exception, so the finally block deletes the
			// extracted files unless the import was fully approved.
			bool doClean = true;
			try
			{
				ZipFile.ExtractToDirectory(archiveFile, tempArchive);
				if (!visionFileManagerConnection.GetManifestDetails(tempArchive, "Folder", out string folder))
				{
					throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
				}

				if (!GetModelNameFromArchive(tempArchive, out string modelName))
				{
					throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
				}

				// The name comparison ignores case, so "Parts" in the archive matches an existing
				// "PARTS" model.
				if (communicationService.ClassifierModels.Any(cm => string.Compare(cm.Name, modelName, true) == 0))
				{
					if (!visionPromptService.ConfirmClassifierModelOverwrite(modelName))
					{
						// Declining returns false, and the finally block still runs with doClean
						// set, which removes the extraction.
						return false;
					}
				}

				doClean = false;
				archiveFolder = tempArchive;
				importClassifierModelName = modelName;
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
				if(communicationService.ClassifierModels.Any(cm => string.Compare(cm.Name, importClassifierModelName, true) == 0))
				{
					communicationService.DeleteClassifierModel(importClassifierModelName);
					// Waits until the engine no longer reports running, with a limit of 10000,
					// before the restore begins.
					Wait(() => !communicationService.IsRunning, 10000);
				}

				visionFileManagerConnection.RestoreDirectory(tempArchive, "Cache");

				if (!string.IsNullOrEmpty(importClassifierModelName))
				{
					communicationService.RefreshClassifierModelListing();
					Wait(() => !communicationService.IsRunning, 10000);
				}				
			}
			finally
			{
				FileUtils.DeleteDirectory(tempArchive);
				importClassifierModelName = string.Empty;
				archiveFolder = string.Empty;
			}
		}

		private bool GetFileName(out string fileName)
		{
			fileName = string.Empty;
			bool result = visionPromptService.SelectFile("PV_ImportClassifierModelCommand_Title",
				new[] { "PV_ImportClassifierModelCommand_Title" }, new[] { ".zip" }, ".zip", false, out string[] fileNames);

			if (result) fileName = fileNames.FirstOrDefault();
			return result;
		}

		private bool GetModelNameFromArchive(string folder, out string modelName)
		{
			modelName = null;
			// Directory.GetFiles throws if the archive has no Cache/Classifier folder, and the
			// exception leaves OnBeforeExecution through its cleanup.
			string[] xmlFiles = Directory.GetFiles(Path.Combine(folder, @"Cache/Classifier"), "*.xml");

			if (xmlFiles == null || xmlFiles.Length == 0) return false;

			string archiveFile = Path.GetFileNameWithoutExtension(xmlFiles.First()); //PVAI model name . XML

			//Needed to fix file names contains periods
			int index = archiveFile.IndexOf(".");
			// For example, Widget.v2.xml gives Widget.v2, and index 6 trims it to Widget. A name
			// starting with a period has index 0 and is kept whole.
			if (index > 0) 
			{
				archiveFile = archiveFile.Substring(0, index); 
			}

			modelName = archiveFile;

			return !string.IsNullOrEmpty(modelName);
		}

		#endregion
	}
}
