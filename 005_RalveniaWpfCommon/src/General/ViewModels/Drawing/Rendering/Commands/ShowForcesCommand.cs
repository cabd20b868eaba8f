/*
 * Shows force data read from a connected controller as visual objects while the toggle is on.
 * Turning it on starts a BackgroundMonitor that calls OnBackgroundProcess at Interval 250. That
 * method reads forces on the monitor's thread and queues UpdateForces through BeginInvoke, which
 * replaces all shown force visuals. forceVisuals is shared between these paths under lockObject.
 * Losing the connection or force support stops the monitor, clears the visuals and turns the
 * toggle off.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class ShowForcesCommand : VisualizerToggleCommandBase
    {
        #region Public Properties

        /// <summary>
        /// Called with true when the display is turned on and with false after the force visuals
        /// are removed.
        /// </summary>
        public Action<bool> ForceDisplayChanged { get; set; }

        #endregion

        #region Private Fields

        private readonly ControllerHelper controllerHelper;
        private readonly ConnectionManager connectionManager;
        /// <summary>
        /// Guards only the forceVisuals list; scene adds and removes happen outside the lock.
        /// </summary>
        private readonly object lockObject;
        private readonly List<VisualObjectBase> forceVisuals;
        private readonly BackgroundMonitor backgroundMonitor;

        #endregion

        #region Constructor

        public ShowForcesCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext, ControllerHelper controllerHelper, ConnectionManager connectionManager)
            : base(logService, languageService, visualizerContext)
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

            this.connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;
            this.connectionManager.PropertyChanged += ConnectionManager_PropertyChanged;
        }

        #endregion

        #region Overridden VisualizerCommandBase Methods

        protected override void OnCheckAvailability()
        {
            // Needs both a connection and force support on that connection.
            IsAvailable = connectionManager.IsConnected && connectionManager.ForceSupport;
        }

        protected override void OnExecute()
        {
            //store local state and update command state
            ToggleState = !ToggleState;

            if (ToggleState)
            {
                ForceDisplayChanged?.Invoke(true);
                //start background thread
                backgroundMonitor.Start();
            }
            else
            {
                //remove any force objects
                RemoveForces();
                ForceDisplayChanged?.Invoke(false);

                //stop background thread
                backgroundMonitor.Stop();
            }
        }

        #endregion

        #region Protected Methods

        private void UpdateForces(ForceData[] forces)
        {
            //remove old forces
            RemoveForces();

            //add new forces
            AddForces(forces);
        }

        /// <summary>
        /// Data for which CreateVisualObject returns null is skipped. Each visual is added to the
        /// scene as it is made, and all of them are recorded in forceVisuals under the lock in one
        /// step.
        /// </summary>
        private void AddForces(ForceData[] forceData)
        {
            List<VisualObjectBase> createdVisuals = new List<VisualObjectBase>();

            foreach (ForceData data in forceData)
            {
                //generate visual object
                VisualObjectBase visual = VisualizerUtils.CreateVisualObject(data);
                if (visual != null)
                {
                    //set description as label
                    visual.Description = data.Label;
                    
                    createdVisuals.Add(visual);

                    VisualizerContext.VisualizerProperties.Scene.AddVisualObject(visual);
                }
            }

            lock (lockObject)
            {
                forceVisuals.AddRange(createdVisuals);
            }
        }

        private void RemoveForces()
        {
            VisualObjectBase[] currentVisuals;
            // The list is snapshotted and cleared under the lock, then the scene objects are
            // removed outside it.
            lock (lockObject)
            {
                currentVisuals = forceVisuals.ToArray();
                forceVisuals.Clear();
            }

            foreach (VisualObjectBase visual in currentVisuals)
            {
                VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(visual);
            }
        }

        /// <summary>
        /// Rechecks availability, and if the connection or force support is gone, stops polling,
        /// clears visuals and unchecks the toggle; on an already-off command these steps find
        /// nothing to do.
        /// </summary>
        private void OnConnectionUpdated()
        {
            OnCheckAvailability();

            //ensure correct connection state
            if (!connectionManager.IsConnected || !connectionManager.ForceSupport)
            {
                backgroundMonitor.Stop();
                RemoveForces();
                ToggleState = false;
            }
        }

        private void OnBackgroundProcess()
        {
            //run in background thread
            ForceData[] forces = controllerHelper.ForceInfo.ReadForces(1);

            // The update is queued to the UI thread; the queued action checks ToggleState because
            // the command may have been turned off after the read.
            BeginInvoke(() =>
            {
                //update forces in UI thread while the command is still checked
                if (ToggleState)
                {
                    UpdateForces(forces);
                }
            }, true);
        }

        #endregion

        #region Private Methods

        private void ConnectionManager_ConnectionStateChanged(bool isConnected)
        {
            BeginInvoke(OnConnectionUpdated, true);
        }

        private void ConnectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ConnectionManager.ForceSupport):
                    BeginInvoke(OnConnectionUpdated, true);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Toggling off through OnExecute stops the monitor, removes the visuals and raises
            // ForceDisplayChanged(false) before disposal.
            if (ToggleState)
            {
                OnExecute();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
