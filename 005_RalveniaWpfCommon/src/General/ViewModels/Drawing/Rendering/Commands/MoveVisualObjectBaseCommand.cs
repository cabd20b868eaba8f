/*
 * Lets the user drag one selected location, frame or resource-link visual in the 3D scene, and
 * writes the new pose back to its project or display file. OnExecute toggles the mode. Turning it
 * on finds the single selected visual, lets the derived command attach its manipulator, caches the
 * pose for reverts and listens to the visual's PropertyChanged. A Location change runs
 * UpdateLocationFromVisual, which saves the pose or snaps the visual back to the cached pose, and
 * then OnVisualObjectLocationUpdated so the derived command can follow. A selection change or loss
 * of availability detaches everything through UnInitializeSelectedLocation.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using System;
using System.ComponentModel;
using System.Linq;


namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Derived commands supply the manipulator through the three abstract hooks, while this base
    /// owns selection lookup, persistence and revert.
    /// </summary>
    public abstract class MoveVisualObjectBaseCommand : VisualizerToggleCommandBase
    {
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly GpoDataManager gpoDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        /// <summary>
        /// The visual being edited. It is non-null only between a successful
        /// InitializeSelectedVisual and UnInitializeSelectedLocation, which is how the other
        /// methods tell whether editing is active.
        /// </summary>
        private VisualObjectBase selectedVisualObject;
        /// <summary>
        /// Last pose known to be stored, in scene coordinates without the kinematic Cartesian
        /// offset. RevertDrawingLocation restores it after a failed write. It is set from the
        /// visual when editing starts and refreshed after each successful write.
        /// </summary>
        private GplTransform lastValidCartesianVisualizerLocation;

        /// <summary>
        /// Constructor for Class
        /// </summary>
        /// <param name="logService">System LogService</param>
        /// <param name="languageService">System ILanguageService</param>
        /// <param name="kinematicService">System IKinematicService</param>
        /// <param name="robotDescriptorContext">System IRobotDescriptorContext</param>
        public MoveVisualObjectBaseCommand(
            ILogService logService, 
            ILanguageService languageService,
            IKinematicService kinematicService,
            IVisualizerContext visualizerContext,
            IRobotDescriptorContext robotDescriptorContext,
            GpoDataManager gpoDataManager,
            VisualDisplayDataManager visualDisplayDataManager)
            : base(logService, languageService, visualizerContext)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.gpoDataManager = gpoDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
        }

        protected override void OnCheckAvailability()
        {
            // Availability needs all three conditions: the robot's kinematics are supported,
            // exactly one supported visual is selected (see GetSelectedVisual), and no background
            // operation is running.
            var descriptor = robotDescriptorContext.RobotDescriptor;

            //Enables the visual object to be moved
            IsAvailable = kinematicService.IsSupported(descriptor) && IsVisualSelected() && !VisualizerContext.IsBackgroundOperationRunning;
        }

        /// <summary>
        /// Raised when Availability Changed has occurred
        /// </summary>
        protected override void OnAvailabilityChanged()
        {
            // Release the selected visual when the control is disabled.
            if (!IsAvailable)
            {
                // This is harmless when nothing is attached, because UnInitializeSelectedLocation
                // returns at its guard.
                UnInitializeSelectedLocation();
            }

            base.OnAvailabilityChanged();
        }

        /// <summary>
        /// Raised when the Command is Executed
        /// </summary>
        protected override void OnExecute()
        {
            //Clear Any Previous Objects
            UnInitializeSelectedLocation();

            // Any earlier attachment was released just above, so turning off needs no further
            // step, and turning on attaches to the current selection. If no single supported
            // visual is selected, the toggle still reads on but nothing is attached.
            ToggleState = !ToggleState;
            if (ToggleState)
            {
                InitializeSelectedVisual();
            }
        }

        private void SelectedVisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The write runs first. A failed write has therefore already reverted the visual
                // before the derived command repositions its manipulator below.
                if (e.PropertyName == "Location")
                {
                    UpdateLocationFromVisual();
                }

                // ParentLocationChanged skips the write and only lets the derived command move its
                // manipulator to follow.
                if (e.PropertyName == "Location" || e.PropertyName == "ParentLocationChanged")
                {
                    OnVisualObjectLocationUpdated();
                }

                // A selection change ends editing of this visual, while ToggleState is left as it
                // is.
                if (e.PropertyName == "Selections")
                {
                    UnInitializeSelectedLocation();
                }
            }
            catch (Exception exception)
            {
                // Exceptions from persistence or from the derived hook are logged here and not
                // rethrown to the object raising the event.
                this.Log(exception);
            }
        }

        protected abstract void InitializeSelectedVisual(VisualObjectBase visualObject);
        protected abstract void UnInitializeSelectedVisual(VisualObjectBase visualObject);
        protected abstract void OnVisualObjectLocationUpdated();

        #region Private Methods

        private void InitializeSelectedVisual()
        {
            // The field is assigned even when the lookup fails, so a null result leaves editing
            // inactive.
            GetSelectedVisual(out var visualObject);
            this.selectedVisualObject = visualObject;

            if (visualObject is null)
            {
                return;
            }

            // The derived command attaches its manipulator before the pose is cached and before
            // this handler is subscribed, so changes made during its setup do not trigger a write.
            InitializeSelectedVisual(visualObject);

            //Initialize a Cache of the Current Data
            //It is used to Revert any failed moves
            CacheInitialLocation();

            //Limit Visualizer Control when modifying the object
            this.VisualizerContext.VisualizerProperties.InteractionMode = InteractionMode.None;

            //Subscribe to Property Changed
            visualObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
        }

        /// <summary>
        /// The field is cleared before unsubscribing and calling the derived hook. A second call,
        /// such as OnExecute right after OnAvailabilityChanged released the visual, then returns at
        /// the guard.
        /// </summary>
        private void UnInitializeSelectedLocation()
        {
            if (!(this.selectedVisualObject is VisualObjectBase visualObject))
            {
                return;
            }

            //Remove the Selected Visual Object
            this.selectedVisualObject = null;

            //Un-Subscribe to Property Change
            visualObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;
            UnInitializeSelectedVisual(visualObject);
        }

        private void UpdateLocationFromVisual()
        {
            var job = selectedVisualObject;
            // Dispatches on the runtime type. Any other type falls through and nothing is written.
            switch (job)
            {
                case RobotLocationVisualObject jobTarget:
                    UpdateFromVisual(jobTarget);
                    break;

                case RobotFrameVisualObject jobFrame:
                    UpdateFromVisual(jobFrame);
                    break;

                case ResourceLinkVisualObject resourceLink:
                    UpdateFromVisual(resourceLink);
                    break;
            }
        }

        /// <summary>
        /// Saves a dragged location. It checks the link, its data and that the file is active, then
        /// applies the kinematic offset to the scene pose. It writes the pose as joints or as
        /// Cartesian data according to the variable type, then saves. A failed conversion or write
        /// puts the visual back at the cached pose. The handler is detached during the write so
        /// that the revert's Location assignment does not re-enter this method.
        /// </summary>
        private void UpdateFromVisual(RobotLocationVisualObject robotLocationVisualObject)
        {
            //Verify Location is Valid
            var location = robotLocationVisualObject?.LocationLink;
            var selectedObject = selectedVisualObject;
            if (location is null || selectedObject is null)
            {
                return;
            }

            // Validate if required data is available
            var project = location.Project;
            var file = location.File;
            var variable = location.LocationData;
            if (project is null || file is null || variable is null)
            {
                return;
            }

            // Verify if project file is active
            if (!this.gpoDataManager.IsActive(project, file))
            {
                return;
            }

            //Disable the Event Handler
            selectedObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;

            // Calculate the Updated position
            var position = selectedObject.Location;
            var descriptor = this.robotDescriptorContext.RobotDescriptor;
            var baseTransform = this.robotDescriptorContext.BaseTransformation;
            var toolTransform = this.robotDescriptorContext.ToolTransformation;
            // AddKinematicCartesianOffset maps the scene pose into the stored form, and the cache
            // methods apply RemoveKinematicCartesianOffset to go back.
            var updatedPosition = this.kinematicService.AddKinematicCartesianOffset(descriptor, position);

            // Angles variables are stored as joints, so the Cartesian pose needs inverse
            // kinematics. When ToJointPosition finds no solution, the file is not saved.
            if (variable.Type == LocationType.Angles)
            {
                if (this.robotDescriptorContext.ToJointPosition(updatedPosition, out var jPos))
                {
                    variable.JointPosition = jPos;

                    // A successful write refreshes the revert pose.
                    CacheCurrentLocation();

                    // The revert pose is refreshed after the variable changed and before the file
                    // is saved.
                    this.gpoDataManager.SaveFile(project, file);
                }
                else
                {
                    //If it fails Revert to original position
                    RevertDrawingLocation();
                }
            }
            else
            {
                // Other types go through LocationTeachUtils, built over this file's project data,
                // whose status decides between save and revert.
                var utils = new LocationTeachUtils(this.gpoDataManager.GetProjectData(project, file));

                //Write the position
                if (utils.UpdatePosition(variable, updatedPosition) == LocationTeachStatus.Success)
                {
                    CacheCurrentLocation();

                    this.gpoDataManager.SaveFile(project, file);
                }
                else
                {
                    //If it fails Revert to original position
                    RevertDrawingLocation();
                }
            }

            //Renable the Event Handler
            selectedObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
        }

        /// <summary>
        /// Follows the same flow as for locations, except that frames are always written through
        /// LocationTeachUtils and there is no joint branch.
        /// </summary>
        private void UpdateFromVisual(RobotFrameVisualObject robotFrameVisualObject)
        {
            //Verify Location is Valid
            var frame = robotFrameVisualObject?.FrameLink;
            var selectedObject = selectedVisualObject;
            if (frame is null || selectedObject is null)
            {
                return;
            }

            // Validate if required data is available
            var project = frame.Project;
            var file = frame.File;
            var frameData = frame.FrameData;
            if (project is null || file is null || frameData is null)
            {
                return;
            }

            // Verify if project file is active
            if (!this.gpoDataManager.IsActive(project, file))
            {
                return;
            }

            //Disable the Event Handler
            selectedObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;

            // Calculate the Updated position
            var position = selectedObject.Location;
            var descriptor = this.robotDescriptorContext.RobotDescriptor;
            var baseTransform = this.robotDescriptorContext.BaseTransformation;
            var toolTransform = this.robotDescriptorContext.ToolTransformation;
            var updatedPosition = this.kinematicService.AddKinematicCartesianOffset(descriptor, position);

            var utils = new LocationTeachUtils(this.gpoDataManager.GetProjectData(project, file));

            //Write the position
            if (utils.UpdatePosition(frameData, updatedPosition) == LocationTeachStatus.Success)
            {
                CacheCurrentLocation();

                this.gpoDataManager.SaveFile(project, file);
            }
            else
            {
                //If it fails Revert to original position
                RevertDrawingLocation();
            }

            //Renable the Event Handler
            selectedObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
        }

        /// <summary>
        /// Resource links are written without an active-file check or a revert. The negated parent
        /// position combined with the visual's location is stored on the link, and its display file
        /// is saved, with the handler detached meanwhile.
        /// </summary>
        private void UpdateFromVisual(ResourceLinkVisualObject resourceLinkVisualObject)
        {
            // Get the position of the drawing object
            var position = -VisualizerUtils.GetParentPosition(resourceLinkVisualObject) * resourceLinkVisualObject.Location;

            //Disable the Event Handler
            resourceLinkVisualObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;

            // Update the resource link position
            resourceLinkVisualObject.ResourceLink.Position = position;

            // Update the file
            this.visualDisplayDataManager.SaveFile(resourceLinkVisualObject.ResourceLink);

            //Renable the Event Handler
            resourceLinkVisualObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
        }

        /// <summary>
        /// Takes the visual's current pose as the first revert target, before any drag.
        /// </summary>
        private void CacheInitialLocation()
        {
            var selectedObject = this.selectedVisualObject;
            if (selectedObject is null)
            {
                return; // nothing to cache
            }

            this.lastValidCartesianVisualizerLocation = selectedObject.Location;
        }

        /// <summary>
        /// Refreshes the revert pose after a successful write, dispatching by type in the same way
        /// as UpdateLocationFromVisual.
        /// </summary>
        private void CacheCurrentLocation()
        {
            var job = selectedVisualObject;
            switch (job)
            {
                case RobotLocationVisualObject jobTarget:
                    CacheCurrentVisualLocation(jobTarget);
                    break;

                case RobotFrameVisualObject jobFrame:
                    CacheCurrentVisualLocation(jobFrame);
                    break;

                case ResourceLinkVisualObject resourceLink:
                    CacheCurrentVisualLocation(resourceLink);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the cached pose from the stored data rather than from the visual, so a revert
        /// returns to what the file holds. Joint data goes through ToCartesianPosition and
        /// Cartesian data through ResolvePosition, and both then have the kinematic offset removed.
        /// If either step fails, the cache keeps its previous value.
        /// </summary>
        private void CacheCurrentVisualLocation(RobotLocationVisualObject robotLocationVisualObject)
        {
            //Verify Location is Valid
            var location = robotLocationVisualObject.LocationLink;

            // Validate if required data is available
            var locationData = location.LocationData;
            var gplProject = location.Project;
            var file = location.File;
            if (locationData is null || gplProject is null || file is null)
            {
                return;
            }

            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            if (locationData.Type == LocationType.Angles)
            {
                if (this.robotDescriptorContext.ToCartesianPosition(locationData.JointPosition, out var cartesianTransform))
                {
                    //Store the cartesian point
                    this.lastValidCartesianVisualizerLocation = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, cartesianTransform);
                }
            } //CARTESIAN TYPE
            else
            {
                var utils = new LocationTeachUtils( this.gpoDataManager.GetProjectData(gplProject, file));

                if (utils.ResolvePosition(locationData, out var cartesianPosition) == LocationTeachStatus.Success)
                {
                    //Store the cartesian point
                    this.lastValidCartesianVisualizerLocation = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, cartesianPosition);
                }
            }
        }

        /// <summary>
        /// Frame version of the same read-back, always through ResolvePosition. Its second output
        /// is not needed.
        /// </summary>
        private void CacheCurrentVisualLocation(RobotFrameVisualObject robotFrameVisualObject)
        {
            //Verify Location is Valid
            var frame = robotFrameVisualObject.FrameLink;

            // Validate if required data is available
            var frameData = frame.FrameData;
            var gplProject = frame.Project;
            var file = frame.File;
            if (frameData is null || gplProject is null || file is null)
            {
                return;
            }

            var descriptor = this.robotDescriptorContext.RobotDescriptor;
            var utils = new LocationTeachUtils(this.gpoDataManager.GetProjectData(gplProject, file));

            if (utils.ResolvePosition(frameData, out var cartesianPosition, out _) == LocationTeachStatus.Success)
            {
                //Store the cartesian point
                this.lastValidCartesianVisualizerLocation = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, cartesianPosition);
            }
        }

        /// <summary>
        /// Takes the visual's pose as it stands, with no offset or conversion.
        /// </summary>
        private void CacheCurrentVisualLocation(ResourceLinkVisualObject resourceLinkVisualObject)
        {
            //Store the cartesian point
            this.lastValidCartesianVisualizerLocation = resourceLinkVisualObject.Location;
        }

        private void RevertDrawingLocation()
        {
            // This is only called from the UpdateFromVisual methods while the PropertyChanged
            // handler is detached, so this Location assignment does not start another write.
            selectedVisualObject.Location = new GplTransform(this.lastValidCartesianVisualizerLocation);
        }

        private bool IsVisualSelected()
        {
            return GetSelectedVisual(out _);
        }

        /// <summary>
        /// Collects the distinct visual objects behind ObjectSelection entries. It succeeds only
        /// when exactly one remains and that one is a location, frame or resource link. For
        /// example, two selections of the same frame visual reduce to one and succeed, while
        /// selections of a location and a frame give two and fail.
        /// </summary>
        private bool GetSelectedVisual(out VisualObjectBase visualObject)
        {
            var selections = VisualizerContext.VisualizerProperties.Scene.Selections
                .OfType<ObjectSelection>()
                .ToArray()
                .Select(os => os.VisualObject)
                .Distinct()
                .ToArray();

            visualObject = null;
            if (selections.Length == 1)
            {
                var locationVisual = selections.OfType<RobotLocationVisualObject>().FirstOrDefault();
                var frameVisual = selections.OfType<RobotFrameVisualObject>().FirstOrDefault();
                var resource = selections.OfType<ResourceLinkVisualObject>().FirstOrDefault();

                // With a single distinct visual, at most one of the three lookups is non-null, so
                // this chain only picks the match by type.
                if (locationVisual is not null)
                {
                    visualObject = locationVisual;
                }
                else if (frameVisual is not null)
                {
                    visualObject = frameVisual;
                }
                else if (resource is not null)
                {
                    visualObject = resource;
                }
            }

            return visualObject is not null;
        }
        #endregion Private Methods
    }
}
