namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
    using Ralvenia.Common.Communication.Controllers;
    using Ralvenia.Common.Communication.Controllers.Context;
    using Ralvenia.Common.Communication.Controllers.Kinematics;
    using Ralvenia.Common.Communication.Drawing.Robots;
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.VisualResources;
    using Ralvenia.Common.Core.Drawing;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Visualization;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Visualizer state manager for default robot.
    /// </summary>
    public class DefaultRobotVisualizerStateManager : VisualizerStateManagerBase, IDefaultRobotVisualizerStateManager
    {
        #region Member Variables

        /// <summary>
        /// Log service.
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// Log source.
        /// </summary>
        private readonly ILogSource logSource;

        /// <summary>
        /// Kinematic service.
        /// </summary>
        private readonly IKinematicService kinematicService;

        /// <summary>
        /// Default robot descriptor context.
        /// </summary>
        private readonly IRobotDescriptorContext defaultRobotDescriptorContext;

        /// <summary>
        /// ConnectionManager.
        /// </summary>
        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// VisualResourceManager.
        /// </summary>
        private readonly VisualResourceManager visualResourceManager;

        /// <summary>
        /// Active RobotDescriptorContext used by the active display.
        /// </summary>
        private IRobotDescriptorContext activeContext;

        /// <summary>
        /// Default robot.
        /// </summary>
        private RalveniaRobotBase defaultRobot;

        /// <summary>
        /// Gripper visual object.
        /// </summary>
        private VisualObjectBase defaultGripper;

        /// <summary>
        /// Gripper visual resource.
        /// </summary>
        private VisualResource defaultGripperResource;

        #endregion Member Variables

        /// <summary>
        /// Occurs whenever an incompatible robot descriptor is detected.
        /// </summary>
        public event Action IncompatibleDescriptorDetected;

        /// <summary>
        /// Gets the default robot.
        /// </summary>
        public RalveniaRobotBase DefaultRobot
        {
            get
            {
                return this.defaultRobot;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRobotVisualizerStateManager"/> class.
        /// </summary>
        /// <param name="logService">Logging service.</param>
        /// <param name="kinematicService">Kinematic service.</param>
        /// <param name="robotDescriptorContext">Default robot descriptor context.</param>
        /// <param name="visualizerContext">Visualizer context.</param>
        /// <param name="connectionManager">Connection manager.</param>
        /// <param name="visualResourceManager">Visual resource manager.</param>
        public DefaultRobotVisualizerStateManager(
            ILogService logService,
            IKinematicService kinematicService,
            IRobotDescriptorContext robotDescriptorContext,
            IVisualizerContext visualizerContext,
            ConnectionManager connectionManager,
            VisualResourceManager visualResourceManager) : base(visualizerContext)
        {
            this.logService = logService;
            this.logSource = logService.GetLogSource(nameof(DefaultRobotVisualizerStateManager));

            this.kinematicService = kinematicService;
            this.defaultRobotDescriptorContext = robotDescriptorContext;

            this.connectionManager = connectionManager;
            this.visualResourceManager = visualResourceManager;

            this.connectionManager.PropertyChanged += this.ConnectionManager_PropertyChanged;

            this.defaultRobotDescriptorContext.PropertyChanged += this.DefaultRobotDescriptorContext_PropertyChanged;
            this.defaultRobotDescriptorContext.DescriptorChanged += this.DefaultRobotDescriptorContext_DescriptorChanged;
            this.defaultRobotDescriptorContext.DescriptorChanging += this.DefaultRobotDescriptorContext_DescriptorChanging;

            this.visualResourceManager.PropertyChanged += this.VisualResourceManager_PropertyChanged;

            this.VisualizerContext.PropertyChanged += this.VisualizerContext_PropertyChanged;

            // The robot must be added before the gripper, because AddDefaultGripper reads
            // defaultRobot and returns early when it is null.
            this.AddDefaultRobot();
            this.AddDefaultGripper();
        }

        /// <summary>
        /// Adds the default robot.
        /// </summary>
        private void AddDefaultRobot()
        {
            RalveniaRobotBase ralveniaRobotBase = this.GenerateVisualObjectForDescriptor(this.defaultRobotDescriptorContext);
            if (ralveniaRobotBase != null)
            {
                // The joints are set from the current context position before the robot enters the
                // scene, so it never appears in its default pose.
                ralveniaRobotBase.JointPositions = this.defaultRobotDescriptorContext.RobotPosition.ToArray();

                // defaultRobot is assigned only once the scene has accepted the object; if
                // generation returns null, the previous value stays as it is.
                this.VisualizerContext.VisualizerProperties.Scene.AddVisualObject(ralveniaRobotBase);
                this.defaultRobot = ralveniaRobotBase;
            }
        }

        /// <summary>
        /// Adds the default gripper.
        /// </summary>
        private void AddDefaultGripper()
        {
            RalveniaRobotBase ralveniaRobotBase = this.defaultRobot;
            IHasFlange hasFlange = ralveniaRobotBase as IHasFlange;

            // A gripper needs a flange to mount on; robots without IHasFlange get no gripper.
            if (ralveniaRobotBase == null || hasFlange == null)
            {
                return;
            }

            if (!VisualizerUtils.GenerateGripperVisual(this.defaultRobotDescriptorContext, ralveniaRobotBase, this.visualResourceManager, out VisualObjectBase gripperVisual, out VisualResource gripperResource))
            {
                return;
            }

            if (!VisualizerUtils.CalculateGripperPosition(ralveniaRobotBase, gripperResource, out GplTransform finalPosition))
            {
                return;
            }

            try
            {
                // The location is set before the gripper is added, so it first appears already
                // seated on the flange. The fields are set only if both steps succeed.
                gripperVisual.Location = finalPosition;
                this.VisualizerContext.VisualizerProperties.Scene.AddVisualObject(gripperVisual);

                this.defaultGripper = gripperVisual;
                this.defaultGripperResource = gripperResource;
            }
            catch (Exception ex)
            {
                this.logSource.Log(ex);
            }
        }

        /// <summary>
        /// Removes the default robot.
        /// </summary>
        private void RemoveDefaultRobot()
        {
            RalveniaRobotBase ralveniaRobotBase = this.defaultRobot;
            if (ralveniaRobotBase != null)
            {
                // defaultRobot is not cleared here, so DefaultRobot still returns the removed
                // object until AddDefaultRobot replaces it.
                this.VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(ralveniaRobotBase);
            }
        }

        /// <summary>
        /// Removes the default gripper.
        /// </summary>
        private void RemoveDefaultGripper()
        {
            VisualObjectBase gripperVisual = this.defaultGripper;
            if (gripperVisual != null)
            {
                // defaultGripper is cleared, so CheckGripperConfiguration can add a new gripper
                // once a gripper resource is available again.
                this.VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(gripperVisual);
                this.defaultGripper = null;
                this.defaultGripperResource = null;
            }
        }

        /// <summary>
        /// Updates the robot GPL position.
        /// </summary>
        private void UpdateRobotGplPosition()
        {
            RalveniaRobotBase ralveniaRobotBase = this.defaultRobot;
            if (ralveniaRobotBase == null)
            {
                return;
            }

            try
            {
                GplJointPosition position = this.defaultRobotDescriptorContext.RobotPosition;
                ralveniaRobotBase.JointPositions = position.ToArray();
            }
            catch (Exception ex)
            {
                this.logSource.Log(ex);
            }
        }

        /// <summary>
        /// Updates the gripper position.
        /// </summary>
        private void UpdateGripperPosition()
        {
            RalveniaRobotBase ralveniaRobotBase = this.defaultRobot;
            IHasFlange hasFlange = ralveniaRobotBase as IHasFlange;

            VisualObjectBase gripperVisual = this.defaultGripper;
            VisualResource gripperResource = this.defaultGripperResource;

            // A null robot does not stop this method here; it depends on CalculateGripperPosition
            // returning false in that case.
            if ((ralveniaRobotBase != null && hasFlange == null) ||
                gripperVisual == null || gripperResource == null)
            {
                return;
            }

            if (!VisualizerUtils.CalculateGripperPosition(ralveniaRobotBase, gripperResource, out GplTransform finalPosition))
            {
                return;
            }

            try
            {
                gripperVisual.Location = finalPosition;
            }
            catch (Exception ex)
            {
                this.logSource.Log(ex);
            }
        }

        /// <summary>
        /// Updates the active context (Event driven).
        /// </summary>
        public void UpdateActiveContext()
        {
            IRobotDescriptorContext activeContext = this.activeContext;
            // With no active display, useDescriptorContext is false and the default context is
            // left unchanged.
            bool useDescriptorContext = this.VisualizerContext.ActiveDisplay?.UseDescriptorContext ?? false;

            if (activeContext != null && useDescriptorContext)
            {
                this.defaultRobotDescriptorContext.Update(activeContext);
            }
        }

        /// <summary>
        /// Checks the gripper configuration in case of it being updated.
        /// </summary>
        private void CheckGripperConfiguration()
        {
            if (this.defaultRobot == null)
            {
                return;
            }

            string identifier = this.defaultRobotDescriptorContext.CustomGripperResourceIdentifier;

            // A gripper is added only when one is missing and a custom gripper identifier is set;
            // an empty identifier means no gripper is wanted.
            if (this.defaultGripper == null)
            {
                if (!string.IsNullOrEmpty(identifier))
                {
                    this.AddDefaultGripper();
                }
            }
            else
            {
                // Gripper exists, remove it if its resource is no longer available
                bool resourceAvailable = this.visualResourceManager.AvailableResources.Any(r => r.Identifier == identifier);
                if (!resourceAvailable)
                {
                    this.RemoveDefaultGripper();
                }
            }
        }

        /// <summary>
        /// Check the active display to see whether to add to default robot descriptor context.
        /// </summary>
        private void CheckActiveDisplay()
        {
            IRobotDescriptorContext robotDescriptorContext = this.VisualizerContext.ActiveDisplay?.RobotDescriptorContext;
            bool useDescriptorContext = this.VisualizerContext.ActiveDisplay?.UseDescriptorContext ?? false;

            // Not the same active context
            if (this.activeContext != robotDescriptorContext)
            {
                // The handler is taken off the old context before the new one is stored, so a
                // replaced display can no longer push updates into the default context.
                if (this.activeContext != null)
                {
                    this.activeContext.DescriptorChanged -= this.ActiveContext_DescriptorChanged;
                }

                if (robotDescriptorContext != null)
                {
                    // Even when the values are not copied over, the handler is still attached, so
                    // descriptor changes are followed and UpdateActiveContext checks the flag
                    // again each time.
                    if (useDescriptorContext)
                    {
                        // Update the visualizer's default descriptor context with the active context's property values
                        this.defaultRobotDescriptorContext.Update(robotDescriptorContext);
                    }

                    robotDescriptorContext.DescriptorChanged += this.ActiveContext_DescriptorChanged;
                }

                this.activeContext = robotDescriptorContext;
            }
        }

        /// <summary>
        /// Updates the robot descriptors in ConnectionManager.
        /// </summary>
        private void UpdateOnlineDescriptor()
        {
            // Only the first descriptor the controller reports is used; an empty list leaves the
            // default context unchanged.
            RobotDescriptor robotDescriptor = this.connectionManager.RobotDescriptors.FirstOrDefault();
            if (robotDescriptor == null)
            {
                return;
            }

            // The controller's descriptor is applied before the comparison, so the default robot
            // follows the connected controller even when a warning is raised.
            this.defaultRobotDescriptorContext.RobotDescriptor = robotDescriptor;

            // Check for descriptor incompatibility
            RobotDescriptor currentDescriptor = this.activeContext?.RobotDescriptor;
            // The warning is raised only when a context is active and its descriptor is not
            // equivalent; with no active context, nothing is compared.
            if (currentDescriptor != null && !RobotDescriptor.IsEquivalent(currentDescriptor, robotDescriptor))
            {
                this.OnIncompatibleDescriptorDetected();
            }
        }

        /// <summary>
        /// Generates a visual object for the given descriptor context.
        /// </summary>
        /// <param name="descriptorContext">Descriptor context that specifies what to create.</param>
        /// <returns>Visual object; otherwise, null.</returns>
        private RalveniaRobotBase GenerateVisualObjectForDescriptor(IRobotDescriptorContext descriptorContext)
        {
            return VisualizerUtils.GenerateVisualObjectForDescriptor(this.kinematicService, this.visualResourceManager, descriptorContext);
        }

        /// <summary>
        /// Raises the event to raise on incompatible descriptor detected.
        /// </summary>
        private void OnIncompatibleDescriptorDetected()
        {
            this.IncompatibleDescriptorDetected?.Invoke();
        }

        /// <summary>
        /// Event handler for connection manager property changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void ConnectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Descriptor updates are ignored while disconnected, so the default robot keeps its
            // last descriptor.
            if (e.PropertyName == nameof(this.connectionManager.RobotDescriptors) && this.connectionManager.IsConnected)
            {
                // Must use BeginInvoke here as a direct call to Visualizer will throw a deadlock exception
                // do to the fact that even though Visualizer is not the owner thread, a call to Invoke is
                // waiting a result from Visualizer, creating the deadlock
                this.BeginInvoke(new Action(() =>
                {
                    this.UpdateOnlineDescriptor();
                }), true);
            }
        }

        /// <summary>
        /// Event handler for default robot descriptor context property changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void DefaultRobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.defaultRobotDescriptorContext.RobotPosition))
            {
                // The robot's joints are updated before the gripper, because the gripper position
                // is calculated from the robot's new pose.
                this.UpdateRobotGplPosition();
                this.UpdateGripperPosition();
            }
        }

        /// <summary>
        /// Event handle for default robot descriptor context descriptor changing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void DefaultRobotDescriptorContext_DescriptorChanging(object sender, EventArgs e)
        {
            // The old robot and gripper are taken out while the old descriptor still applies, so
            // the Changed handler can add their replacements without duplicates.
            this.RemoveDefaultRobot();
            this.RemoveDefaultGripper();
        }

        /// <summary>
        /// Event handle for default robot descriptor context descriptor changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void DefaultRobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            this.AddDefaultRobot();
            this.AddDefaultGripper();
        }

        /// <summary>
        /// Event handler for visual resource manager property changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void VisualResourceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckGripperConfiguration();
        }

        /// <summary>
        /// Event handler for visualizer context property changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void VisualizerContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.VisualizerContext.ActiveDisplay))
            {
                this.CheckActiveDisplay();
            }
        }

        /// <summary>
        /// Event handler for active context descriptor changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void ActiveContext_DescriptorChanged(object sender, EventArgs e)
        {
            this.UpdateActiveContext();
        }

        /// <summary>
        /// Dispose of the given object (and possibly managed objects).
        /// </summary>
        /// <param name="disposing">Whether or not to perform dispose of managed objects.</param>
        protected override void Dispose(bool disposing)
        {
            this.connectionManager.PropertyChanged -= this.ConnectionManager_PropertyChanged;

            this.defaultRobotDescriptorContext.PropertyChanged -= this.DefaultRobotDescriptorContext_PropertyChanged;
            this.defaultRobotDescriptorContext.DescriptorChanged -= this.DefaultRobotDescriptorContext_DescriptorChanged;
            this.defaultRobotDescriptorContext.DescriptorChanging -= this.DefaultRobotDescriptorContext_DescriptorChanging;

            this.visualResourceManager.PropertyChanged -= this.VisualResourceManager_PropertyChanged;
            this.VisualizerContext.PropertyChanged -= this.VisualizerContext_PropertyChanged;

            if (this.activeContext != null)
            {
                // The reference is cleared along with the handler, so CheckActiveDisplay or
                // UpdateDisplay called after disposal sees no active context.
                this.activeContext.DescriptorChanged -= this.ActiveContext_DescriptorChanged;
                this.activeContext = null;
            }

            this.RemoveDefaultRobot();
            this.RemoveDefaultGripper();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Update the display by checking for a controller.
        /// </summary>
        public void UpdateDisplay()
        {
            // Clearing activeContext first makes CheckActiveDisplay treat the current display as
            // new, so it subscribes again and reapplies the display's descriptor context.
            if (this.activeContext != null)
            {
                this.activeContext.DescriptorChanged -= this.ActiveContext_DescriptorChanged;
                this.activeContext = null;
            }

            this.CheckActiveDisplay();
        }
    }
 }
