/*
 * Keeps one robot model, and a gripper model mounted on its flange, in the visualizer scene in
 * step with a robot descriptor context. The constructor subscribes to events from the descriptor
 * context, the connection manager and the virtual display manager, then builds the robot and
 * gripper. A descriptor change tears both down and rebuilds them, a position change moves the
 * joints and then the gripper, and a change on the display manager adds or drops the gripper.
 * Robot and gripper are built and placed through VisualizerUtils. Dispose detaches all handlers
 * before removing both objects from the scene.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers 
{
    public class DefaultRobotVisualizerManager : VisualizerManagerBase, IDefaultRobotVisualizerManager 
    {
        #region Members

        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext defaultRobotDescriptorContext;
        private readonly ConnectionManager connectionManager;
        private readonly VirtualDisplayManager virtualDisplayManager;
        private readonly object lockObject;
        /// <summary>
        /// Null when the descriptor is missing or unsupported, or when no robot class matches it;
        /// every method that uses it checks for null first.
        /// </summary>
        private RalveniaRobotBase defaultRobot;
        private Ralvenia.Common.Core.Drawing.VisualObjectBase defaultGripper;
        /// <summary>
        /// Resource the gripper visual was built from, kept so UpdateGripperPosition can apply its
        /// Offset to a new flange pose; it is set and cleared together with defaultGripper.
        /// </summary>
        private VirtualResource defaultGripperResource;

        #endregion

        public RalveniaRobotBase DefaultRobot => defaultRobot;

        public DefaultRobotVisualizerManager(ILogService logService, 
                                           IKinematicService kinematicService, 
                                           IRobotDescriptorContext robotDescriptorContext,
                                           VisualizerContext visualizerContext, 
                                           ConnectionManager connectionManager, 
                                           VirtualDisplayManager virtualDisplayManager) 
            : base(visualizerContext) 
        {
            this.logService = logService;
            logSource = logService.GetLogSource(nameof(DefaultRobotVisualizerManager));
            this.kinematicService = kinematicService;
            defaultRobotDescriptorContext = robotDescriptorContext;
            this.connectionManager = connectionManager;
            this.virtualDisplayManager = virtualDisplayManager;

            // Register event handlers
            this.connectionManager.PropertyChanged += ConnectionManager_PropertyChanged;
            defaultRobotDescriptorContext.PropertyChanged += DefaultRobotDescriptorContext_PropertyChanged;
            defaultRobotDescriptorContext.DescriptorChanged += DefaultRobotDescriptorContext_DescriptorChanged;
            defaultRobotDescriptorContext.DescriptorChanging += DefaultRobotDescriptorContext_DescriptorChanging;
            this.virtualDisplayManager.PropertyChanged += VirtualDisplayManager_PropertyChanged;

            // The robot must be added first because AddDefaultGripper returns early while
            // defaultRobot is null.
            AddDefaultRobot();
            AddDefaultGripper();
        }

        private void AddDefaultRobot() 
        {
            RalveniaRobotBase robot = GenerateVisualObjectForDescriptor(defaultRobotDescriptorContext);
            if (robot != null) 
            {
                // Joints are seeded from the context's current position before the robot enters
                // the scene, so it is drawn at that position from the start.
                robot.JointPositions = defaultRobotDescriptorContext.RobotPosition.ToArray();
                VisualizerContext.VisualizerService.Scene.AddVisualObject(robot);
                // Only a successfully generated robot is stored; when generation returns null the
                // field is left untouched.
                defaultRobot = robot;
            }
        }

        private void AddDefaultGripper() 
        {
            // Only a robot exposing a flange can carry a gripper; CalculateGripperPosition repeats
            // this check.
            if (defaultRobot is null || !(defaultRobot is IHasFlange)) 
            {
                return;
            }

            // Fails when no available resource matches this robot type's configured gripper
            // identifier, or when that resource's file cannot be found.
            if (!VisualizerUtils.GenerateGripperVisual(defaultRobotDescriptorContext, defaultRobot, 
                                                     virtualDisplayManager, out var visualObject, 
                                                     out var cadResource)) 
            {
                return;
            }

            if (!VisualizerUtils.CalculateGripperPosition(defaultRobot, cadResource, 
                                                        out GplTransform gripperPosition)) 
            {
                return;
            }

            // Both gripper fields are assigned only after the scene accepts the visual, so if an
            // exception is thrown they keep their previous values and the visual is not tracked.
            try 
            {
                visualObject.Location = gripperPosition;
                VisualizerContext.VisualizerService.Scene.AddVisualObject(visualObject);

                defaultGripper = visualObject;
                defaultGripperResource = cadResource;
            } 
            catch (Exception ex) 
            {
                logSource.Log(ex);
            }
        }

        private void RemoveDefaultRobot() 
        {
            if (defaultRobot != null) 
            {
                VisualizerContext.VisualizerService.Scene.RemoveVisualObject(defaultRobot);
                defaultRobot = null;
            }
        }

        private void RemoveDefaultGripper() 
        {
            if (defaultGripper != null) 
            {
                VisualizerContext.VisualizerService.Scene.RemoveVisualObject(defaultGripper);
                defaultGripper = null;
                defaultGripperResource = null;
            }
        }

        /// <summary>
        /// Copies the context's joint position onto the robot model; exceptions are logged rather
        /// than rethrown, so the event handler that calls this does not fail on a bad position.
        /// </summary>
        private void UpdateRobotGplPosition() 
        {
            if (defaultRobot is null) 
            {
                return;
            }

            try 
            {
                GplJointPosition jointPos = defaultRobotDescriptorContext.RobotPosition;
                defaultRobot.JointPositions = jointPos.ToArray();
            } 
            catch (Exception ex) 
            {
                logSource.Log(ex);
            }
        }

        private void UpdateGripperPosition() 
        {
            // All four must be present, because defaultGripperResource supplies the offset that is
            // combined with the flange pose.
            if (defaultRobot is null || !(defaultRobot is IHasFlange) || defaultGripper is null || defaultGripperResource is null) 
            {
                return;
            }

            if (!VisualizerUtils.CalculateGripperPosition(defaultRobot, defaultGripperResource, 
                                                        out GplTransform gripperPosition)) 
            {
                return;
            }

            try 
            {
                defaultGripper.Location = gripperPosition;
            } 
            catch (Exception ex) 
            {
                logSource.Log(ex);
            }
        }

        /// <summary>
        /// Brings the gripper in line with the current resource list. If no gripper is shown and an
        /// identifier is configured, it tries to add one. If a gripper is shown but no available
        /// resource has the configured identifier, it is removed. For example, deleting the
        /// gripper's resource from AvailableResources removes the visual on the next display
        /// manager property change.
        /// </summary>
        private void CheckGripperConfiguration() 
        {
            RalveniaRobotBase robot = defaultRobot;
            if (robot is null) 
            {
                return;
            }
            string identifier = defaultRobotDescriptorContext.GetCustomGripperResourceIdentifier(robot.GetType());

            if (defaultGripper is null) 
            {
                if (!string.IsNullOrEmpty(identifier)) 
                {
                    AddDefaultGripper();
                }
            } 
            else if (!virtualDisplayManager.AvailableResources.Any(r => r.Identifier == identifier)) 
            {
                RemoveDefaultGripper();
            }
        }

        /// <summary>
        /// Uses the first descriptor reported by the connection; an empty list leaves the context's
        /// descriptor as it is.
        /// </summary>
        private void UpdateOnlineDescriptor() 
        {
            RobotDescriptor onlineDescriptor = connectionManager.RobotDescriptors.FirstOrDefault();
            if (onlineDescriptor != null) 
            {
                defaultRobotDescriptorContext.RobotDescriptor = onlineDescriptor;
            }
        }

        private RalveniaRobotBase GenerateVisualObjectForDescriptor(IRobotDescriptorContext descriptorContext) 
        {
            return VisualizerUtils.GenerateVisualObjectForDescriptor(kinematicService, virtualDisplayManager, 
                                                                descriptorContext);
        }

        private void ConnectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Reacts only to RobotDescriptors changes while connected, and hands the update to the
            // base class's BeginInvoke instead of running it inline.
            if (e.PropertyName == nameof(ConnectionManager.RobotDescriptors) && connectionManager.IsConnected) 
            {
                BeginInvoke(() => UpdateOnlineDescriptor(), true);
            }
        }

        private void DefaultRobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Joints are updated before the gripper, so the gripper pose is computed from the
            // flange after the joints have moved.
            if (e.PropertyName == nameof(IRobotDescriptorContext.RobotPosition)) 
            {
                UpdateRobotGplPosition();
                UpdateGripperPosition();
            }
        }

        /// <summary>
        /// Both objects leave the scene before the descriptor changes; DescriptorChanged then
        /// rebuilds them for the new descriptor, robot first.
        /// </summary>
        private void DefaultRobotDescriptorContext_DescriptorChanging(object sender, EventArgs e) 
        {
            RemoveDefaultRobot();
            RemoveDefaultGripper();
        }

        private void DefaultRobotDescriptorContext_DescriptorChanged(object sender, EventArgs e) 
        {
            AddDefaultRobot();
            AddDefaultGripper();
        }

        private void VirtualDisplayManager_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Any property change on the display manager triggers this check, whichever property
            // changed.
            CheckGripperConfiguration();
        }

        protected override void Dispose(bool disposing) 
        {
            // Handlers are detached before the objects are removed, so no later event can add or
            // move them during teardown.
            connectionManager.PropertyChanged -= ConnectionManager_PropertyChanged;
            defaultRobotDescriptorContext.PropertyChanged -= DefaultRobotDescriptorContext_PropertyChanged;
            defaultRobotDescriptorContext.DescriptorChanged -= DefaultRobotDescriptorContext_DescriptorChanged;
            defaultRobotDescriptorContext.DescriptorChanging -= DefaultRobotDescriptorContext_DescriptorChanging;
            virtualDisplayManager.PropertyChanged -= VirtualDisplayManager_PropertyChanged;

            RemoveDefaultRobot();
            RemoveDefaultGripper();

            base.Dispose(disposing);
        }
    }
}
