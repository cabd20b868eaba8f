/*
 * Keeps a HelixViewport3D camera and the visualizer service's camera model in step in both
 * directions. A change on either side copies the projection, near and far planes, position, up
 * direction and look direction to the other side. Each copy first unhooks both change handlers and
 * rehooks them afterwards, so the writes it makes do not fire the opposite handler and bounce
 * back. The constructor pushes the service camera into the viewport, so the service is the initial
 * source. Dispose unhooks both handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View
{
    internal class CameraBindingHelper : NotifierBase, IDisposable
    {
        private readonly IVisualizerProperties visualizerService;
        private readonly HelixViewport3D viewport;

        public CameraBindingHelper(IVisualizerProperties visualizerService, HelixViewport3D viewport)
        {
            this.visualizerService = visualizerService;
            this.viewport = viewport;

            // Handlers are attached before the first copy; UpdateViewport detaches and reattaches
            // them, leaving one subscription each.
            visualizerService.Camera.PropertyChanged += Camera_PropertyChanged;
            viewport.CameraChanged += Viewport_CameraChanged;

            UpdateViewport();
        }

        /// <summary>
        /// Calls must stay paired, false then true; two enables in a row would attach each handler
        /// twice and run every copy twice.
        /// </summary>
        private void ChangeEventMonitoring(bool enable)
        {
            if (enable)
            {
                viewport.CameraChanged += Viewport_CameraChanged;
                visualizerService.Camera.PropertyChanged += Camera_PropertyChanged;
            }
            else
            {
                viewport.CameraChanged -= Viewport_CameraChanged;
                visualizerService.Camera.PropertyChanged -= Camera_PropertyChanged;
            }
        }

        private void UpdateViewport()
        {
            // Without this, each assignment below would raise CameraChanged and call UpdateScene,
            // which would write the half-copied viewport state back into the service.
            ChangeEventMonitoring(false);

            viewport.Orthographic = visualizerService.Camera.IsOrthographic;
            viewport.Camera.NearPlaneDistance = visualizerService.Camera.NearPlaneDistance;
            viewport.Camera.FarPlaneDistance = visualizerService.Camera.FarPlaneDistance;
            viewport.Camera.Position = visualizerService.Camera.Position;
            viewport.Camera.UpDirection = visualizerService.Camera.UpDirection;
            viewport.Camera.LookDirection = visualizerService.Camera.LookDirection;

            ChangeEventMonitoring(true);
        }

        private void UpdateScene()
        {
            ChangeEventMonitoring(false);

            visualizerService.Camera.IsOrthographic = viewport.Orthographic;
            visualizerService.Camera.NearPlaneDistance = viewport.Camera.NearPlaneDistance;
            visualizerService.Camera.FarPlaneDistance = viewport.Camera.FarPlaneDistance;
            visualizerService.Camera.Position = viewport.Camera.Position;
            visualizerService.Camera.UpDirection = viewport.Camera.UpDirection;
            visualizerService.Camera.LookDirection = viewport.Camera.LookDirection;

            ChangeEventMonitoring(true);
        }

        private void Viewport_CameraChanged(object sender, RoutedEventArgs e)
        {
            UpdateScene();
        }

        private void Camera_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateViewport();
        }

        public void Dispose()
        {
            ChangeEventMonitoring(false);
        }
    }
}
