/*
 * Imports a CAD file as a new visual resource. The import prompt supplies the file path, extra
 * files, an offset transform, an icon, a friendly name and a category, and these become a
 * VisualResource that is registered with the resource manager together with its files. Nothing is
 * created if the prompt returns false.
 */
using System.Collections.Generic;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System.IO;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class ImportCadFileCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly VisualResourceManager visualResourceManager;

        public ImportCadFileCommand(IGeneralPromptService generalPromptService, VisualResourceManager visualResourceManager)
        {
            this.generalPromptService = generalPromptService;
            this.visualResourceManager = visualResourceManager;
        }

        protected override void OnExecute()
        {
            bool action = generalPromptService.ShowCadImportUI(out string filePath, out string[] additionalFilePaths,
		        out GplTransform transformOffset,
		        out string iconPath, out string friendlyName, out string category);

            if (action == false)
            {
                return;
            }

            // Only file names, not full paths, are stored on the resource for the model and the
            // thumbnail; the full paths are passed separately in the file list.
            VisualResource visualResource = new VisualResource(visualResourceManager)
                                            {
                                                Name = Path.GetFileName(filePath),
                                                Offset = transformOffset,
                                                ThumbnailImageName = Path.GetFileName(iconPath),
                                                FriendlyName = friendlyName,
                                                Category = category,
                                            };

            // The list holds the additional files followed by the icon path, with the icon last;
            // the main file path is not part of it.
            List<string> allFilePaths = new List<string>();
            allFilePaths.AddRange(additionalFilePaths);
            allFilePaths.Add(iconPath);

            visualResourceManager.Add(visualResource, true, allFilePaths.ToArray());
        }
    }
}
