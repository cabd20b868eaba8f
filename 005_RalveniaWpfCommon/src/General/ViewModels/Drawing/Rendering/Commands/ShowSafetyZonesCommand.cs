/*
 * Toggle command that shows the robot controller's safety zones in the visualizer scene. Turning
 * it on clears any previous zone visuals and starts a ReadSafetyZonesCommand, whose callback
 * passes the results to the dispatcher, builds a visual object for each zone, and adds them to the
 * scene and to a tracked list. Turning it off, or losing the connection, removes every tracked
 * visual. The tracked list is locked on each access, so removal and the read callback see a
 * consistent list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Processes.Robot.SafetyZones;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class ShowSafetyZonesCommand : VisualizerToggleCommandBase
    {
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly GplContext gplContext;
        private readonly object lockObject;
        /// <summary>
        /// Holds exactly the visuals this command added to the scene, so removal never touches
        /// other scene objects.
        /// </summary>
        private readonly List<VisualObjectBase> safetyZoneVisuals;
        private readonly ReadSafetyZonesCommand readSafetyZoneCommands;


        public ShowSafetyZonesCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext,
            IKinematicService kinematicService, IRobotDescriptorContext robotDescriptorContext, GplContext gplContext)
                : base(logService, languageService, visualizerContext)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.gplContext = gplContext;

            ImageName = @"safetyzone.ico";
            Description = Translate("CALVOBEX_VisualizerControl_ShowSafetyZones");
            ShortName = Translate("CALVOBEX_VisualizerControl_ShowSafetyZones_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");
            
            lockObject = new object();
            safetyZoneVisuals = new List<VisualObjectBase>();
            // Created once and reused for every toggle-on, delivering its results through
            // OnSafetyZonesRead.
            readSafetyZoneCommands = new ReadSafetyZonesCommand(languageService, logService, gplContext.ControllerHelper, 1, OnSafetyZonesRead);

            gplContext.PropertyChanged += GplContext_PropertyChanged;
        }

        protected override void OnCheckAvailability()
        {
            IsAvailable = gplContext.IsConnected && gplContext.SafetyZoneSupport;
        }

        protected override void OnExecute()
        {
            ToggleState = !ToggleState;
            if (ToggleState)
            {
                // Zones are cleared before a new read so that repeated toggling does not stack
                // duplicate visuals.
                RemoveZones();
                readSafetyZoneCommands.Execute(null);
            }
            else
            {
                RemoveZones();
            }
        }

        private void OnSafetyZonesRead(SafetyZoneItem[] safetyZones)
        {
            // Scene changes go through the application dispatcher, whichever thread the read
            // command calls back on.
            Action action = () => AddZones(safetyZones);
            Application.Current.Dispatcher.SafeInvoke(action);
        }

        private void AddZones(SafetyZoneItem[] safetyZones)
        {
            // Zones for which CreateVisualObject returns null are skipped. The rest are added to
            // the scene one by one and then appended to the tracked list in a single locked step
            // at the end.
            List<VisualObjectBase> tempVisuals = new List<VisualObjectBase>();

            foreach (SafetyZoneItem safetyZone in safetyZones)
            {
                VisualObjectBase visualObject = VisualizerUtils.CreateVisualObject(kinematicService, robotDescriptorContext.RobotDescriptor, safetyZone);

                if (visualObject != null)
                {
                    tempVisuals.Add(visualObject);
                    VisualizerContext.VisualizerProperties.Scene.AddVisualObject(visualObject);
                }
            }

            lock (lockObject)
            {
                safetyZoneVisuals.AddRange(tempVisuals);
            }
        }

        private void RemoveZones()
        {
            VisualObjectBase[] visualObjects;

            // The list is copied and emptied inside the lock, then the scene is updated outside
            // it, so the lock is held only briefly.
            lock (lockObject)
            {
                visualObjects = safetyZoneVisuals.ToArray();
                safetyZoneVisuals.Clear();
            }

            foreach (VisualObjectBase visualObject in visualObjects)
            {
                VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(visualObject);
            }
        }

        private void GplContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the connection or to safety-zone support recheck availability. A
            // disconnect also removes the zones and turns the toggle off, while losing the support
            // flag alone leaves any shown zones in place.
            if (e.PropertyName == nameof(GplContext.IsConnected) || e.PropertyName == nameof(GplContext.SafetyZoneSupport))
            {
                OnCheckAvailability();

                if (!gplContext.IsConnected)
                {
                    RemoveZones();
                    ToggleState = false;
                }
            }
        }
    }
}
