/*
 * Deletes project variables from a file after user confirmation, then strips any scene links that
 * pointed at deleted locations or frames. The command takes either of two argument types: whole
 * variables go through DeleteData, single array elements through DeleteArrayData. Both paths
 * confirm through the prompt service and then pass what was removed to RemoveFromScene. The data
 * manager needs ReferenceFile before file data is read and a matching DereferenceFile afterwards,
 * and the scene file follows the same pairing.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    class DeleteGpoVariableCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly GpoDataManager gpoDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        public DeleteGpoVariableCommand(IGDSPromptService calvoBexPromptService, GpoDataManager gpoDataManager, VisualDisplayDataManager visualDisplayDataManager)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.gpoDataManager = gpoDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
        }

        /// <summary>
        /// Only the two argument types are accepted; any other parameter, including null, disables
        /// the command.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return CommandParameter is DeleteGpoVariableArguments || CommandParameter is DeleteGpoIndexVariableArguments;
        }

        /// <summary>
        /// The plain variable arguments are tried first, and the method returns at once if they
        /// match, so at most one overload runs.
        /// </summary>
        protected override void OnExecute()
        {
            var gpoVariableArgs = CommandParameter as DeleteGpoVariableArguments;
            if (gpoVariableArgs is not null)
            {
                Execute(gpoVariableArgs);
                return;
            }

            var gpoIndexArgs = CommandParameter as DeleteGpoIndexVariableArguments;
            if (gpoIndexArgs is not null)
            {
                Execute(gpoIndexArgs);
            }
        }

        /// <summary>
        /// Deletes whole variables, or all entries of an array variable, from the file's loaded
        /// data.
        /// </summary>
        private void Execute(DeleteGpoVariableArguments arguments)
        {
            var projectData = arguments.ProjectData;
            var project = arguments.Project;
            var file = arguments.File;
            // An empty selection or a missing project or file exits before any file is referenced,
            // so no dereference is needed on this path.
            if (!projectData.Any() || project is null || file is null)
            {
                return;
            }

            // The file is referenced before its data is read; DereferenceFile below runs whether
            // or not the user confirms.
            gpoDataManager.ReferenceFile(project, file);
            var projectDatum = gpoDataManager.GetProjectData(project, file);

            var itemsDeleted = new List<GplProjectData>();
            var firstSelectedItem = projectData.First();
            // The first selected item decides the mode. If it is an array, every item in the file
            // with the same type and name is deleted; for example, an array named pts with 3
            // entries is reported as 3 and all 3 are removed.
            var isTypeDeletion = firstSelectedItem.IsArray;
            if (isTypeDeletion || projectData.Length == 1)
            {
                var name = firstSelectedItem.Name;
                // Items are matched by exact runtime type and a case-sensitive name comparison.
                var itemsToDelete = projectDatum
                    .Where(pd => pd.GetType() == firstSelectedItem.GetType()
                    && pd.Name == firstSelectedItem.Name).ToArray();
                var amountToDelete = isTypeDeletion ? itemsToDelete.Length : 1;
                if (calvoBexPromptService.ConfirmVariableDelete(project, name, isTypeDeletion, amountToDelete))
                {
                    gpoDataManager.DeleteData(project, file, itemsToDelete);
                    itemsDeleted.AddRange(itemsToDelete);
                }
            }
            else if (calvoBexPromptService.ConfirmMultiVariableDelete(project))
            {
                gpoDataManager.DeleteData(project, file, projectData);
                itemsDeleted.AddRange(projectData);
            }

            gpoDataManager.DereferenceFile(project, file);

            // If the user declined, itemsDeleted is empty and RemoveFromScene returns right away.
            RemoveFromScene(project, file, itemsDeleted);
        }

        /// <summary>
        /// Deletes individual array entries. Unlike the other overload, it does not reference or
        /// dereference the file around the deletion.
        /// </summary>
        private void Execute(DeleteGpoIndexVariableArguments arguments)
        {
            var projectData = arguments.ProjectData;
            var project = arguments.Project;
            var file = arguments.File;
            if (!projectData.Any() || project is null || file is null)
            {
                return;
            }

            var prompt = false;
            if (projectData.Length > 1)
            {
                prompt = calvoBexPromptService.ConfirmMultiVariableDelete(project);
            }
            else
            {
                var projectDatum = projectData.First();
                // A single entry is confirmed by its ReferenceName and reported as one item, not
                // as an array.
                prompt = calvoBexPromptService.ConfirmVariableDelete(project, projectDatum.ReferenceName, false, 1);
            }

            if (!prompt)
            {
                return;
            }

            // Each entry is removed with its own DeleteArrayData call, in selection order.
            foreach (var projectDatum in projectData)
            {
                gpoDataManager.DeleteArrayData(project, file, projectDatum);
            }

            RemoveFromScene(project, file, projectData);
        }

        /// <summary>
        /// Removes scene links that refer to deleted location or frame data, and writes the scene
        /// back only if something changed.
        /// </summary>
        private void RemoveFromScene(GplProject project, GplFile file, IEnumerable<GplProjectData> itemsDeleted)
        {
            var locationDatum = itemsDeleted.OfType<LocationData>().ToArray();
            var frameDatum = itemsDeleted.OfType<FrameData>().ToArray();
            // Only location and frame data can have scene links here, so other kinds of deletion
            // never touch the scene.
            if (!locationDatum.Any() && !frameDatum.Any())
            {
                return;
            }

            // Only the first file of Scene kind in the project is updated; a project without one
            // is left alone.
            var sceneFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);
            if (sceneFile is null)
            {
                return;
            }

            visualDisplayDataManager.ReferenceFile(project, sceneFile);
            var sceneFileChanged = false;
            foreach (var location in locationDatum)
            {
                // The name match ignores case, so a trajectory listing PT1 still matches a deleted
                // location named pt1.
                bool ProjectDataNameMatches(string n) => string.Compare(n, location.ReferenceName, true) == 0;
                // The links are fetched again for each location, so links removed in an earlier
                // pass are not processed twice.
                var projectLinks = visualDisplayDataManager.GetProjectLinks(project, sceneFile);
                var locationLinks = projectLinks.OfType<VisualProjectDataLinkLocation>().ToArray();
                var trajectoryLinks = projectLinks.OfType<VisualProjectDataLinkTrajectory>().ToArray();
                // A location link is removed only if it belongs to the same project and file and
                // its data name matches.
                var locationLinksToDelete = locationLinks.Where(ll => project == ll.Project && file == ll.File && string.Compare(ll.ProjectDataName, location.ReferenceName, true) == 0).ToArray();
                foreach (var locationLink in locationLinksToDelete)
                {
                    visualDisplayDataManager.RemoveProjectDataLink(project, sceneFile, locationLink);
                    sceneFileChanged = true;
                }

                // A trajectory link is removed as a whole once any one of its data names matches
                // the deleted location.
                var trajectoriesLinksToDelete = trajectoryLinks.Where(tl => project == tl.Project && file == tl.File && tl.ProjectDataNames.Any(ProjectDataNameMatches)).ToArray();
                foreach (var trajectoriesLink in trajectoriesLinksToDelete)
                {
                    visualDisplayDataManager.RemoveProjectDataLink(project, sceneFile, trajectoriesLink);
                    sceneFileChanged = true;
                }
            }

            foreach (var frame in frameDatum)
            {
                // Frame links go through the same filter as location links: same project and file,
                // and a data name equal apart from case.
                var frameLinks = visualDisplayDataManager.GetProjectLinks(project, sceneFile)
                .OfType<VisualProjectDataLinkFrame>().ToArray();
                var frameLinksToDelete = frameLinks.Where(fl => project == fl.Project && file == fl.File && string.Compare(fl.ProjectDataName, frame.ReferenceName, true) == 0).ToArray();
                foreach (var frameLink in frameLinksToDelete)
                {
                    visualDisplayDataManager.RemoveProjectDataLink(project, sceneFile, frameLink);
                    sceneFileChanged = true;
                }
            }

            // SaveFile runs only after at least one link was removed.
            if (sceneFileChanged)
            {
                visualDisplayDataManager.SaveFile(project, sceneFile);
            }

            // The scene file referenced above is always released here, whether or not it was
            // saved.
            visualDisplayDataManager.DereferenceFile(project, sceneFile);
        }
    }
}
