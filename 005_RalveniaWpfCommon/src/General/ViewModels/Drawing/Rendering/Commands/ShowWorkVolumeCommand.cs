/*
 * Toggle command that shows the default robot's work volume mesh in the visualizer scene and keeps
 * it at the robot's origin. The shown object is remembered in a field so that toggling off, a
 * robot descriptor change or a new toggle-on can remove exactly that object. Position changes
 * reported by the robot descriptor context move the shown volume to the current robot origin.
 */
using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using System;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class ShowWorkVolumeCommand : VisualizerToggleCommandBase
    {
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager;
        /// <summary>
        /// Null whenever no work volume is in the scene; otherwise it holds the object that was
        /// added and must later be removed.
        /// </summary>
        private WavefrontVisualObject workVolumeVisualObject;


        public ShowWorkVolumeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext,
                IRobotDescriptorContext robotDescriptorContext, IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager)
            : base(logService, languageService, visualizerContext)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.defaultRobotVisualizerManager = defaultRobotVisualizerManager;

            ImageName = @"iconshock/visualizer_show_volume.png";
            Description = Translate("CALVOBEX_VisualizerControl_ShowWorkVolume");
			ShortName = Translate("CALVOBEX_VisualizerControl_ShowWorkVolume_ShortName");
			Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");

            this.robotDescriptorContext.DescriptorChanging += RobotDescriptorContext_DescriptorChanging;
			this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
        }

        protected override void OnCheckAvailability()
        {
            var defaultRobot = defaultRobotVisualizerManager.DefaultRobot;
            this.IsAvailable = (defaultRobot != null) && (defaultRobot.WorkVolume != null);
        }

        protected override void OnExecute()
        {
            ToggleState = !ToggleState;
            if (ToggleState)
            {
                // The old volume is removed first because the default robot may now provide a
                // different object; the new one is then added and placed at the robot origin.
                RemoveWorkVolume();
                AddWorkVolume();
                UpdateWorkVolumePosition();
            }
            else
            {
                RemoveWorkVolume();
            }
        }

        private void AddWorkVolume()
        {
            var defaultRobot = defaultRobotVisualizerManager.DefaultRobot;
            var newWorkVolume = defaultRobot?.WorkVolume;
            if (newWorkVolume != null)
            {
                VisualizerContext.VisualizerProperties.Scene.AddVisualObject(newWorkVolume);
            }
            // Assigned even when null, so a robot without a work volume leaves the field empty and
            // later position updates do nothing.
            workVolumeVisualObject = newWorkVolume;
        }

        private void RemoveWorkVolume()
        {
            WavefrontVisualObject oldWorkVolume = workVolumeVisualObject;
            if (oldWorkVolume != null)
            {
                VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(oldWorkVolume);
            }
            workVolumeVisualObject = null;
        }

		private void UpdateWorkVolumePosition()
		{
			// The field is read into a local once, so the null check and the update use the same
			// object.
			WavefrontVisualObject wavefrontVisualObject = this.workVolumeVisualObject;
			if (wavefrontVisualObject == null) { return; }
			var robot = defaultRobotVisualizerManager.DefaultRobot;
			wavefrontVisualObject.Location = robot.RobotOrigin;
		}

        /// <summary>
        /// Before the descriptor changes, the volume is removed and the toggle reset, so a volume
        /// belonging to the previous robot does not stay in the scene.
        /// </summary>
        private void RobotDescriptorContext_DescriptorChanging(object sender, EventArgs e)
        {
            RemoveWorkVolume();
            ToggleState = false;
        }

		private void RobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(robotDescriptorContext.RobotPosition))
			{
				UpdateWorkVolumePosition();
			}
		}
    }
}
