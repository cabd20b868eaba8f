/*
 * Turns project data links (locations, frames and trajectories) into scene visuals, keeps a
 * lock-guarded map from each shown link to its visual, and keeps those visuals current.
 * AddToScene, RemoveFromScene and RefreshDisplayInternal build or drop visuals and report each
 * batch through the OnAddScene and OnRemoveScene callbacks, while CreateVisual takes a reference
 * on the link's file in the GPO data manager. Positions are resolved against the robot descriptor
 * context through the kinematic service, and trajectories are planned with the trajectory
 * generator. Data edits, profile changes on trajectory links, descriptor changes and rail moves
 * re-run UpdateProjectDataRendering for the affected map entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

using Ralvenia.Common.Core.Drawing;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Controllers.Trajectory;

using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.References;


namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
    /// <summary>
    /// Every callback property is invoked with ?., so an owner that leaves one unset simply loses
    /// that notification or update work instead of getting an exception.
    /// </summary>
    internal class ProjectDataHelper : NotifierBase
    {
        #region Data Members (9)

        private readonly ILanguageService languageService;
        private readonly ILogSource logSource;
        private readonly IKinematicService kinematicService;
        private readonly ITrajectoryGenerator trajectoryGenerator;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly IRobotDescriptorContext robotDescriptorContext;

        /// <summary>
        /// Guards projectDataVisualObjectMap; the handlers copy the entries they need out under
        /// this lock and do rendering work and callbacks only after releasing it.
        /// </summary>
        private readonly object lockObject;
        /// <summary>
        /// Maps each displayed link to its single visual; adding or removing a key also attaches or
        /// detaches the link's PropertyChanged handler, so handler subscription follows map
        /// membership.
        /// </summary>
        private readonly Dictionary<VisualProjectDataLinkBase, VisualObjectBase> projectDataVisualObjectMap;

        #endregion Data Members

        #region Constructors (1)

        /// <summary>
        /// Stores the services and hooks DataModified on the data manager and DescriptorChanged and
        /// RailMoved on the descriptor context, so the helper reacts to edits and robot changes
        /// from construction on, even before any visual exists.
        /// </summary>
        public ProjectDataHelper(ILanguageService languageService, ILogSource logSource,
            IKinematicService kinematicService, ITrajectoryGenerator trajectoryGenerator,
            ProjectManager projectManager, GpoDataManager gpoDataManager, IRobotDescriptorContext robotDescriptorContext)
        {
            this.languageService = languageService;
            this.logSource = logSource;
            this.kinematicService = kinematicService;
            this.trajectoryGenerator = trajectoryGenerator;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.robotDescriptorContext = robotDescriptorContext;

            lockObject = new object();
            projectDataVisualObjectMap = new Dictionary<VisualProjectDataLinkBase, VisualObjectBase>();

            gpoDataManager.DataModified += GpoDataManager_DataModified;

            robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_DescriptorChanged;
            robotDescriptorContext.RailMoved += RobotDescriptorContext_RailMoved;
        }

        #endregion Constructors

        #region Properties (4)

        /// <summary>
        /// Receives each batch of newly created visuals; AddToScene and RefreshDisplayInternal call
        /// it at most once per call and never with an empty array.
        /// </summary>
        public Action<VisualObjectBase[]> OnAddScene { get; set; }

        /// <summary>
        /// Receives each batch of visuals whose links were dropped from tracking, again only when
        /// the batch is non-empty.
        /// </summary>
        public Action<VisualObjectBase[]> OnRemoveScene { get; set; }

        /// <summary>
        /// Given the update work for data edits and trajectory profile changes so the owner decides
        /// where and when it runs; if unset that work is skipped. The descriptor and rail handlers
        /// do not use it and update directly.
        /// </summary>
        public Action<Action> OnDrawingUpdate { get; set; }

        /// <summary>
        /// Raised with the link whose visual was double-clicked, as found by the reverse lookup in
        /// FromVisual.
        /// </summary>
        public Action<VisualProjectDataLinkBase> OnProjectDataDoubleClick { get; set; }

        #endregion Properties

        #region Methods (27)

        #region Public-Methods (4)

        /// <summary>
        /// Gives back the file reference for every link that names a project and a file, even one
        /// without a visual, then untracks the links that had visuals and reports those visuals in
        /// one OnRemoveScene call. Example: three links of which two are displayed give three
        /// DereferenceFile calls and one callback with two visuals.
        /// </summary>
        public void RemoveFromScene(IEnumerable<VisualProjectDataLinkBase> projectData)
        {
            List<VisualObjectBase> removedVisuals = new List<VisualObjectBase>();

            // Remove project data from the scene
            // If anything is removed from the scene and a corresponding rendering exists, remove it as well
            foreach (VisualProjectDataLinkBase projectDataLink in projectData)
            {
                // Remove reference counts
                if (projectDataLink.Project != null && projectDataLink.File != null)
                {
                    gpoDataManager.DereferenceFile(projectDataLink.Project, projectDataLink.File);
                }

                // Remove visual rendering
                VisualObjectBase visualObjectBase = GetVisual(projectDataLink);
                if (visualObjectBase != null)
                {
                    removedVisuals.Add(visualObjectBase);
                    RemoveProjectDataFromTracking(projectDataLink);
                }
            }

            if (removedVisuals.Any())
            {
                OnRemoveScene?.Invoke(removedVisuals.ToArray());
            }
        }

        public void RemoveAllFromScene()
        {
            VisualProjectDataLinkBase[] projectDataLinks;
            lock (lockObject)
            {
                // Snapshot the keys under the lock because RemoveFromScene removes map entries
                // through RemoveProjectDataFromTracking; iterating the live key collection would
                // fail on the first removal.
                projectDataLinks = projectDataVisualObjectMap.Keys.ToArray();
            }
            RemoveFromScene(projectDataLinks);
        }

        /// <summary>
        /// Creates a visual per link through CreateVisual; links that yield none (no project or
        /// file, missing data, fewer than two trajectory locations) are skipped without notice and
        /// leave no reference taken by CreateVisual behind.
        /// </summary>
        public void AddToScene(IEnumerable<VisualProjectDataLinkBase> projectData)
        {
            List<VisualObjectBase> visuals = new List<VisualObjectBase>();

            foreach (VisualProjectDataLinkBase projectDataLink in projectData)
            {
                VisualObjectBase visualObjectBase = CreateVisual(projectDataLink);
                if (visualObjectBase != null)
                {
                    visuals.Add(visualObjectBase);
                }
            }

            if (visuals.Any())
            {
                OnAddScene?.Invoke(visuals.ToArray());
            }
        }

        /// <summary>
        /// Reconciles each given link with the map: a link without project or file loses its
        /// visual, a link with both but no visual gets one, and a link already shown is left as it
        /// is. Removals are reported before additions, and the result is true when anything
        /// changed, so one removal and no additions returns true.
        /// </summary>
        public bool RefreshDisplayInternal(IEnumerable<VisualProjectDataLinkBase> projectData)
        {
            // Refreshes the display based solely on the collection of provided visual project data links. The project
            // files and visual project data configurations have already been initialized.

            List<VisualObjectBase> visuals = new List<VisualObjectBase>();
            List<VisualObjectBase> visualsRemoved = new List<VisualObjectBase>();

            foreach (VisualProjectDataLinkBase projectDataLink in projectData)
            {
                GplProject project;
                GplFile file;
                // A link that has lost its project or file counts as not to be shown.
                bool showVisual = FindProjectFile(projectDataLink, out project, out file);

                VisualObjectBase visualObjectBase = GetVisual(projectDataLink);
                if (!showVisual)
                {
                    if (visualObjectBase != null)
                    {
                        visualsRemoved.Add(visualObjectBase);
                        RemoveProjectDataFromTracking(projectDataLink);
                    }
                }
                else if (visualObjectBase == null)
                {
                    // An already displayed link is not recreated here, so its rendering changes
                    // only through the update handlers.
                    visualObjectBase = CreateVisual(projectDataLink);
                    if (visualObjectBase != null)
                    {
                        visuals.Add(visualObjectBase);
                    }
                }
            }

            if (visualsRemoved.Any())
            {
                OnRemoveScene?.Invoke(visualsRemoved.ToArray());
            }
            if (visuals.Any())
            {
                OnAddScene?.Invoke(visuals.ToArray());
            }

            return visualsRemoved.Any() || visuals.Any();
        }

        #endregion Public-Methods

        #region Private-Methods (23)

        #region Visual Utils

        /// <summary>
        /// Returns null for a link that is not tracked, so callers use null as the test for whether
        /// a visual exists.
        /// </summary>
        private VisualObjectBase GetVisual(VisualProjectDataLinkBase projectDataLink)
        {
            VisualObjectBase visualObjectBase = null;
            lock (lockObject)
            {
                if (projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    visualObjectBase = projectDataVisualObjectMap[projectDataLink];
                }
            }
            return visualObjectBase;
        }

        /// <summary>
        /// Linear scan over the map comparing visuals with ==; with n tracked links a double-click
        /// costs up to n comparisons.
        /// </summary>
        private VisualProjectDataLinkBase FromVisual(VisualObjectBase visualObjectBase)
        {
            VisualProjectDataLinkBase projectDataLink = null;

            foreach (var kv in projectDataVisualObjectMap)
            {
                if (kv.Value == visualObjectBase)
                {
                    projectDataLink = kv.Key;
                    break;
                }
            }

            return projectDataLink;
        }

        /// <summary>
        /// Adding a link that is already a key leaves the existing visual mapped and does not
        /// subscribe again, so PropertyChanged is handled at most once per link.
        /// </summary>
        private void AddProjectDataToTracking(VisualProjectDataLinkBase projectDataLink, VisualObjectBase visualObjectBase)
        {
            lock (lockObject)
            {
                if (!projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    projectDataVisualObjectMap.Add(projectDataLink, visualObjectBase);

                    projectDataLink.PropertyChanged += ProjectDataLink_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Detaches the PropertyChanged handler along with the map entry so a dropped link no
        /// longer triggers profile updates; an untracked link is ignored.
        /// </summary>
        private void RemoveProjectDataFromTracking(VisualProjectDataLinkBase projectDataLink)
        {
            lock (lockObject)
            {
                if (projectDataVisualObjectMap.ContainsKey(projectDataLink))
                {
                    projectDataVisualObjectMap.Remove(projectDataLink);

                    projectDataLink.PropertyChanged -= ProjectDataLink_PropertyChanged;
                }
            }
        }

        #endregion Visual Utils

        #region Create/Refresh

        /// <summary>
        /// Takes a file reference, waits for background loading, finds the named data in the file's
        /// project data and builds the type-specific visual. On success it hooks double-click and
        /// starts tracking; on any failure after the reference is taken, that reference is released
        /// again and null is returned.
        /// </summary>
        private VisualObjectBase CreateVisual(VisualProjectDataLinkBase projectDataLink)
        {
            GplProject gplProject;
            GplFile gplFile;
            if (!FindProjectFile(projectDataLink, out gplProject, out gplFile))
            {
                return null;
            }

            // Reference count this file as now actively displayed
            gpoDataManager.ReferenceFile(gplProject, gplFile);

            // Wait for load
            Wait(() =>
            {
                // Polled by Wait until the data manager reports no background execution, with 20 *
                // 1000 as the limit passed in, so GetProjectData below runs after loading has
                // settled or the limit is reached.
                return !gpoDataManager.IsBackgroundExecuting;
            }, 20 * 1000);

            // Create the visual for this project data!
            VisualObjectBase visualObjectBase = null;

            // Get the loaded data
            GplProjectData[] projectData = gpoDataManager.GetProjectData(gplProject, gplFile);

            // Create visuals based on the type of project data
            if (projectDataLink is VisualProjectDataLinkLocation projectDataLocation)
            {
                // Matches by ReferenceName and only then casts, so a name that exists but belongs
                // to data of another kind yields null and no visual.
                LocationData location = projectData.FirstOrDefault(pd => pd.ReferenceName == projectDataLocation.ProjectDataName) as LocationData;
                if (location != null)
                {
                    visualObjectBase = CreateLocationVisual(gplProject, gplFile, projectData, projectDataLocation, location);
                }
            }
            else if (projectDataLink is VisualProjectDataLinkFrame projectDataFrame)
            {
                FrameData frame = projectData.FirstOrDefault(pd => pd.ReferenceName == projectDataFrame.ProjectDataName) as FrameData;
                if (frame != null)
                {
                    visualObjectBase = CreateFrameVisual(gplProject, gplFile, projectData, projectDataFrame, frame);
                }
            }
            else if (projectDataLink is VisualProjectDataLinkTrajectory projectDataTrajectory)
            {
                List<LocationData> locations = new List<LocationData>();
                // Every named location is looked up in order; a missing name adds null, and a
                // single null anywhere cancels the whole trajectory.
                string[] locationNames = projectDataTrajectory.ProjectDataNames;
                foreach (string locationName in locationNames)
                {
                    LocationData location = projectData.FirstOrDefault(pd => pd.ReferenceName == locationName) as LocationData;
                    locations.Add(location);
                }
                if (!locations.Any(l => l == null))
                {
                    // The profile is optional: when no entry has that name, or it is not
                    // ProfileData, null is passed and the profile already held by
                    // TrajectoryParameters stays in use.
                    ProfileData profileData = projectData.FirstOrDefault(pd => string.Compare(pd.ReferenceName, projectDataTrajectory.ProfileDataName) == 0) as ProfileData;
                    visualObjectBase = CreateTrajectoryVisual(gplProject, gplFile, projectData, projectDataTrajectory, locations.ToArray(), profileData);
                }
            }

            // If no visual rendering was generated for this project data, remove the reference
            if (visualObjectBase == null)
            {
                // Undo the ReferenceFile above so a link that produced no visual does not keep its
                // file counted as displayed.
                gpoDataManager.DereferenceFile(gplProject, gplFile);
                return null;
            }
            else
            {
                // The double-click handler maps the visual back to its link through the map, so
                // the tracking added next is what makes it report anything.
                visualObjectBase.MouseDoubleClick += VisualObject_MouseDoubleClick;

                // Save the relationship between the project data and the underlying link
                AddProjectDataToTracking(projectDataLink, visualObjectBase);
            }
            return visualObjectBase;
        }

        /// <summary>
        /// Resolves the location to an offset-corrected pose and range status, writes project, file
        /// and data back onto the link so later updates can re-read them, and builds a location
        /// visual with a fixed radius of 15.
        /// </summary>
        private VisualObjectBase CreateLocationVisual(GplProject project, GplFile file, GplProjectData[] projectData, VisualProjectDataLinkLocation projectDataLink, LocationData locationData)
        {
            GplTransform location;
            InRangeStatus isInRange;

            int configuration;
            GplJointPosition jointPosition;
            ResolveLocation(projectData, locationData, out location, out configuration, out jointPosition, out isInRange);

            projectDataLink.Project = project;
            projectDataLink.File = file;
            projectDataLink.LocationData = locationData;
            return new RobotLocationVisualObject(projectDataLink)
            {
                InRange = isInRange,
                Radius = 15,
                Location = location
            };
        }

        /// <summary>
        /// The frame visual is built with 100 as its constructor argument and then gets its pose,
        /// range flag, slot points and extents from UpdateFrameDataRendering.
        /// </summary>
        private VisualObjectBase CreateFrameVisual(GplProject project, GplFile file, GplProjectData[] projectData, VisualProjectDataLinkFrame projectDataLink, FrameData frameData)
        {
            RobotFrameVisualObject visualObjectFrame;
            GplTransform transform;

            GplTransform[] slotPositions;
            bool isInRange;
            ResolveFrame(projectData, frameData, out transform, out slotPositions, out isInRange);

            projectDataLink.Project = project;
            projectDataLink.File = file;
            projectDataLink.FrameData = frameData;
            visualObjectFrame = new RobotFrameVisualObject(projectDataLink, 100);
            UpdateFrameDataRendering(projectData, frameData, visualObjectFrame);
            return visualObjectFrame;
        }

        /// <summary>
        /// A trajectory needs at least two locations; with one or none it returns null, which makes
        /// CreateVisual release the file reference. The link gets the locations and profile before
        /// planning because UpdateTrajectoryRendering reads the profile through the visual's
        /// TrajectoryLink.
        /// </summary>
        private VisualObjectBase CreateTrajectoryVisual(GplProject project, GplFile file, GplProjectData[] projectData, VisualProjectDataLinkTrajectory projectDataLink, LocationData[] locations, ProfileData profileData)
        {
            if (locations.Length < 2)
            {
                return null;
            }

            projectDataLink.Project = project;
            projectDataLink.File = file;
            projectDataLink.TrajectoryLocations = locations;
            projectDataLink.ProfileData = profileData;

            RobotTrajectoryVisualObject visualObjectTrajectory = new RobotTrajectoryVisualObject(projectDataLink);
            UpdateTrajectoryRendering(projectData, locations, visualObjectTrajectory);
            return visualObjectTrajectory;
        }

        #endregion Create/Refresh

        #region Update Rendering

        /// <summary>
        /// Re-reads the file's current project data and re-renders the visual by link type, using
        /// the data objects stored on the link at creation. Any exception is logged and swallowed
        /// so one failing entry does not stop the loops in the event handlers.
        /// </summary>
        private void UpdateProjectDataRendering(VisualProjectDataLinkBase projectDataLink, VisualObjectBase visualObjectBase)
        {
            try
            {
                // Resolve the project data of the project
                GplProjectData[] projectData = gpoDataManager.GetProjectData(projectDataLink.Project, projectDataLink.File);

                if (projectDataLink is VisualProjectDataLinkLocation projectDataLocation)
                {
                    GplTransform location;

                    int configuration;
                    GplJointPosition jointPosition;
                    InRangeStatus isInRange;
                    ResolveLocation(projectData, projectDataLocation.LocationData, out location, out configuration, out jointPosition, out isInRange);

                    RobotLocationVisualObject visualObjectLocation = visualObjectBase as RobotLocationVisualObject;
                    if (visualObjectLocation != null)
                    {
                        visualObjectLocation.InRange = isInRange;
                    }

                    // The pose is assigned only when it differs beyond both 0.001 tolerances, so
                    // tiny numeric differences from re-resolving do not set Location again, while
                    // the range status is always written.
                    if (!GplTransform.IsEqual(visualObjectBase.Location, location, 0.001, 0.001))
                    {
                        visualObjectBase.Location = location;
                    }
                }
                else if (projectDataLink is VisualProjectDataLinkFrame projectDataFrame)
                {
                    UpdateFrameDataRendering(projectData, projectDataFrame.FrameData, visualObjectBase);
                }
                else if (projectDataLink is VisualProjectDataLinkTrajectory projectDataTrajectory)
                {
                    UpdateTrajectoryRendering(projectData, projectDataTrajectory.TrajectoryLocations, visualObjectBase);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Extents come from the largest slot X and Y, floored at 50: slots at X 20 and 80 give DX
        /// 80, slots all below X 50 give 50, and no slots give 50 for both. Points are replaced
        /// only when the sequence differs.
        /// </summary>
        private void UpdateFrameDataRendering(GplProjectData[] projectData, FrameData frameData, VisualObjectBase visualObjectBase)
        {
            GplTransform transform;
            GplTransform[] slotPositions;
            bool isInRange;
            ResolveFrame(projectData, frameData, out transform, out slotPositions, out isInRange);

            // Unlike the location path, the frame pose is assigned on every update.
            visualObjectBase.Location = transform;

            RobotFrameVisualObject visualObjectFrame = visualObjectBase as RobotFrameVisualObject;
            if (visualObjectFrame != null)
            {
                visualObjectFrame.InRange = isInRange;
                if (!slotPositions.SequenceEqual(visualObjectFrame.Points))
                {
                    visualObjectFrame.Points = slotPositions;
                }
                double maxX = slotPositions.Any() ? slotPositions.Max(p => p.X) : 50;
                if (maxX < 50) maxX = 50;
                double maxY = slotPositions.Any() ? slotPositions.Max(p => p.Y) : 50;
                if (maxY < 50) maxY = 50;
                visualObjectFrame.DX = maxX;
                visualObjectFrame.DY = maxY;
            }
        }

        /// <summary>
        /// Checks the first location, turns all locations into trajectory targets, then plans from
        /// the first location's joint position and copies the result onto the visual and link. Each
        /// early exit goes through MarkTrajectoryFailure with a status naming the cause.
        /// </summary>
        private void UpdateTrajectoryRendering(GplProjectData[] projectData, LocationData[] locations, VisualObjectBase visualObjectBase)
        {
            // Update the rendering of the trajectory
            RobotTrajectoryVisualObject visualObjectTrajectory = visualObjectBase as RobotTrajectoryVisualObject;
            VisualProjectDataLinkTrajectory trajectoryLink = visualObjectTrajectory?.TrajectoryLink;
            if (visualObjectTrajectory == null || trajectoryLink == null)
            {
                return;
            }

            // Check and update the trajectory rendering
            TrajectoryGeneratorStatus generatorStatus;
            LocationData firstLocation = locations.First();

            GplTransform position;
            int configuration;
            GplJointPosition jointPosition;
            InRangeStatus isInRange;
            ResolveLocation(projectData, firstLocation, out position, out configuration, out jointPosition, out isInRange);
            // The first point must be fully in range with a concrete configuration; NotInRange
            // maps to PointNotInRange, while Ambiguous or configuration 0 maps to NoSolution.
            if (isInRange != InRangeStatus.InRange || configuration == 0)
            {
                generatorStatus = (isInRange == InRangeStatus.NotInRange) ? TrajectoryGeneratorStatus.PointNotInRange : TrajectoryGeneratorStatus.NoSolution;
                MarkTrajectoryFailure(visualObjectTrajectory, trajectoryLink, generatorStatus);
                return;
            }

            // Set only once the start point is usable, so a trajectory that fails keeps its
            // previous position.
            visualObjectBase.Location = position;

            TrajectoryLocation[] trajectoryLocations;
            generatorStatus = GetTrajectoryLocations(projectData, locations, out trajectoryLocations);
            if (generatorStatus != TrajectoryGeneratorStatus.Success)
            {
                MarkTrajectoryFailure(visualObjectTrajectory, trajectoryLink, generatorStatus);
                return;
            }

            // The plan starts at the joint position resolved for the first location and uses the
            // context's current base and tool transforms.
            TrajectoryParameters trajectoryParameters = new TrajectoryParameters(robotDescriptorContext.RobotDescriptor, jointPosition, trajectoryLocations);
            trajectoryParameters.BaseTransform = robotDescriptorContext.BaseTransformation;
            trajectoryParameters.ToolTransform = robotDescriptorContext.ToolTransformation;

            ProfileData profileData = trajectoryLink.ProfileData;
            if (profileData != null)
            {
                trajectoryParameters.Profile.Update(profileData);
            }
            TrajectoryPlan trajectoryPlan = trajectoryGenerator.Generate(trajectoryParameters);

            visualObjectTrajectory.Points = trajectoryPlan.IsValid ? trajectoryPlan.TrajectoryPoints.ToArray() : new TrajectoryPoint[0];

            // Motion time is tick times point count with three decimals; a tick of 0.004 and 250
            // points gives "1.000 sec". An invalid plan clears points, time and count but still
            // records the tick.
            trajectoryLink.MotionTime = trajectoryPlan.IsValid ? $"{trajectoryParameters.TrajectoryTick * trajectoryPlan.TrajectoryPoints.Count:F3} sec" : "";
            trajectoryLink.IsTrajectoryValid = trajectoryPlan.IsValid;
            trajectoryLink.TrajectoryPoints = trajectoryPlan.IsValid ? trajectoryPlan.TrajectoryPoints.Count : 0;
            trajectoryLink.TrajectoryTick = trajectoryParameters.TrajectoryTick;

            SetTrajectoryStatusHint(trajectoryLink, trajectoryPlan);
        }

        #endregion Update Rendering

        #region Trajectory Utils

        /// <summary>
        /// Converts each LocationData in order: Cartesian entries are resolved through
        /// LocationTeachUtils and keep their configuration, joint entries pass their joint position
        /// through. The first Cartesian entry that fails stops the loop with PointNotInRange and
        /// leaves calculatedLocations null.
        /// </summary>
        private TrajectoryGeneratorStatus GetTrajectoryLocations(GplProjectData[] projectData, LocationData[] locations, out TrajectoryLocation[] calculatedLocations)
        {
            calculatedLocations = null;

            List<TrajectoryLocation> trajectoryLocations = new List<TrajectoryLocation>();
            for (int i = 0; i < locations.Length; ++i)
            {
                LocationData location = locations[i];

                TrajectoryLocation trajectoryLocation;
                if (location.Type == LocationType.Cartesian)
                {
                    GplTransform position;
                    LocationTeachStatus locationTeachStatus = new LocationTeachUtils(projectData).ResolvePosition(location, out position);
                    if (locationTeachStatus != LocationTeachStatus.Success)
                    {
                        return TrajectoryGeneratorStatus.PointNotInRange;
                    }
                    trajectoryLocation = new TrajectoryLocation(position, location.Config);
                }
                else
                {
                    trajectoryLocation = new TrajectoryLocation(location.JointPosition);
                }
                trajectoryLocations.Add(trajectoryLocation);
            }

            calculatedLocations = trajectoryLocations.ToArray();
            return TrajectoryGeneratorStatus.Success;
        }

        #endregion Trajectory Utils

        #region Kinematic Utils

        /// <summary>
        /// Cartesian data takes its pose from LocationTeachUtils, falling back to the stored
        /// CartesianLocation when that fails, and is range-checked by inverse kinematics; joint
        /// data gets its pose and configuration from forward kinematics and its range from
        /// IsInRange. Both paths end by removing the kinematic Cartesian offset from the returned
        /// pose.
        /// </summary>
        private void ResolveLocation(GplProjectData[] projectData, LocationData locationData,
            out GplTransform resolvedPosition, out int configuration, out GplJointPosition jointPosition, out InRangeStatus isInRange)
        {
            RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;

            GplTransform inputPosition = GplTransform.Identity;
            if (locationData.Type == LocationType.Cartesian)
            {
                configuration = locationData.Config;
                GplTransform sourcePosition;
                inputPosition = new LocationTeachUtils(projectData).ResolvePosition(locationData, out sourcePosition) == LocationTeachStatus.Success ? sourcePosition : locationData.CartesianLocation;

                // Best effort calculation
                bool isValid = robotDescriptorContext.ToJointPosition(inputPosition, configuration, out jointPosition);
                // Configuration 0 tries every valid Cartesian configuration: for example with 8
                // candidates, 8 successes give InRange, 0 give NotInRange and 3 give Ambiguous. An
                // empty candidate list counts as InRange because 0 equals its length, and
                // jointPosition holds the result of the last candidate tried.
                if (configuration == 0)
                {
                    int validConfigurations = 0;
                    int[] validCartesianConfigurations = kinematicService.GetValidCartesianConfigurations(robotDescriptor);
                    foreach (int potentialConfig in validCartesianConfigurations)
                    {
                        isValid = robotDescriptorContext.ToJointPosition(inputPosition, potentialConfig, out jointPosition);
                        if (isValid)
                        {
                            ++validConfigurations;
                        }
                    }

                    if (validConfigurations == validCartesianConfigurations.Length)
                    {
                        isInRange = InRangeStatus.InRange;
                    }
                    else if (validConfigurations == 0)
                    {
                        isInRange = InRangeStatus.NotInRange;
                    }
                    else
                    {
                        isInRange = InRangeStatus.Ambiguous;
                    }
                }
                else
                {
                    isInRange = isValid ? InRangeStatus.InRange : InRangeStatus.NotInRange;
                }
            }
            else
            {
                // Here configuration comes from forward kinematics, so joint locations get
                // whatever configuration the context derives from their joints.
                robotDescriptorContext.ToCartesianPosition(locationData.JointPosition, out inputPosition, out configuration);
                jointPosition = new GplJointPosition(locationData.JointPosition);

                bool isValid = robotDescriptorContext.IsInRange(locationData.JointPosition);
                isInRange = isValid ? InRangeStatus.InRange : InRangeStatus.NotInRange;
            }

            inputPosition = kinematicService.RemoveKinematicCartesianOffset(robotDescriptor, inputPosition);

            resolvedPosition = inputPosition;
        }

        /// <summary>
        /// Uses the taught frame pose when LocationTeachUtils succeeds and the stored Offset
        /// otherwise, then tests each slot by inverse kinematics; the first unreachable slot sets
        /// isInRange false and ends the test, and no slots leave it true. The offset is removed
        /// only after the range test, which runs on the uncorrected pose.
        /// </summary>
        private void ResolveFrame(GplProjectData[] projectData, FrameData frameData,
            out GplTransform transform, out GplTransform[] slotPositions, out bool isInRange)
        {
            isInRange = true;

            // Resolve the frame definition
            LocationTeachStatus locationTeachStatus;

            locationTeachStatus = new LocationTeachUtils(projectData).ResolvePosition(frameData, out GplTransform resolvedPosition, out slotPositions);
            transform = (locationTeachStatus == LocationTeachStatus.Success) ? resolvedPosition : frameData.Offset;

            // Take every slot and see if it's in range
            foreach (GplTransform slotPosition in slotPositions)
            {
                // Slot positions are relative to the frame, so each is composed with the frame
                // pose before reachability is tested.
                GplTransform frameCoordinate = transform * slotPosition;
                if (!robotDescriptorContext.ToJointPosition(frameCoordinate, out GplJointPosition _))
                {
                    isInRange = false;
                    break;
                }
            }

            RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
            transform = kinematicService.RemoveKinematicCartesianOffset(robotDescriptor, transform);
        }

        #endregion Kinematic Utils

        #region General Utils

        /// <summary>
        /// Reads only the project and file stored on the link itself; both must be non-null for the
        /// link to count as displayable.
        /// </summary>
        private bool FindProjectFile(VisualProjectDataLinkBase projectDataLink, out GplProject project, out GplFile file)
        {
            project = projectDataLink.Project;
            file = projectDataLink.File;
            return project != null && file != null;
        }

        #endregion General Utils

        #region Event Management

        /// <summary>
        /// Ignores senders that are not visuals and visuals no longer in the map, such as ones
        /// already removed.
        /// </summary>
        private void VisualObject_MouseDoubleClick(object sender, EventArgs e)
        {
            VisualObjectBase visualObjectBase = sender as VisualObjectBase;
            if (visualObjectBase == null)
            {
                return;
            }

            VisualProjectDataLinkBase projectDataLink = FromVisual(visualObjectBase);
            if (projectDataLink != null)
            {
                OnProjectDataDoubleClick?.Invoke(projectDataLink);
            }
        }

        private void GpoDataManager_DataModified(GplProject project, GplFile file, GplProjectData projectData, string property)
        {
            KeyValuePair<VisualProjectDataLinkBase, VisualObjectBase>[] matches;
            lock (lockObject)
            {
                // DoesMatch, with its last argument true, picks the tracked links that depend on
                // the changed data; the matches are copied under the lock and handed to
                // OnDrawingUpdate as one action over that snapshot.
                matches = projectDataVisualObjectMap.Where(pair => VisualDisplayUtils.DoesMatch(pair.Key, project, file, projectData, true)).ToArray();
            }

            if (matches.Any())
            {
                Action drawingAction = () =>
                {
                    foreach (var pair in matches)
                    {
                        UpdateProjectDataRendering(pair.Key, pair.Value);
                    }
                };

                OnDrawingUpdate?.Invoke(drawingAction);
            }
        }

        /// <summary>
        /// Only a ProfileData change on a tracked trajectory link re-plans it; other properties and
        /// link types are ignored, so the MotionTime and status writes made by
        /// UpdateTrajectoryRendering do not retrigger this handler.
        /// </summary>
        private void ProjectDataLink_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            {
                VisualProjectDataLinkTrajectory virtualProjectDataLinkTrajectory = sender as VisualProjectDataLinkTrajectory;
                if (virtualProjectDataLinkTrajectory != null)
                {
                    if (e.PropertyName == "ProfileData")
                    {
                        VisualObjectBase visualObject = GetVisual(virtualProjectDataLinkTrajectory);
                        if (visualObject != null)
                        {
                            Action drawingAction = () =>
                            {
                                UpdateProjectDataRendering(virtualProjectDataLinkTrajectory, visualObject);
                            };

                            OnDrawingUpdate?.Invoke(drawingAction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new robot descriptor changes every kinematic result, so all tracked entries are
        /// refreshed, directly on the raising thread rather than through OnDrawingUpdate.
        /// </summary>
        private void RobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            KeyValuePair<VisualProjectDataLinkBase, VisualObjectBase>[] matches;
            lock (lockObject)
            {
                matches = projectDataVisualObjectMap.ToArray();
            }

            // Update all
            foreach (var pair in matches)
            {
                UpdateProjectDataRendering(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Only Cartesian location links are refreshed after a rail move; joint locations, frames
        /// and trajectories keep their current rendering. The cast is guarded by the is test before
        /// it.
        /// </summary>
        private void RobotDescriptorContext_RailMoved(object sender, EventArgs e)
        {
            KeyValuePair<VisualProjectDataLinkBase, VisualObjectBase>[] matches;
            lock (lockObject)
            {
                matches = projectDataVisualObjectMap.Where(i => i.Key is VisualProjectDataLinkLocation &&
                    ((VisualProjectDataLinkLocation)i.Key).LocationData.Type == LocationType.Cartesian).ToArray();
            }

            // Update all locations
            foreach (var pair in matches)
            {
                UpdateProjectDataRendering(pair.Key, pair.Value);
            }
        }

        #endregion Event Management

        #region Status

        /// <summary>
        /// Clears the drawn path and the link's plan figures only while the link still reports a
        /// valid trajectory, so repeated failures just replace the status hint.
        /// </summary>
        private void MarkTrajectoryFailure(RobotTrajectoryVisualObject visualObjectTrajectory, VisualProjectDataLinkTrajectory trajectoryLink, TrajectoryGeneratorStatus failureReason)
        {
            if (trajectoryLink.IsTrajectoryValid)
            {
                visualObjectTrajectory.Points = new TrajectoryPoint[0];
                trajectoryLink.MotionTime = "";
                trajectoryLink.IsTrajectoryValid = false;
                trajectoryLink.TrajectoryPoints = 0;
            }
            trajectoryLink.StatusHint = languageService.GetLanguageText(failureReason);
        }

        /// <summary>
        /// A valid plan clears the hint; otherwise the plan's status is turned into localized text.
        /// </summary>
        private void SetTrajectoryStatusHint(VisualProjectDataLinkTrajectory trajectoryLink, TrajectoryPlan plan)
        {
            if (plan.IsValid)
            {
                trajectoryLink.StatusHint = "";
                return;
            }

            trajectoryLink.StatusHint = languageService.GetLanguageText(plan.Status);
        }

        #endregion Status

        #region Logging

        /// <summary>
        /// Logs the exception with an empty message text.
        /// </summary>
        private void Log(Exception ex)
        {
            logSource.Log(ex, "");
        }

        #endregion Logging

        #endregion Private-Methods

        #endregion Methods
    }
}
