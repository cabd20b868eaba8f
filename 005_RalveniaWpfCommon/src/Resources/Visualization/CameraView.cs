/*
 * Holds the camera settings for the 3D view as bindable properties, with perspective as the
 * default projection. IsPerspective is the inverse of IsOrthographic, so both raise change
 * notifications when either is set.
 */
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization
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

        public bool IsOrthographic
        {
            get => isOrthographic;
            set
            {
                // IsPerspective has no field of its own, so its change notification is raised here
                // whenever the orthographic flag actually changes.
                if(UpdateValue(value, ref isOrthographic))
                {
                    OnPropertyChanged(nameof(IsPerspective));
                }
            }
        }
        public bool IsPerspective
        {
            get => !IsOrthographic;
            set => IsOrthographic = !value;
        }
        public double FarPlaneDistance
        {
            get => farPlaneDistance;
            set => UpdateValue(value, ref farPlaneDistance);
        }
        public double NearPlaneDistance
        {
            get => nearPlaneDistance;
            set => UpdateValue(value, ref nearPlaneDistance);
        }
        public Vector3D LookDirection
        {
            get => lookDirection;
            set => UpdateValue(value, ref lookDirection);
        }

        public Vector3D UpDirection
        {
            get => upDirection;
            set => UpdateValue(value, ref upDirection);
        }
        
        public Point3D Position
        {
            get => position;
            set => UpdateValue(value, ref position);
        }
        public bool Initialized
        {
            get => initialized;
            set => UpdateValue(value, ref initialized);
        }

        /// <summary>
        /// The default camera sits 20 units along +Z and looks down -Z with +Y up, so it faces the
        /// origin. The far plane is set to 10000.
        /// </summary>
        public CameraView()
        {
            IsOrthographic = false;
            NearPlaneDistance = 0;
            FarPlaneDistance = 10000;
            LookDirection = new Vector3D(0, 0, -1);
            UpDirection = new Vector3D(0, 1, 0);
            Position = new Point3D(0, 0, 20);
        }
    }
}
