/*
 * Keeps a HelixToolkit viewport camera and the visualizer service's camera model in two-way sync.
 * The constructor subscribes to change events on both sides and then pushes the service camera
 * into the viewport once. Each handler copies all six camera settings in one direction only.
 * During the copy it detaches both subscriptions, so the writes it makes don't come back as change
 * events and start an endless ping-pong. Dispose detaches both handlers, which releases the
 * service camera's and viewport's event references to this helper.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;
using System;
using System.ComponentModel;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    internal class CameraBindingHelper : NotifierBase, IDisposable
    {
        private readonly IVisualizerService visualizerService;

        /// <summary>
        /// Control to bind camera of <see cref="visualizerService"/> and update <see cref="visualizerService"/> properties.
        /// </summary>
        private readonly HelixToolkit.Wpf.HelixViewport3D viewport;

        public CameraBindingHelper(IVisualizerService visualizerService, HelixToolkit.Wpf.HelixViewport3D viewport)
        {
            this.visualizerService = visualizerService;
            this.viewport = viewport;

            this.visualizerService.Camera.PropertyChanged += Camera_PropertyChanged;
            this.viewport.CameraChanged += Viewport_CameraChanged;

            UpdateViewport();
        }

        /// <summary>
        /// Adds or removes both handlers together. Calls must alternate, because += does not check
        /// for duplicates: enabling twice in a row would make every change run twice.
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
            // Without this, each assignment below raises viewport CameraChanged, which calls
            // UpdateScene, which writes back into the service camera and fires this method again.
            ChangeEventMonitoring(false);

            viewport.Orthographic = visualizerService.Camera.IsOrthographic;
            viewport.Camera.NearPlaneDistance = visualizerService.Camera.NearPlaneDistance;
            viewport.Camera.FarPlaneDistance = visualizerService.Camera.FarPlaneDistance;
            viewport.Camera.Position = visualizerService.Camera.Position;
            viewport.Camera.UpDirection = visualizerService.Camera.UpDirection;
            viewport.Camera.LookDirection = visualizerService.Camera.LookDirection;

            // Re-attaching here leaves exactly one subscription per event. The constructor's own
            // += calls are undone by the detach above and restored by this line.
            ChangeEventMonitoring(true);
        }

        private void UpdateScene()
        {
            // Each setter below may raise PropertyChanged on the service camera, which would
            // otherwise call UpdateViewport in the middle of this copy.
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
            // Only unsubscribes. The viewport and service camera are left with whatever values
            // they last synced.
            ChangeEventMonitoring(false);
        }
    }
}
