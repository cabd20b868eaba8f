/*
 * Renders a plane visual object as a small origin sphere, an optional flat box covering DX by DY,
 * light-blue markers for each entry in Points, and a fixed-size red, green and blue axis triad,
 * all under one parent visual. OnInitialize builds that tree and keeps references to the box and
 * to the markers' container. Later property changes use those references to update in place: DX or
 * DY moves the box centre, and Points rebuilds every marker. These updates only happen once
 * initialization has created the objects they touch.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Resources;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class PlaneRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// Mesh shared by every point marker, built once in OnInitialize.
        /// </summary>
        private MeshGeometry3D planePointGeometry;

        /// <summary>
        /// Its Content is replaced wholesale each time the markers are rebuilt; null until
        /// OnInitialize runs.
        /// </summary>
        private ModelVisual3D planePointsParent;

        /// <summary>
        /// Stays null when DX or DY was not positive at initialization, in which case later DX or
        /// DY changes are ignored.
        /// </summary>
        private BoxVisual3D planeElement;

        public PlaneRenderer(PlaneVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            // The box's length and width follow DX and DY through bindings, so only its centre has
            // to be recomputed here.
            if (propertyName == "DX" || propertyName == "DY")
            {
                if (planeElement != null)
                {
                    PlaneVisualObject planeVisualObject = (PlaneVisualObject)base.VisualObject;
                    double dX = planeVisualObject.DX;
                    double dY = planeVisualObject.DY;
                    planeElement.Center = new Point3D(dX / 2, dY / 2, 0.0);
                }
            }
            else if (propertyName == "Points" && planePointsParent != null)
            {
                PlaneVisualObject visualObject = (PlaneVisualObject)base.VisualObject;
                AddPlanePoints(visualObject);
            }
            base.OnVisualObjectPropertyChanged(propertyName);
        }

        protected override void OnInitialize()
        {
            planePointGeometry = CreateSphere(10.0);
            PlaneVisualObject visualObject = (PlaneVisualObject)base.VisualObject;
            ModelVisual3D modelVisual3D = new ModelVisual3D();
            SphereVisual3D sphereVisual3D = new SphereVisual3D();
            sphereVisual3D.Radius = 5.0;
            sphereVisual3D.Center = new Point3D(0.0, 0.0, 0.0);
            sphereVisual3D.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visualObject.Color));
            modelVisual3D.Children.Add(sphereVisual3D);
            double dX = visualObject.DX;
            double dY = visualObject.DY;
            // A box is built only for a positive extent in both directions; a zero or negative DX
            // or DY leaves just the sphere, markers and axes.
            if (dX > 0.0 && dY > 0.0)
            {
                planeElement = new BoxVisual3D();
                // Centring at half the extents puts one corner on the origin: DX 100 and DY 40
                // give centre (50, 20, 0), so the box spans 0 to 100 along X and 0 to 40 along Y.
                planeElement.Center = new Point3D(dX / 2, dY / 2, 0.0);
                planeElement.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visualObject.PlaneColor));
                VisualizerUtils.SetBinding(planeElement, BoxVisual3D.LengthProperty, visualObject, "DX");
                VisualizerUtils.SetBinding(planeElement, BoxVisual3D.WidthProperty, visualObject, "DY");
                modelVisual3D.Children.Add(planeElement);
            }
            // Indexing runs before the marker container and the axes are attached to this parent.
            IndexGeometryModelForSelection(modelVisual3D);
            planePointsParent = new ModelVisual3D();
            modelVisual3D.Children.Add(planePointsParent);
            AddPlanePoints(visualObject);
            AddAxes(modelVisual3D);
            base.Visual = modelVisual3D;
        }

        private void AddAxes(ModelVisual3D parent)
        {
            int totalLength = 32;
            int headLength = 6;
            int diameter = 2;
            Arrow2Visual3D xAxis = new Arrow2Visual3D();
            xAxis.HeadLength = headLength;
            xAxis.Diameter = diameter;
            xAxis.TotalLength = totalLength;
            xAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Red);
            Arrow2Visual3D yAxis = new Arrow2Visual3D();
            yAxis.HeadLength = headLength;
            yAxis.Diameter = diameter;
            yAxis.TotalLength = totalLength;
            yAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Green);
            yAxis.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 90.0));
            Arrow2Visual3D zAxis = new Arrow2Visual3D();
            zAxis.HeadLength = headLength;
            zAxis.Diameter = diameter;
            zAxis.TotalLength = totalLength;
            zAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Blue);
            zAxis.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), -90.0));
            parent.Children.Add(xAxis);
            parent.Children.Add(yAxis);
            parent.Children.Add(zAxis);
        }

        private void AddPlanePoints(PlaneVisualObject visualObject)
        {
            Model3DGroup model3DGroup = new Model3DGroup();
            // Only the X, Y and Z of each transform are used, so each marker gets a translation
            // and nothing else.
            foreach (Ralvenia.Common.Core.Util.GplTransform point in visualObject.Points)
            {
                GeometryModel3D item = new GeometryModel3D
                {
                    Geometry = planePointGeometry,
                    Material = new DiffuseMaterial(new SolidColorBrush(System.Windows.Media.Colors.LightBlue))
                };
                Transform3DGroup transform3DGroup = new Transform3DGroup();
                transform3DGroup.Children.Add(new TranslateTransform3D(point.X, point.Y, point.Z));
                item.Transform = transform3DGroup;
                model3DGroup.Children.Add(item);
            }
            // Swapping in a new group replaces all earlier markers at once; an empty Points list
            // leaves the container with an empty group.
            planePointsParent.Content = model3DGroup;
        }

        /// <summary>
        /// Builds a sphere mesh centred on the origin, so a translation alone places it; thetaDiv
        /// and phiDiv set how finely it is divided around and from pole to pole.
        /// </summary>
        public static MeshGeometry3D CreateSphere(double radius = 1.0, int thetaDiv = 32, int phiDiv = 16)
        {
            MeshBuilder meshBuilder = new MeshBuilder();
            meshBuilder.AddSphere(new Point3D(0.0, 0.0, 0.0), radius, thetaDiv, phiDiv);
            return meshBuilder.ToMesh();
        }
    }
}
