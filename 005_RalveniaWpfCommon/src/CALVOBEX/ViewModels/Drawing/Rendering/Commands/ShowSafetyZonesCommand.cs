/*
 * Toggles the display of the controller's safety zones in the visualizer. Turning the toggle on
 * clears any drawn zones and starts a read through ReadSafetyZonesCommand. The read's callback
 * switches to the UI dispatcher, turns each zone into a scene visual and records it. A lock guards
 * the list of drawn visuals, shared by AddZones and RemoveZones. The command is available only
 * while the context is connected and supports safety zones. A disconnect removes the zones and
 * resets the toggle.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Processes.Robot.SafetyZones;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class ShowSafetyZonesCommand : VisualizerToggleCommandBase
    {
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly GplContext gplContext;
        /// <summary>
        /// Guards safetyZoneVisuals. Only the copy into or out of the list happens under the lock;
        /// scene changes happen outside it.
        /// </summary>
        private readonly object lockObject;
        private readonly List<VisualObjectBase> safetyZoneVisuals;
        /// <summary>
        /// The read command calls OnSafetyZonesRead with the zones it reads.
        /// </summary>
        private readonly ReadSafetyZonesCommand readSafetyZoneCommands;

        public ShowSafetyZonesCommand(ILogService logService, ILanguageService languageService,
            IVisualizerService visualizerService,
            IKinematicService kinematicService,
            IRobotDescriptorContext robotDescriptorContext,
            GplContext gplContext) : base(logService, languageService, visualizerService)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.gplContext = gplContext;

            //Command image
            this.ImageName = "safetyzone.ico";

            //Description
            this.Description = Translate("CALVOBEX_VisualizerControl_ShowSafetyZones");

            //Short name
            this.ShortName = Translate("CALVOBEX_VisualizerControl_ShowSafetyZones_ShortName");

            //Category
            this.Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");

            //Lock object
            this.lockObject = new object();

            //Safety zone visuals
            this.safetyZoneVisuals = new List<VisualObjectBase>();

            //Read safety zones command
            this.readSafetyZoneCommands = new ReadSafetyZonesCommand(languageService, logService, gplContext.ControllerHelper, 1, OnSafetyZonesRead);

            //Event handling
            this.gplContext.PropertyChanged += GplContext_PropertyChanged;

        }

        protected override void OnCheckAvailability()
        {
            this.IsAvailable = this.gplContext.IsConnected && this.gplContext.SafetyZoneSupport;
        }

        protected override void OnExecute()
        {
            // The flag is flipped first, so the check below sees the new state.
            this.ToggleState = !this.ToggleState;

            if (this.ToggleState)
            {
                //Erase current and execute a new read
                this.RemoveZones();
                this.readSafetyZoneCommands.Execute(null);
            }
            else
            {
                this.RemoveZones();
            }
        }

        private void OnSafetyZonesRead(SafetyZoneItem[] safetyZones)
        {
            //Add zones to the visualizer
            Action action = () => this.AddZones(safetyZones);
            // Scene objects are created and added on the UI dispatcher, whichever thread delivers
            // the read result.
            Application.Current.Dispatcher.Invoke(action);

        }

        private void AddZones(SafetyZoneItem[] safetyZones)
        {
            var descriptor = this.robotDescriptorContext.RobotDescriptor;
            var addedVisuals = new List<VisualObjectBase>();

            foreach (var safetyZone in safetyZones)
            {
                // Zones for which no visual can be created (null) are skipped. Those zones are
                // neither drawn nor tracked.
                var visual = VisualizerUtils.CreateVisualObject(this.kinematicService, descriptor, safetyZone);

                if (visual != null)
                {
                    addedVisuals.Add(visual);
                    this.VisualizerService.Scene.AddVisualObject(visual);
                }

            }

            // Visuals are recorded only after they are in the scene, so RemoveZones can take them
            // out later.
            lock (lockObject)
            {
                this.safetyZoneVisuals.AddRange(addedVisuals);
            }

        }

        private void RemoveZones()
        {
            VisualObjectBase[] removedVisuals;

            // Copies and clears under the lock, then removes the copied visuals from the scene
            // outside it.
            lock (lockObject)
            {
                removedVisuals = this.safetyZoneVisuals.ToArray();
                this.safetyZoneVisuals.Clear();
            }

            foreach (var visual in removedVisuals)
            {
                this.VisualizerService.Scene.RemoveVisualObject(visual);
            }
        }

        private void GplContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GplContext.IsConnected) || e.PropertyName == nameof(GplContext.SafetyZoneSupport))
            {
                this.OnCheckAvailability();

                // Losing the connection hides the zones and resets the toggle. Losing only
                // SafetyZoneSupport just refreshes availability.
                if (!gplContext.IsConnected)
                {
                    RemoveZones();
                    this.ToggleState = false;
                }

            }

        }


    }
}
