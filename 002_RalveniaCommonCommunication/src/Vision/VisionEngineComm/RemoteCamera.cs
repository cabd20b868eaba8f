using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// A camera of the vision server: its last image, its calibration (millimetres per pixel)
    /// and the markers drawn over the image. Image coordinates scale linearly to millimetres.
    /// </summary>
    public class RemoteCamera : NotifierBase
    {
        private readonly object lockObject = new object();
        private readonly List<KeyValuePair<RemoteCameraMarkerMode, MarkerBase>> overlays = new List<KeyValuePair<RemoteCameraMarkerMode, MarkerBase>>();
        private byte[] cameraImage = new byte[0];
        private RemoteCameraMarkerMode currentMode;

        /// <summary>Raised after the image changed.</summary>
        public event EventHandler<ImageUpdatedArguments> ImageUpdated;

        public int CameraNumber { get; private set; }
        public string Name { get; private set; }
        /// <summary>The name the user gave the camera; empty when none was given.</summary>
        public string Alias { get; set; } = string.Empty;
        public int FrameWidth { get; private set; }
        public int FrameHeight { get; private set; }
        public double MMPerPixelX { get; private set; }
        public double MMPerPixelY { get; private set; }

        /// <summary>The last image as encoded by the server; empty until one arrived.</summary>
        public byte[] CameraImage
        {
            get { return this.cameraImage; }
            set { this.cameraImage = value ?? new byte[0]; this.NotifyImageUpdated(); }
        }

        /// <summary>Which markers are shown: those added for this mode.</summary>
        public RemoteCameraMarkerMode CurrentMode
        {
            get { return this.currentMode; }
            set
            {
                if (this.UpdateValue(value, ref this.currentMode, nameof(CurrentMode)))
                    this.OnPropertyChanged(nameof(Overlays));
            }
        }

        /// <summary>The markers of the current mode and the permanent ones.</summary>
        public MarkerBase[] Overlays
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.overlays.Where(o => o.Key == this.currentMode || o.Key == RemoteCameraMarkerMode.Permanent).Select(o => o.Value).ToArray();
                }
            }
        }

        public RemoteCamera(int cameraNumber, string name, int frameWidth, int frameHeight, double mmPerPixelX, double mmPerPixelY)
        {
            this.CameraNumber = cameraNumber;
            this.Name = name;
            this.FrameWidth = frameWidth;
            this.FrameHeight = frameHeight;
            this.MMPerPixelX = mmPerPixelX;
            this.MMPerPixelY = mmPerPixelY;
        }

        public void ConvertToMM(double xPixel, double yPixel, out double xMM, out double yMM)
        {
            xMM = xPixel * this.MMPerPixelX;
            yMM = yPixel * this.MMPerPixelY;
        }

        /// <summary>The inverse of <see cref="ConvertToMM"/>; a camera without calibration gives 0.</summary>
        public void ConvertToPixel(double xMM, double yMM, out double xPixel, out double yPixel)
        {
            xPixel = this.MMPerPixelX == 0 ? 0 : xMM / this.MMPerPixelX;
            yPixel = this.MMPerPixelY == 0 ? 0 : yMM / this.MMPerPixelY;
        }

        public void AddOverlayMarker(RemoteCameraMarkerMode mode, MarkerBase marker)
        {
            marker.AssociateCamera(this);
            lock (this.lockObject)
            {
                this.overlays.Add(new KeyValuePair<RemoteCameraMarkerMode, MarkerBase>(mode, marker));
            }
            this.OnPropertyChanged(nameof(Overlays));
        }

        /// <summary>Removes and disposes the markers added by the named owner.</summary>
        public void RemoveOverlays(string ownerName)
        {
            this.Remove(o => o.OwnerName == ownerName);
        }

        /// <summary>Removes and disposes every marker.</summary>
        public void ClearOverlays()
        {
            this.Remove(o => true);
        }

        /// <summary>Tells listeners the image changed.</summary>
        public void NotifyImageUpdated()
        {
            this.OnPropertyChanged(nameof(CameraImage));
            this.ImageUpdated?.Invoke(this, new ImageUpdatedArguments(this));
        }

        private void Remove(Func<MarkerBase, bool> match)
        {
            MarkerBase[] removed;
            lock (this.lockObject)
            {
                removed = this.overlays.Where(o => match(o.Value)).Select(o => o.Value).ToArray();
                this.overlays.RemoveAll(o => match(o.Value));
            }
            foreach (var marker in removed)
                marker.Dispose();
            this.OnPropertyChanged(nameof(Overlays));
        }
    }
}
