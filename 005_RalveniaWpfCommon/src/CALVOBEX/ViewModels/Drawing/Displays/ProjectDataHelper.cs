/*
 * Keeps a set of scene objects in step with named location and frame entries in project data
 * files. Callers pass links that name a project source path, a data file and an entry name. Each
 * link is resolved through the project manager, its file is referenced in the data manager, and a
 * location or frame visual is built and stored in a locked map from link to visual. New and
 * removed visuals are handed out in batches through the add and remove callbacks. Data edits and
 * robot descriptor changes become position updates on tracked visuals, and a double-click on a
 * visual is reported back as its link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

using DrawingVisualColor = Ralvenia.Common.Core.Drawing.VisualColor;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays
{
    internal class ProjectDataHelper : Ralvenia.Common.Core.Util.NotifierBase
    {
        private readonly ILogSource logSource;
        private readonly IKinematicService kinematicService;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly Ralvenia.Common.Communication.Controllers.Context.IRobotDescriptorContext robotDescriptorContext;
        /// <summary>
        /// Guards every read and write of the link-to-visual map, because the data and descriptor
        /// events can run while callers add or remove items.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// One visual per link; a link stays here from the moment its visual is created until it is
        /// removed, and the event handlers only update visuals found in this map.
        /// </summary>
        private readonly Dictionary<VirtualProjectDataLink, VisualObjectBase> projectDataVisualObjectMap;

        /// <summary>
        /// Receives each batch of newly created visuals; it is not called when a batch comes out
        /// empty.
        /// </summary>
        public System.Action<VisualObjectBase[]> OnAddScene { get; set; }

        public System.Action<VisualObjectBase[]> OnRemoveScene { get; set; }

        /// <summary>
        /// Receives a redraw action after a data edit, so the handler decides where and when the
        /// update runs; with no handler attached the edit is not drawn.
        /// </summary>
        public System.Action<System.Action> OnDrawingUpdate { get; set; }

        public System.Action<VirtualProjectDataLink> OnLocationDoubleClick { get; set; }

        public ProjectDataHelper(
            ILogSource logSource,
            IKinematicService kinematicService,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            Ralvenia.Common.Communication.Controllers.Context.IRobotDescriptorContext robotDescriptorContext)
        {
            this.logSource = logSource;
            this.kinematicService = kinematicService;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.robotDescriptorContext = robotDescriptorContext;
            this.lockObject = new object();
            this.projectDataVisualObjectMap = new Dictionary<VirtualProjectDataLink, VisualObjectBase>();
            // These subscriptions keep tracked visuals current after data edits and descriptor
            // changes.
            gpoDataManager.DataModified += GpoDataManager_DataModified;
            robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_DescriptorChanged;
        }

        /// <summary>
        /// For each link whose Project and File were filled in, the file reference is released even
        /// if no visual is tracked for it. Tracked visuals are dropped from the map and reported
        /// together in one remove callback.
        /// </summary>
        public void RemoveFromScene(IEnumerable<VirtualProjectDataLink> projectData)
        {
            List<VisualObjectBase> visualObjectsToRemove = new List<VisualObjectBase>();
            foreach (VirtualProjectDataLink projectDataItem in projectData)
            {
                // Project and File are set on the link only when a visual was built for it, so
                // links that never resolved release nothing.
                if (projectDataItem.Project != null &&
                    projectDataItem.File != null)
                {
                    gpoDataManager.DereferenceFile(projectDataItem.Project, projectDataItem.File);
                }

                VisualObjectBase visual = GetVisual(projectDataItem);
                if (visual != null)
                {
                    visualObjectsToRemove.Add(visual);
                    RemoveProjectDataFromTracking(projectDataItem);
                }
            }

            if (visualObjectsToRemove.Any())
            {
                this.OnRemoveScene?.Invoke(visualObjectsToRemove.ToArray());
            }
        }

        /// <summary>
        /// The keys are copied under the lock first, because RemoveFromScene changes the map while
        /// it walks the links.
        /// </summary>
        public void RemoveAllFromScene()
        {
            VirtualProjectDataLink[] projectData;
            lock (lockObject)
            {
                projectData = projectDataVisualObjectMap.Keys.ToArray();
            }

            RemoveFromScene(projectData);
        }

        /// <summary>
        /// Links that do not resolve, or whose entry is neither a location nor a frame, yield no
        /// visual and are silently left out of the batch.
        /// </summary>
        public void AddToScene(IEnumerable<VirtualProjectDataLink> projectData)
        {
            List<VisualObjectBase> visualObjectsToAdd = new List<VisualObjectBase>();
            foreach (VirtualProjectDataLink projectDataItem in projectData)
            {
                VisualObjectBase visual = CreateVisual(projectDataItem);
                if (visual != null)
                {
                    visualObjectsToAdd.Add(visual);
                }
            }

            if (visualObjectsToAdd.Any())
            {
                this.OnAddScene?.Invoke(visualObjectsToAdd.ToArray());
            }
        }

        /// <summary>
        /// Brings the scene in line with the current projects: a tracked link whose project or data
        /// file can no longer be found loses its visual, and an untracked link that now resolves
        /// gets one. Removals are reported before additions, and the result is true only when at
        /// least one visual was added or removed.
        /// </summary>
        public bool RefreshDisplayInternal(IEnumerable<VirtualProjectDataLink> projectData)
        {
            List<VisualObjectBase> visualObjectsToAdd = new List<VisualObjectBase>();
            List<VisualObjectBase> visualObjectsToRemove = new List<VisualObjectBase>();
            foreach (VirtualProjectDataLink projectDataLink in projectData)
            {
                bool isReferenced = this.FindProjectFile(projectDataLink, out GplProject project, out GplFile file);
                VisualObjectBase visualObjectBase = GetVisual(projectDataLink);

                // A link that is still found and already has a visual is left as it is; its
                // position is kept current by the data and descriptor handlers instead.
                if (!isReferenced)
                {
                    // Remove visual
                    if (visualObjectBase != null)
                    {
                        visualObjectsToRemove.Add(visualObjectBase);
                        RemoveProjectDataFromTracking(projectDataLink);
                    }
                }
                else if (visualObjectBase == null)
                {
                    // Add visual
                    visualObjectBase = CreateVisual(projectDataLink);
                    if (visualObjectBase != null)
                    {
                        visualObjectsToAdd.Add(visualObjectBase);
                    }
                }
            }

            if (visualObjectsToRemove.Any())
            {
                this.OnRemoveScene?.Invoke(visualObjectsToRemove.ToArray());
            }

            if (visualObjectsToAdd.Any())
            {
                this.OnAddScene?.Invoke(visualObjectsToAdd.ToArray());
            }

            return visualObjectsToRemove.Any() ||
                   visualObjectsToAdd.Any();
        }

        /// <summary>
        /// Returns null for links not in the map, which callers use to mean "not shown".
        /// </summary>
        private VisualObjectBase GetVisual(VirtualProjectDataLink projectDataLink)
        {
            VisualObjectBase visual = null;
            lock (lockObject)
            {
                if (projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    visual = projectDataVisualObjectMap[projectDataLink];
                }
            }

            return visual;
        }

        /// <summary>
        /// Reverse lookup by reference equality on the visual, walking every pair; the first pair
        /// holding this visual wins.
        /// </summary>
        private VirtualProjectDataLink FromVisual(VisualObjectBase visualObjectBase)
        {
            VirtualProjectDataLink projectData = null;
            foreach (KeyValuePair<VirtualProjectDataLink, VisualObjectBase> pair in this.projectDataVisualObjectMap)
            {
                if (pair.Value == visualObjectBase)
                {
                    projectData = pair.Key;
                    break;
                }
            }

            return projectData;
        }

        private void AddProjectDataToTracking(VirtualProjectDataLink projectDataLink, VisualObjectBase visualObjectBase)
        {
            lock (lockObject)
            {
                // A link already in the map keeps its first visual; a second one for the same link
                // is not tracked.
                if (!projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    projectDataVisualObjectMap.Add(projectDataLink, visualObjectBase);
                }
            }
        }

        private void RemoveProjectDataFromTracking(VirtualProjectDataLink projectDataLink)
        {
            lock (lockObject)
            {
                if (projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    projectDataVisualObjectMap.Remove(projectDataLink);
                }
            }
        }

        /// <summary>
        /// Order matters: the file is referenced and the background work is awaited before the
        /// entries are read. Wait is given the condition and 20000 as its limit.
        /// </summary>
        private VisualObjectBase CreateVisual(VirtualProjectDataLink projectDataLink)
        {
            if (!FindProjectFile(projectDataLink, out GplProject project, out GplFile file))
            {
                return null;
            }

            gpoDataManager.ReferenceFile(project, file);
            this.Wait(() => !gpoDataManager.IsBackgroundExecuting, 20000);

            VisualObjectBase visualObjectBase = null;
            GplProjectData[] projectData = gpoDataManager.GetProjectData(project, file);
            // Only the first entry whose ReferenceName equals the link's name is considered; if it
            // is neither a location nor a frame, the link gets no visual.
            if (projectData.FirstOrDefault(pd => pd.ReferenceName == projectDataLink.ProjectDataName) is LocationData locationData)
            {
                visualObjectBase = this.CreateLocationVisual(project, file, projectData, projectDataLink, locationData);
            }
            else if (projectData.FirstOrDefault(pd => pd.ReferenceName == projectDataLink.ProjectDataName) is FrameData frameData)
            {
                visualObjectBase = this.CreateFrameVisual(project, file, projectData, projectDataLink, frameData);
            }

            // On failure the reference taken above is released again, so a link without a visual
            // holds no file reference.
            if (visualObjectBase == null)
            {
                gpoDataManager.DereferenceFile(project, file);
                return null;
            }

            visualObjectBase.MouseDoubleClick += VisualObject_MouseDoubleClick;
            this.AddProjectDataToTracking(projectDataLink, visualObjectBase);
            return visualObjectBase;
        }

        private VisualObjectBase CreateLocationVisual(
            GplProject project, GplFile file, GplProjectData[] projectData,
            VirtualProjectDataLink projectDataLink,
            LocationData locationData)
        {
            // The link itself is filled in with the project, file and entry; later updates and
            // RemoveFromScene read them back from the link.
            GplTransform transform = this.ResolveLocation(projectData, locationData);

            projectDataLink.Project = project;
            projectDataLink.File = file;
            projectDataLink.ProjectData = locationData;

            RobotLocationVisualObject locationVisual = new RobotLocationVisualObject(projectDataLink)
            {
                Color = new DrawingVisualColor(0, 200, 0),
                Radius = 15.0,
                Location = transform,
            };

            return locationVisual;
        }

        private VisualObjectBase CreateFrameVisual(
            GplProject project, GplFile file, GplProjectData[] projectData,
            VirtualProjectDataLink projectDataLink,
            FrameData frameData)
        {
            // Only the link fields are needed here; the frame's location, slot points and size are
            // set by UpdateFrameDataRendering below.
            this.ResolveFrame(projectData, frameData, out GplTransform transform, out GplTransform[] slotPositions);

            projectDataLink.Project = project;
            projectDataLink.File = file;
            projectDataLink.ProjectData = frameData;

            RobotFrameVisualObject frameVisual = new RobotFrameVisualObject(projectDataLink, 100)
            {
                Color = new DrawingVisualColor(0, 100, 100),
                PlaneColor = new DrawingVisualColor(0, 100, 100, 40),
            };

            this.UpdateFrameDataRendering(projectData, frameData, frameVisual);
            return frameVisual;
        }

        /// <summary>
        /// Rereads the entries of the link's file and moves the visual to the newly resolved
        /// position. Any exception is logged and swallowed, leaving the visual where it was.
        /// </summary>
        private void UpdateProjectDataRendering(VirtualProjectDataLink projectDataLink, VisualObjectBase visualObjectBase)
        {
            try
            {
                GplProjectData[] projectData = this.gpoDataManager.GetProjectData(projectDataLink.Project, projectDataLink.File);
                if (projectDataLink.ProjectData is LocationData locationData)
                {
                    GplTransform transform = this.ResolveLocation(projectData, locationData);
                    visualObjectBase.Location = transform;
                }
                else if (projectDataLink.ProjectData is FrameData frameData)
                {
                    this.UpdateFrameDataRendering(projectData, frameData, visualObjectBase);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        private void UpdateFrameDataRendering(
            GplProjectData[] projectData,
            FrameData frameData,
            VisualObjectBase visualObjectBase)
        {
            this.ResolveFrame(projectData, frameData, out GplTransform transform, out GplTransform[] slotPositions);
            visualObjectBase.Location = transform;

            if (visualObjectBase is RobotFrameVisualObject frameVisual)
            {
                // The slot list is only replaced when its contents differ, so an unchanged list is
                // left in place.
                if (!slotPositions.SequenceEqual(frameVisual.Points))
                {
                    frameVisual.Points = slotPositions;
                }

                // Size is the largest slot coordinate with a floor of 50 on each axis: slots with
                // X values 10 and 30 give DX 50, values 10 and 120 give DX 120, and no slots give
                // 50.
                double dx = slotPositions.Any() ? slotPositions.Max(p => p.X) : 50.0;
                if (dx < 50.0)
                {
                    dx = 50.0;
                }

                double dy = slotPositions.Any() ? slotPositions.Max(p => p.Y) : 50.0;
                if (dy < 50.0)
                {
                    dy = 50.0;
                }

                frameVisual.DX = dx;
                frameVisual.DY = dy;
            }
        }

        /// <summary>
        /// Cartesian locations are resolved against the other entries in the file; if that fails,
        /// the stored Cartesian value is used. Other locations are converted from joint values
        /// through the descriptor context. Either way the kinematic Cartesian offset for the
        /// current descriptor is removed at the end.
        /// </summary>
        private GplTransform ResolveLocation(GplProjectData[] projectData, LocationData locationData)
        {
            Ralvenia.Common.Communication.Controllers.RobotDescriptor descriptor = this.robotDescriptorContext.RobotDescriptor;
            GplTransform transform = GplTransform.Identity;
            if (locationData.Type == LocationType.Cartesian)
            {
                LocationTeachUtils utils = new LocationTeachUtils(projectData);
                transform = utils.ResolvePosition(locationData, out GplTransform basePosition) == LocationTeachStatus.Success ?
                    basePosition :
                    locationData.CartesianLocation;
            }
            else
            {
                robotDescriptorContext.ToCartesianPosition(locationData.JointPosition, out transform);
            }

            transform = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, transform);
            return transform;
        }

        private void ResolveFrame(
            GplProjectData[] projectData,
            FrameData frameData,
            out GplTransform transform,
            out GplTransform[] slotPositions)
        {
            // Same fallback as ResolveLocation: the resolved base position on success, otherwise
            // the frame's stored offset, then the descriptor's kinematic offset is removed.
            LocationTeachUtils utils = new LocationTeachUtils(projectData);
            LocationTeachStatus status = utils.ResolvePosition(
                frameData,
                out GplTransform basePosition,
                out slotPositions);

            transform = status == LocationTeachStatus.Success ? basePosition : frameData.Offset;
            Ralvenia.Common.Communication.Controllers.RobotDescriptor descriptor = this.robotDescriptorContext.RobotDescriptor;
            transform = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, transform);
        }

        /// <summary>
        /// The project must match the link's SourcePath exactly, while the file must be a data file
        /// whose name matches ignoring case, so "Points" matches "POINTS". True only when both are
        /// found.
        /// </summary>
        private bool FindProjectFile(VirtualProjectDataLink projectDataLink, out GplProject project, out GplFile file)
        {
            file = null;
            project = this.projectManager.Projects.Where(p => p.SourcePath == projectDataLink.SourcePath).FirstOrDefault();
            if (project != null)
            {
                file = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Data && string.Compare(f.Name, projectDataLink.FileName, true) == 0);
            }

            return project != null && file != null;
        }

        private void VisualObject_MouseDoubleClick(object sender, EventArgs e)
        {
            // Only scene visuals are handled; other senders are ignored, as are visuals no longer
            // in the map.
            if (!(sender is VisualObjectBase visualObjectBase))
            {
                return;
            }

            VirtualProjectDataLink projectDataLink = FromVisual(visualObjectBase);
            if (projectDataLink != null)
            {
                this.OnLocationDoubleClick?.Invoke(projectDataLink);
            }
        }

        /// <summary>
        /// Only the first tracked link that matches the changed project, file and entry is updated.
        /// With no match, FirstOrDefault yields a pair whose Key is null, and nothing is done.
        /// </summary>
        private void GpoDataManager_DataModified(GplProject project, GplFile file, GplProjectData projectData, string property)
        {
            KeyValuePair<VirtualProjectDataLink, VisualObjectBase> match;
            lock (lockObject)
            {
                match = projectDataVisualObjectMap.FirstOrDefault(pair => VirtualDisplayUtils.DoesMatch(pair.Key, project, file, projectData));
            }

            if (match.Key != null)
            {
                // The matched pair is captured so the action still updates the same visual when it
                // runs later.
                Action action = () =>
                {
                    this.UpdateProjectDataRendering(match.Key, match.Value);
                };
                this.OnDrawingUpdate?.Invoke(action);
            }
        }

        /// <summary>
        /// A new descriptor changes kinematic offsets and joint-to-Cartesian conversion, so every
        /// tracked visual is re-resolved. A copy of the map is taken under the lock and updated
        /// outside it, directly on this thread.
        /// </summary>
        private void RobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            KeyValuePair<VirtualProjectDataLink, VisualObjectBase>[] visualizations;
            lock (lockObject)
            {
                visualizations = projectDataVisualObjectMap.ToArray();
            }

            foreach (KeyValuePair<VirtualProjectDataLink, VisualObjectBase> pair in visualizations)
            {
                this.UpdateProjectDataRendering(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The exception is logged with an empty message.
        /// </summary>
        private void Log(Exception ex)
        {
            logSource.Log(ex, "");
        }
    }
}
