/*
 * Removes the scene's selected objects by passing their underlying links to handlers supplied by
 * the caller. The command never edits the scene itself. Resource links go to one handler, while
 * frame, trajectory and location links all go to the other. Selected objects of any other type,
 * and objects whose link is null, are left as they are.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    /// <summary>
    /// Command to remove selected visual objects from the scene
    /// </summary>
    public class RemoveSelectedCommand : VisualizerCommandBase
    {
        /// <summary>
        /// Called once for each selected resource link object. The command always passes false as
        /// the second argument.
        /// </summary>
        private readonly System.Action<VisualResourceLink, bool> removeResourceLinkHandler;
        private readonly System.Action<VisualProjectDataLinkBase> removeProjectDataLinkHandler;

        /// <summary>
        /// The caller owns both removal handlers, so the command's effect depends on what they do.
        /// </summary>
        public RemoveSelectedCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext, System.Action<VisualResourceLink, bool> removeResourceLinkHandler, System.Action<VisualProjectDataLinkBase> removeProjectDataLinkHandler)
            : base(logService, languageService, visualizerContext)
        {
            this.removeResourceLinkHandler = removeResourceLinkHandler;
            this.removeProjectDataLinkHandler = removeProjectDataLinkHandler;

            ImageName = "iconshock/visualizer_remove_selected.png";
            Description = Translate("CALVOBEX_VisualizerControl_RemoveSelected");
            ShortName = Translate("CALVOBEX_VisualizerControl_RemoveSelected_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
            Scope = VisualizerCommandScope.ContextMenu;
        }

        /// <summary>
        /// Available whenever at least one visual object is selected, even without an active
        /// display; execution checks the display separately.
        /// </summary>
        protected override void OnCheckAvailability()
        {
            IsAvailable = VisualizerContext.VisualizerProperties.Scene.SelectedVisualObjects.Length != 0;
        }

        /// <summary>
        /// Each object is matched against the four handled types in a fixed order, and at most one
        /// handler call is made for it.
        /// </summary>
        protected override void OnExecute()
        {
            // Without an active display, nothing is removed even when the command reported itself
            // available.
            if (VisualizerContext.ActiveDisplay == null)
            {
                return;
            }

            // Iterates the selection as it is read at the start of the loop; a selection of three
            // resource links gives three calls to removeResourceLinkHandler.
            foreach (var oneSelectedObject in VisualizerContext.VisualizerProperties.Scene.SelectedVisualObjects)
            {
                // Resource link objects are checked first, before the robot frame, trajectory and
                // location types.
                if (oneSelectedObject is ResourceLinkVisualObject resourceLinkVisualObject)
                {
                    // A resource link object with no link is skipped, so neither handler is called
                    // for it.
                    if (resourceLinkVisualObject.ResourceLink == null)
                    {
                        continue;
                    }

                    // False is passed here for every object; no caller of this command chooses
                    // that value.
                    this.removeResourceLinkHandler(resourceLinkVisualObject.ResourceLink, false);
                }
                else if (oneSelectedObject is RobotFrameVisualObject robotFrameVisualObject)
                {
                    // A frame object with no FrameLink is skipped.
                    if (robotFrameVisualObject.FrameLink == null)
                    {
                        continue;
                    }

                    // Frames share the project data handler with trajectories and locations.
                    this.removeProjectDataLinkHandler(robotFrameVisualObject.FrameLink);
                }
                else if (oneSelectedObject is RobotTrajectoryVisualObject robotTrajectoryVisualObject)
                {
                    // A trajectory object with no TrajectoryLink is skipped.
                    if (robotTrajectoryVisualObject.TrajectoryLink == null)
                    {
                        continue;
                    }

                    // Passes the TrajectoryLink to the same project data handler that frames and
                    // locations use.
                    this.removeProjectDataLinkHandler(robotTrajectoryVisualObject.TrajectoryLink);
                }
                else if (oneSelectedObject is RobotLocationVisualObject robotLocationVisualObject)
                {
                    // A location object with no LocationLink is skipped.
                    if (robotLocationVisualObject.LocationLink == null)
                    {
                        continue;
                    }

                    // Any other selected type matches none of these branches, so it is not
                    // removed.
                    this.removeProjectDataLinkHandler(robotLocationVisualObject.LocationLink);
                }
            }
        }
    }
}
