/*
 * Turns project data dropped onto the visualizer into links stored in the project's scene file,
 * and runs as a background command. Execution finds the project's first scene file. If there is
 * none, it asks the project manager to create one named Project.scene and waits up to 10000 ms for
 * that to finish. It then references the file in the display data manager, adds links for the
 * dropped data that is not already linked, saves the file and dereferences it. The reference, add,
 * save and dereference calls are made in that order on the same project and scene file.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class AddProjectDataToVisualizerCommand : BackgroundCommandBase
    {
        private readonly ProjectManager projectManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        public AddProjectDataToVisualizerCommand(ILogService logService,ProjectManager projectManager, VisualDisplayDataManager visualDisplayDataManager)
            : base(logService)
        {
            this.projectManager = projectManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
        }

        protected override bool OnCanExecute()
        {
            // Only a non-null parameter enables the command. Its type is checked later in
            // OnExecute, so a parameter of another type passes here and then does nothing.
            return this.CommandParameter != null;
        }

        protected override void OnExecute()
        {
            ProjectDataDropDescriptor projectDataDropDescriptor = this.CommandParameter as ProjectDataDropDescriptor;
            if (projectDataDropDescriptor == null)
            {
                return;
            }

            GplFile sceneFile = projectDataDropDescriptor.Project.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);
            if (sceneFile == null)
            {
                this.projectManager.AddDefaultProjectFile(projectDataDropDescriptor.Project, "Project.scene", GplFileType.Scene);
                // Blocks until the project manager's background work ends or 10000 ms pass, so
                // that the second lookup on the next line can find the newly added scene file.
                Wait(() => !this.projectManager.IsBackgroundExecuting, 10000);
                sceneFile = projectDataDropDescriptor.Project.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);
            }

            // Still null when the scene file was not created, or not created within the wait;
            // nothing is linked in that case.
            if (sceneFile == null)
            {
                return;
            }

            this.visualDisplayDataManager.ReferenceFile(projectDataDropDescriptor.Project, sceneFile);
            // Links already stored in the scene file, read after the file is referenced; a dropped
            // item that matches any of them is skipped.
            VisualProjectDataLinkBase[] existingLinks = this.visualDisplayDataManager.GetProjectLinks(projectDataDropDescriptor.Project,sceneFile);
            List<VisualProjectDataLinkBase> newLinks = new List<VisualProjectDataLinkBase>();
            foreach (GplProjectData projectData in projectDataDropDescriptor.ProjectData)
            {
                // Filter out existing links.
                if (existingLinks.Any(link => VisualDisplayUtils.DoesMatch(projectDataDropDescriptor, projectData, link)))
                {
                    continue;
                }

                VisualProjectDataLinkBase newLink = null;
                // The link type follows the data type: LocationData gives a location link and
                // FrameData gives a frame link. Both take the data's ReferenceName.
                if (projectData is LocationData)
                {
                    newLink = new VisualProjectDataLinkLocation()
                    {
                        ProjectDataName = projectData.ReferenceName
                    };
                }
                else if (projectData is FrameData)
                {
                    newLink = new VisualProjectDataLinkFrame()
                    {
                        ProjectDataName = projectData.ReferenceName
                    };
                }
                newLink.Project = projectDataDropDescriptor.Project;
                // The link's File is the descriptor's file, while the link itself is stored in the
                // scene file.
                newLink.File = projectDataDropDescriptor.File;
                newLinks.Add(newLink);
            }

            // All new links are added in one call. The array is empty when every dropped item was
            // already linked.
            this.visualDisplayDataManager.AddProjectDataLink(projectDataDropDescriptor.Project, sceneFile, newLinks.ToArray());
            this.visualDisplayDataManager.SaveFile(projectDataDropDescriptor.Project, sceneFile);
            this.visualDisplayDataManager.DereferenceFile(projectDataDropDescriptor.Project, sceneFile);
        }
    }
}
