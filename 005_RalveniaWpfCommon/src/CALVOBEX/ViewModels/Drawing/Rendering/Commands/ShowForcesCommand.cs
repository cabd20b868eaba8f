/*
 * Toggles a live display of controller force data in the visualizer scene. Executing flips
 * ToggleState; while it is on, a BackgroundMonitor with an Interval of 250 calls
 * OnBackgroundProcess, which reads forces and queues an update through BeginInvoke that replaces
 * the previous force visuals with new ones. forceVisuals, guarded by lockObject, records which
 * scene objects this command added so they can be removed later. Connection-state and ForceSupport
 * changes recheck availability; losing either one stops polling, clears the visuals and resets the
 * toggle.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class ShowForcesCommand : VisualizerToggleCommandBase
    {
        private readonly ControllerHelper controllerHelper;
        private readonly ConnectionManager connectionManager;
        /// <summary>
        /// Guards forceVisuals only. Scene add and remove calls are made outside the lock.
        /// </summary>
        private readonly object lockObject;
        private readonly List<VisualObjectBase> forceVisuals;
        private readonly BackgroundMonitor backgroundMonitor;

        /// <summary>
        /// Raised with true before polling starts and with false after forces are removed when the
        /// user toggles. The connection-loss path in OnConnectionUpdated does not raise it.
        /// </summary>
        public Action<bool> ForceDisplayChanged { get; set; }

        public ShowForcesCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService, ControllerHelper controllerHelper,
            ConnectionManager connectionManager)
            : base(logService, languageService, visualizerService)
        {
            this.controllerHelper = controllerHelper;
            this.connectionManager = connectionManager;

            ImageName = "iconshock/forcedata.png";
            Description = Translate("CALVOBEX_VisualizerControl_ShowForces");
            ShortName = Translate("CALVOBEX_VisualizerControl_ShowForces_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");
            lockObject = new object();
            forceVisuals = new List<VisualObjectBase>();
            backgroundMonitor = new BackgroundMonitor(logService, OnBackgroundProcess);
            backgroundMonitor.Interval = 250;
            // Both subscriptions route through BeginInvoke into OnConnectionUpdated, so the reset
            // runs on the same dispatch path as force updates.
            this.connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;
            connectionManager.PropertyChanged += ConnectionManager_PropertyChanged;
        }

        protected override void OnCheckAvailability()
        {
            // Available only while connected and while the connection reports force support. This
            // is rechecked on every connection or ForceSupport change.
            IsAvailable = connectionManager.IsConnected && connectionManager.ForceSupport;
        }

        protected override void OnExecute()
        {
            ToggleState = !ToggleState;
            if (ToggleState)
            {
                ForceDisplayChanged?.Invoke(true);
                backgroundMonitor.Start();
            }
            else
            {
                // An update queued before Stop may still run later, but the ToggleState check in
                // OnBackgroundProcess stops it from re-adding forces.
                RemoveForces();
                ForceDisplayChanged?.Invoke(false);
                backgroundMonitor.Stop();
            }
        }

        private void UpdateForces(ForceData[] forces)
        {
            // Each poll fully replaces the previous result rather than merging with it, so an
            // empty array leaves no force visuals in the scene.
            RemoveForces();
            AddForces(forces);
        }

        private void AddForces(ForceData[] forceData)
        {
            List<VisualObjectBase> newForceVisuals = new List<VisualObjectBase>();
            foreach (ForceData forceInstance in forceData)
            {
                VisualObjectBase visualObject = VisualizerUtils.CreateVisualObject(forceInstance);
                // Force entries that yield no visual object are skipped and are not tracked for
                // later removal.
                if (visualObject != null)
                {
                    visualObject.Description = forceInstance.Label;
                    newForceVisuals.Add(visualObject);
                    VisualizerService.Scene.AddVisualObject(visualObject);
                }
            }

            // Visuals are added to the scene first and recorded afterward, so the lock is held
            // only for the list append.
            lock (lockObject)
            {
                forceVisuals.AddRange(newForceVisuals);
            }
        }

        private void RemoveForces()
        {
            VisualObjectBase[] oldForceVisuals;
            lock (lockObject)
            {
                // The list is snapshotted and cleared under the lock, then items are removed from
                // the scene outside it, so a concurrent add cannot change the list being iterated.
                oldForceVisuals = forceVisuals.ToArray();
                forceVisuals.Clear();
            }

            foreach (VisualObjectBase visualObject in oldForceVisuals)
            {
                VisualizerService.Scene.RemoveVisualObject(visualObject);
            }
        }

        private void OnConnectionUpdated()
        {
            OnCheckAvailability();
            // Losing either the connection or force support ends the display. ToggleState is
            // forced to false directly, without going through OnExecute.
            if (!connectionManager.IsConnected || !connectionManager.ForceSupport)
            {
                backgroundMonitor.Stop();
                RemoveForces();
                ToggleState = false;
            }
        }

        private void OnBackgroundProcess()
        {
            ForceData[] forceData = controllerHelper.ForceInfo.ReadForces(1);
            BeginInvoke(() =>
            {
                // Checked again at dispatch time because the toggle may have been switched off
                // between the read and this callback.
                if (ToggleState)
                {
                    UpdateForces(forceData);
                }
            }, true);
        }

        private void ConnectionManager_ConnectionStateChanged(bool isConnected)
        {
            BeginInvoke(OnConnectionUpdated, true);
        }

        private void ConnectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property notifications from the connection manager are ignored.
            if (e.PropertyName == "ForceSupport")
            {
                BeginInvoke(OnConnectionUpdated, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Switching off through OnExecute removes the scene visuals, raises
            // ForceDisplayChanged(false) and stops the monitor before the base class disposes.
            if (ToggleState)
            {
                OnExecute();
            }

            base.Dispose(disposing);
        }
    }
}
