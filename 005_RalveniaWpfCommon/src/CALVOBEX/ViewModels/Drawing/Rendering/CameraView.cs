/*
 * Holds the settings of a 3D camera as change-notifying properties: projection mode, near and far
 * plane distances, look and up directions, and position. IsPerspective has no state of its own and
 * reads and writes through IsOrthographic, so the two always stay opposite. The constructor sets
 * perspective projection, a 0 to 10000 plane range, and a camera at z = 20 looking along -Z with
 * +Y up.
 */
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering
{
    public class CameraView : NotifierBase
    {
        private bool isOrthographic;
        private double farPlaneDistance;
        private double nearPlaneDistance;
        private Vector3D lookDirection;
        private Vector3D upDirection;
        private Point3D position;
        private bool initialized;

        public bool IsOrthographic { get => this.isOrthographic;
            // IsPerspective is derived, so its change notification is raised here, and only when
            // UpdateValue reports that isOrthographic actually changed.
            set { if(this.UpdateValue(value, ref this.isOrthographic)) this.OnPropertyChanged(nameof(this.IsPerspective)); } }
        public bool IsPerspective { get => !this.IsOrthographic; set => this.IsOrthographic = !value; }
        public double FarPlaneDistance { get => this.farPlaneDistance; set => this.UpdateValue(value, ref this.farPlaneDistance); }
        public double NearPlaneDistance { get => this.nearPlaneDistance; set => this.UpdateValue(value, ref this.nearPlaneDistance); }
        public Vector3D LookDirection { get => this.lookDirection; set => this.UpdateValue(value, ref this.lookDirection); }
        public Vector3D UpDirection { get => this.upDirection; set => this.UpdateValue(value, ref this.upDirection); }
        public Point3D Position { get => this.position; set => this.UpdateValue(value, ref this.position); }

        /// <summary>
        /// The constructor does not set this flag, so it starts as false.
        /// </summary>
        public bool Initialized { get => this.initialized; set => this.UpdateValue(value, ref this.initialized); }


        public CameraView()
        {
            this.IsOrthographic = false;
            this.NearPlaneDistance = 0;
            this.FarPlaneDistance = 10000;
            // Looking along -Z from (0, 0, 20) puts the origin 20 units straight ahead, well
            // inside the 0 to 10000 plane range.
            this.LookDirection = new Vector3D(0, 0, -1);
            this.UpDirection = new Vector3D(0, 1, 0);
            this.Position = new Point3D(0, 0, 20);
        }
    }
}
