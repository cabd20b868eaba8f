using System;
using System.Collections.Generic;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Builds the 3D scene for the robot described by the context and keeps its joints and gripper
    /// in step with the context's RobotPosition.
    /// </summary>
    public class RobotVisualizerHelper : IDisposable
    {
        #region  Fields 

        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly VisualResourceManager visualResourceManager;

        private readonly RalveniaRobotBase robotVisual;
        private readonly VisualObjectBase gripperVisual;
        private readonly VisualResource gripperResource;

        #endregion  Fields

        #region  Properties 

        public IVisualizerContext VisualizerContext { get; private set; }

        #endregion  Properties

        #region  Methods 

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotVisualizerHelper"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="robotDescriptorContext">The robot descriptor context.</param>
        /// <param name="visualResourceManager">The visual resource manager.</param>
        /// <param name="visualDisplay">The visual display: passing in a display will create a visual representation and allowsize/pan.  
        /// Not passing in a display will still display the robot but not allow sizing or panning.</param>
        public RobotVisualizerHelper(ILogService logService, ILanguageService languageService, IKinematicService kinematicService, IWavefrontFileManager wavefrontFileManager,
            IRobotDescriptorContext robotDescriptorContext, IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager,
            INotificationService notificationService, VisualResourceManager visualResourceManager,
            ConnectionManager connectionManager, GpoDataManager gpoDataManager,
            VisualDisplay visualDisplay)
        {
            this.logService = logService;
            this.logSource = logService.GetLogSource("RobotVisualizerHelper");
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.visualResourceManager = visualResourceManager;

            // A context is always created, even when visualDisplay is null. In that case only the
            // robot, gripper, work-volume and drag commands are added.
            VisualizerContext = new VisualizerContext(logService, languageService, wavefrontFileManager);

            if (visualDisplay != null)
            {
                // Generate the display from the descriptor info 
                var createdVisuals = new Dictionary<VisualResourceLink, VisualObjectBase>();
                foreach (var resource in visualDisplay.Resources)
                {
                    // Resources for which CreateVisual returns null are left out, and their
                    // children end up without a parent.
                    var visualObject = VisualizerUtils.CreateVisual(resource);
                    if (visualObject != null)
                    {
                        // Throws if the same resource link appears twice in the display.
                        createdVisuals.Add(resource, visualObject);
                    }
                }

                // Connect the parents
                foreach (var kvp in createdVisuals)
                {
                    var originalResource = kvp.Key;

                    var originalParent = originalResource.Parent;
                    if (originalParent != null)
                    {
                        // Find the new visual
                        var createdVisual = kvp.Value;

                        // A parent that produced no visual leaves the child unparented instead of
                        // failing.
                        if (createdVisuals.ContainsKey(originalParent))
                        {
                            createdVisual.Parent = createdVisuals[originalParent];
                        }
                    }
                }

                // Add all of the visuals to the scene
                foreach (var visualObject in createdVisuals.Values)
                {
                    VisualizerContext.VisualizerProperties.Scene.AddVisualObject(visualObject);
                }

                VisualizerContext.ActiveDisplay = visualDisplay;
            }

            // Add the robot
            robotVisual = VisualizerUtils.GenerateVisualObjectForDescriptor(kinematicService, visualResourceManager, this.robotDescriptorContext);

            if (robotVisual != null)
            {
                // The robot cannot be selected, so the selection-based move commands act only on
                // display models.
                robotVisual.CanSelect = false;
                VisualizerContext.VisualizerProperties.Scene.AddVisualObject(robotVisual);
                 
                // Add in the show work volume/survey command
                VisualizerContext.VisualizerProperties.AddCommand(new ShowWorkVolumeCommand(logService, languageService, VisualizerContext, this.robotDescriptorContext, defaultRobotVisualizerManager));

                // Add in the drag robot command - allow the user to drag the robot in the visualizer
                VisualizerContext.VisualizerProperties.AddCommand(new DragRobotCommand(logService, languageService, kinematicService, VisualizerContext, this.robotDescriptorContext, defaultRobotVisualizerManager, connectionManager));

                // Add the gripper if it exists
                if (robotVisual is IHasFlange && VisualizerUtils.GenerateGripperVisual(this.robotDescriptorContext, robotVisual, visualResourceManager, out var gripperVisual, out var gripperResource))
                {
                    if (VisualizerUtils.CalculateGripperPosition(robotVisual, gripperResource, out var location))
                    {
                        gripperVisual.Location = location;
                        VisualizerContext.VisualizerProperties.Scene.AddVisualObject(gripperVisual);

                        this.gripperVisual = gripperVisual;
                        this.gripperResource = gripperResource;
                    }
                }
            }

            if (visualDisplay != null)
            {
                // Add the 'deselect all' command
                VisualizerContext.VisualizerProperties.AddCommand(new DeselectAllCommand(logService, languageService, VisualizerContext));

                // Add in the 'move to location' command - allows the user to double-click on a model and move the robot to that location
                VisualizerContext.VisualizerProperties.AddCommand(new MoveRobotToLocationCommand(logService, languageService, notificationService, VisualizerContext, this.robotDescriptorContext, gpoDataManager, connectionManager));

                // Add in the 'Move to surface' command - allowing the user to double-click on a surface to move the robot to it 
                VisualizerContext.VisualizerProperties.AddCommand(new MoveRobotToSurfaceCommand(logService, languageService, notificationService, VisualizerContext, this.robotDescriptorContext, kinematicService, connectionManager));

                // Add in the 'Move to edge' command - allowing the user to double-click on an edge to move the robot to it 
                VisualizerContext.VisualizerProperties.AddCommand(new MoveRobotToEdgeCommand(logService, languageService, notificationService, VisualizerContext, this.robotDescriptorContext, kinematicService, connectionManager));

                // Add in the 'Move to point' command - allowing the user to double-click on a point to move the robot to it 
                VisualizerContext.VisualizerProperties.AddCommand(new MoveRobotToPointCommand(logService, languageService, notificationService, VisualizerContext, this.robotDescriptorContext, kinematicService, connectionManager));

                // Add 'Show/hide floor' command 
                VisualizerContext.VisualizerProperties.AddCommand(new ShowFloorCommand(logService, languageService, VisualizerContext));
            }

            // Sets the first pose from the current RobotPosition before any change events arrive.
            UpdateVisualPositions();

            // This subscription keeps the helper alive as long as the context, so Dispose must be
            // called to remove it.
            this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
        }

        private void UpdateVisualPositions()
        {
            // The joints must be updated first, because the gripper location is computed from the
            // posed robot.
            UpdateRobotGplPositions();
            UpdateGripperPositions();
        }

        private void UpdateRobotGplPositions()
        {
            if (robotVisual == null)
            {
                // Nothing to do if there's no robot visual
                return;
            }

            try
            {
                // Get the GPL position
                var gplPosition = robotDescriptorContext.RobotPosition;
                // Any error reading or applying the position is logged and swallowed, so a bad
                // pose leaves the last one shown.
                robotVisual.JointPositions = gplPosition.ToArray();
            }
            catch (Exception ex)
            {
                logSource.Log(ex, "");
            }
        }

        private void UpdateGripperPositions()
        {
            if (gripperResource == null || gripperVisual == null)
            {
                return;
            }
             
            // Calculate the gripper position
            if (!VisualizerUtils.CalculateGripperPosition(robotVisual, gripperResource, out var gripperLocation))
            {
                return;
            }

            // Set the new location
            gripperVisual.Location = gripperLocation;
        }

        private void RobotDescriptorContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only RobotPosition changes move the visuals; other descriptor changes do not rebuild
            // the scene.
            if (e.PropertyName == nameof(robotDescriptorContext.RobotPosition))
            {
                UpdateVisualPositions();
            }
        }

        public void Dispose()
        {
            VisualizerContext.Dispose();
            this.robotDescriptorContext.PropertyChanged -= RobotDescriptorContext_PropertyChanged;
        }
        #endregion  Methods
    }
}
