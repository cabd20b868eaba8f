/*
 * Creates a trajectory display from two or more robot locations selected in the scene and hands it
 * to an injected handler. The same selection check, GetSelectedLocations, drives both availability
 * and execution. It needs every selected location to carry a link, all links to share one project
 * and one object file, and at least two locations. CheckIfDisplayed stops a second trajectory with
 * the same locations from being added to the active display. After the link is handed off, the
 * used locations are removed from the scene selection.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Visualization;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// 'Trajectory' command
    /// </summary>
    public class DisplayTrajectoryCommand : VisualizerCommandBase
    {
        readonly INotificationService     notificationService;
        readonly IRobotDescriptorContext  robotDescriptorContext;
        /// <summary>
        /// Receives the new trajectory link; this command only builds the link and leaves adding it
        /// to the display to the handler.
        /// </summary>
        readonly Action<VisualProjectDataLinkBase> addVisualProjectLinkHandler;

        /// <summary>
        /// Initializes the <see cref="DisplayTrajectoryCommand"/>
        /// </summary>
        public DisplayTrajectoryCommand(ILogService          logService,
                                        ILanguageService     languageService,
                                        INotificationService notificationService,
                                        IVisualizerContext   visualizerContext,
                                        IRobotDescriptorContext  robotDescriptorContext,
                                        Action<VisualProjectDataLinkBase> addVisualProjectLinkHandler) : base(logService, languageService, visualizerContext)
        {
            this.notificationService = notificationService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.addVisualProjectLinkHandler = addVisualProjectLinkHandler;
            ImageName                = "iconshock/visualizer_trajectory_path32.png";
            Description              = Translate("CALVOBEX_VisualizerControl_DisplayTrajectory");
            ShortName                = Translate("CALVOBEX_VisualizerControl_DisplayTrajectory_ShortName");
            // Places the command in the robot category of the visualizer's command list.
            Category                 = Translate("CALVOBEX_VisualizerControl_Category_Robot");
        }

        protected override void OnCheckAvailability()
        {
            // Availability runs the full selection check and the duplicate check, so the command
            // is disabled when the selected locations already form a displayed trajectory.
            IsAvailable = robotDescriptorContext.IsValid && AreLocationSelectedAndUnique() && VisualizerContext.IsBackgroundOperationRunning == false;
        }

        protected override void OnExecute()
        {
            try
            {
                OnExecuteInternal();
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        private void OnExecuteInternal()
        {
            // Availability does not require an active display, because CheckIfDisplayed returns
            // false without one, so execution checks for it here.
            if (VisualizerContext.ActiveDisplay == null)
                return;

            if (GetSelectedLocations(out RobotLocationVisualObject[] visualObjects, out LocationData[] locationData, out GplProject project, out GplFile objFile) == false)
                return;


            // The duplicate check is repeated in case the display changed after availability was
            // last computed.
            if (CheckIfDisplayed(project, objFile, locationData))
                return;

            VisualProjectDataLinkTrajectory link = new VisualProjectDataLinkTrajectory();
            // The locations keep the selection order from GetSelectedLocations, so the trajectory
            // runs through them in that order.
            link.TrajectoryLocations = locationData;
            link.Project = project;
            link.File = objFile;
            addVisualProjectLinkHandler(link);
            // Deselecting the used locations clears the selection that produced this trajectory.
            foreach (var visualObject in visualObjects)
            {
                VisualizerContext.VisualizerProperties.Scene.RemoveSelection(visualObject);
            }
        }

        private bool CheckIfDisplayed(GplProject project, GplFile objFile, LocationData[] locations)
        {
            VisualDisplay display = VisualizerContext.ActiveDisplay;
            if (display == null)
                return false;

            // A trajectory counts as displayed when VisualDisplayUtils.DoesMatch finds an existing
            // trajectory link on the active display for the same project, object file and
            // locations.
            return display.ProjectData.OfType<VisualProjectDataLinkTrajectory>().Any((t)=> VisualDisplayUtils.DoesMatch(t, project, objFile, locations));
        }

        private bool AreLocationSelectedAndUnique()
        {
            if (GetSelectedLocations(out RobotLocationVisualObject[] _, out LocationData[] locationData, out GplProject project, out GplFile objFile) == false)
                return false;
            
            return CheckIfDisplayed(project, objFile, locationData) == false;
        }

        /// <summary>
        /// Returns false and leaves every out value null unless the selection is a valid trajectory
        /// source.
        /// </summary>
        private bool GetSelectedLocations(out RobotLocationVisualObject[] visualObjects, out LocationData[] locationData, out GplProject project, out GplFile objFile)
        {
            visualObjects = null;
            locationData  = null;
            project       = null;
            objFile       = null;

            // Get selections - ordered according to selection index...
            RobotLocationVisualObject[] selections = VisualizerContext.VisualizerProperties.Scene.Selections.Where((s) => s.VisualObject is RobotLocationVisualObject)
                                                                                                             .OrderBy((s) => s.SelectionIndex)
                                                                                                             .Select((s) => s.VisualObject)
                                                                                                             .Distinct()
                                                                                                             .Cast<RobotLocationVisualObject>().ToArray();

            // A selected location without a link has no LocationData to contribute, so the whole
            // selection is rejected.
            if (selections.Any((i) => i.LocationLink == null))
                return false;

            var itemProjects = selections.Select((i) => i.LocationLink.Project).Distinct();
            var itemObjFiles = selections.Select((i) => i.LocationLink.File).Distinct();

            // Mixing projects or object files is rejected; with nothing selected both counts are
            // zero, so an empty selection also fails here.
            if (itemProjects.Count() != 1 || itemObjFiles.Count() != 1)
                return false;

            // One location cannot form a trajectory; with locations A, B and C selected in that
            // order, the result is [A, B, C].
            if (selections.Length < 2)
                return false;

            visualObjects = selections;
            locationData = selections.Select((i) => i.LocationLink.LocationData).ToArray();
            project = itemProjects.First();
            objFile = itemObjFiles.First();
            return true;
        }

    }
}
