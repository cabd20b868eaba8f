/*
 * Toggles display of the default robot's work volume in the visualizer scene.
 * workVolumeVisualObject records the object actually added, so removal targets that object even if
 * the default robot's volume changed since. Turning the toggle on removes any earlier volume, adds
 * the current one and moves it to the robot origin; turning it off removes it. Handlers attached
 * in the constructor keep the volume at the robot origin when RobotPosition changes, and remove it
 * and reset the toggle when the descriptor is about to change.
 */
using System;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Shows work volume for the current robot
    /// </summary>
    public class ShowWorkVolumeCommand : VisualizerToggleCommandBase
    {
        #region Private Fields

        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IDefaultRobotVisualizerManager defaultRobotVisualizerManager;
        /// <summary>
        /// Null whenever no volume is shown.
        /// </summary>
        private WavefrontVisualObject workVolumeVisualObject;

        #endregion

        #region Construction

        public ShowWorkVolumeCommand(Ralvenia.Common.Core.Logging.ILogService logService, Ralvenia.Common.Core.Language.ILanguageService languageService, IVisualizerService visualizerService, IRobotDescriptorContext robotDescriptorContext, IDefaultRobotVisualizerManager defaultRobotVisualizerManager)
            : base(logService, languageService, visualizerService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.defaultRobotVisualizerManager = defaultRobotVisualizerManager;

            ImageName = "iconshock/visualizer_show_volume.png";
            Description = Translate("CALVOBEX_VisualizerControl_ShowWorkVolume");
            ShortName = Translate("CALVOBEX_VisualizerControl_ShowWorkVolume_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");

            // These handlers keep the shown volume in step with the current robot.
            this.robotDescriptorContext.DescriptorChanging += RobotDescriptorContext_DescriptorChanging;
            this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
        }

        #endregion

        #region Protected Methods

        protected override void OnCheckAvailability()
        {
            var robotBase = defaultRobotVisualizerManager.DefaultRobot;
            // Available only when a default robot exists and has a work volume.
            IsAvailable = robotBase?.WorkVolume != null;
        }

        protected override void OnExecute()
        {
            // The state is flipped first, and the branch follows the new value.
            ToggleState = !ToggleState;
            if (ToggleState)
            {
                // Removing first prevents a second copy from being added while one is still shown.
                RemoveWorkVolume();
                AddWorkVolume();
                UpdateWorkVolumePosition();
            }
            else
            {
                RemoveWorkVolume();
            }
        }

        #endregion

        #region Private Methods

        private void AddWorkVolume()
        {
            var volume = defaultRobotVisualizerManager.DefaultRobot?.WorkVolume;
            if (volume != null)
            {
                VisualizerService.Scene.AddVisualObject(volume);
            }
            // Stored even when null, so later remove and update calls do nothing.
            workVolumeVisualObject = volume;
        }

        private void RemoveWorkVolume()
        {
            var volume = workVolumeVisualObject;
            if (volume != null)
            {
                VisualizerService.Scene.RemoveVisualObject(volume);
            }
            workVolumeVisualObject = null;
        }

        private void UpdateWorkVolumePosition()
        {
            var visualObject = workVolumeVisualObject;
            if (visualObject == null)
            {
                return;
            }

            // Update position
            var robot = defaultRobotVisualizerManager.DefaultRobot;
            // Places the volume at the current default robot's RobotOrigin.
            visualObject.Location = robot.RobotOrigin;
        }

        #endregion

        #region Event Handlers

        private void RobotDescriptorContext_DescriptorChanging(object sender, EventArgs e)
        {
            // Removes the volume and resets the toggle before the descriptor changes, so the user
            // must enable it again for the new robot.
            RemoveWorkVolume();
            ToggleState = false;
        }

        private void RobotDescriptorContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only RobotPosition changes move the volume; other property changes are ignored.
            if (e.PropertyName == nameof(robotDescriptorContext.RobotPosition))
            {
                UpdateWorkVolumePosition();
            }
        }

        #endregion
    }
}
