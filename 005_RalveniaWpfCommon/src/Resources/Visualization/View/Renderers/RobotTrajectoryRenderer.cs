/*
 * Draws a robot trajectory as a chain of colored tubes, one for each run of consecutive points
 * that share a trajectory state, with a sphere at the first point and another at the last.
 * OnInitialize builds one material per state from the visual object's colors, creates a fixed
 * outer visual holding an inner container, and does the first build. Each later change of Points
 * rebuilds every tube and sphere, swaps them into the container and re-indexes the visual for
 * selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Drawing.References;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class RobotTrajectoryRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// Material for each trajectory state, filled once in OnInitialize; a state with no entry
        /// is drawn with defaultMaterial. Add throws on an existing key, so OnInitialize may run
        /// only once per instance.
        /// </summary>
        private readonly Dictionary<TrajectoryStates, DiffuseMaterial> materialMap;
        private DiffuseMaterial defaultMaterial;
        private MeshGeometry3D trajectoryPointGeometry;
        /// <summary>
        /// Container whose only child is the most recently built set of tubes and spheres. It stays
        /// null until OnInitialize runs, which is how OnVisualObjectPropertyChanged tells whether a
        /// rebuild is possible yet.
        /// </summary>
        private ModelVisual3D trajectoryPointsParent;

        public RobotTrajectoryRenderer(RobotTrajectoryVisualObject visualObject)
            : base(visualObject)
        {
            materialMap = new Dictionary<TrajectoryStates, DiffuseMaterial>();
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            // Only a change of Points triggers a rebuild, and only after OnInitialize has created
            // the container. Colors are turned into materials once, so this class does not refresh
            // them when they change.
            if (propertyName == "Points" && trajectoryPointsParent != null)
            {
                RobotTrajectoryVisualObject visualObject = (RobotTrajectoryVisualObject)VisualObject;
                UpdateTrajectoryPoints(visualObject);
            }

            base.OnVisualObjectPropertyChanged(propertyName);
        }

        protected override void OnInitialize()
        {
            trajectoryPointGeometry = CreateSphere();

            RobotTrajectoryVisualObject visualObject = (RobotTrajectoryVisualObject)VisualObject;

            defaultMaterial = new DiffuseMaterial(new SolidColorBrush(VisualizerUtils.ToColor(visualObject.OtherColor)));
            materialMap.Add(TrajectoryStates.Acceleration,
                new DiffuseMaterial(new SolidColorBrush(VisualizerUtils.ToColor(visualObject.AccelerationColor))));
            materialMap.Add(TrajectoryStates.ConstantVelocity,
                new DiffuseMaterial(new SolidColorBrush(VisualizerUtils.ToColor(visualObject.ConstantVelocityColor))));
            materialMap.Add(TrajectoryStates.Deceleration,
                new DiffuseMaterial(new SolidColorBrush(VisualizerUtils.ToColor(visualObject.DecelerationColor))));
            materialMap.Add(TrajectoryStates.Transition,
                new DiffuseMaterial(new SolidColorBrush(VisualizerUtils.ToColor(visualObject.TransitionColor))));

            // The outer visual stays as the renderer's Visual, and each rebuild swaps only the
            // inner container's children.
            ModelVisual3D visual = new ModelVisual3D();
            trajectoryPointsParent = new ModelVisual3D();
            visual.Children.Add(trajectoryPointsParent);

            Visual = visual;

            UpdateTrajectoryPoints(visualObject);
        }

        /// <summary>
        /// Builds a fresh visual on the side and swaps it in at the end. The tube diameter of 3
        /// also sets the radius of the end spheres to 1.5.
        /// </summary>
        private void UpdateTrajectoryPoints(RobotTrajectoryVisualObject visualObject)
        {
            ModelVisual3D trajectoryPointsVisual = new ModelVisual3D();

            double diameter = 3;
            int thetaDiv = 20;

            TrajectoryPoint[] trajectoryPoints = visualObject.Points;

            if (trajectoryPoints.Any())
            {
                TrajectoryPoint trajectoryPoint = trajectoryPoints.First();

                TrajectoryStates? lastTrajectoryStateType = trajectoryPoint.TrajectoryState;
                List<Point3D> points = new List<Point3D>
                {
                    new Point3D(trajectoryPoint.Offset.X, trajectoryPoint.Offset.Y, trajectoryPoint.Offset.Z)
                };

                // Walks the points while the current run is held in points. On a state change,
                // point i is added to the closing run before its tube is made, then added again as
                // the first point of the new run, so adjacent tubes meet without a gap. Example
                // with states A, A, C, C at p0 to p3: the first tube is p0, p1, p2 in A's
                // material, and the final tube is p2, p3 in C's.
                for (int i = 1; i < trajectoryPoints.Length; i++)
                {
                    trajectoryPoint = trajectoryPoints[i];

                    if (lastTrajectoryStateType != trajectoryPoint.TrajectoryState)
                    {
                        points.Add(new Point3D(trajectoryPoint.Offset.X, trajectoryPoint.Offset.Y, trajectoryPoint.Offset.Z));

                        // The closing run is colored by the state it had before the change, not by
                        // the state of point i.
                        DiffuseMaterial material =
                            materialMap.ContainsKey(lastTrajectoryStateType.Value)
                                ? materialMap[lastTrajectoryStateType.Value]
                                : defaultMaterial;

                        TubeVisual3D tubeVisual = new TubeVisual3D
                        {
                            Material = material,
                            Diameter = diameter,
                            ThetaDiv = thetaDiv,
                            Path = new Point3DCollection(points)
                        };

                        trajectoryPointsVisual.Children.Add(tubeVisual);

                        points.Clear();
                        lastTrajectoryStateType = trajectoryPoint.TrajectoryState;
                    }

                    points.Add(new Point3D(trajectoryPoint.Offset.X, trajectoryPoint.Offset.Y, trajectoryPoint.Offset.Z));
                }

                // The last run always holds at least the final point, so this branch always runs
                // for a non-empty trajectory. A single point yields one tube whose path has one
                // point.
                if (points.Any())
                {
                    DiffuseMaterial material =
                        materialMap.ContainsKey(lastTrajectoryStateType.Value)
                            ? materialMap[lastTrajectoryStateType.Value]
                            : defaultMaterial;

                    TubeVisual3D tubeVisual = new TubeVisual3D
                    {
                        Material = material,
                        Diameter = diameter,
                        ThetaDiv = thetaDiv,
                        Path = new Point3DCollection(points)
                    };

                    trajectoryPointsVisual.Children.Add(tubeVisual);
                }
            }

            // Old children are removed only after the new visual is complete, and the new one is
            // then added as the sole child.
            trajectoryPointsParent.Children.Clear();

            if (trajectoryPoints.Any())
            {
                TrajectoryPoint firstPoint = trajectoryPoints.First();
                DiffuseMaterial material = materialMap.ContainsKey(firstPoint.TrajectoryState)
                    ? materialMap[firstPoint.TrajectoryState]
                    : defaultMaterial;

                EllipsoidVisual3D startVisual = new EllipsoidVisual3D
                {
                    Center = new Point3D(firstPoint.Offset.X, firstPoint.Offset.Y, firstPoint.Offset.Z),
                    Material = material,
                    RadiusX = diameter / 2,
                    RadiusY = diameter / 2,
                    RadiusZ = diameter / 2,
                };

                // The start sphere goes in at index 0, ahead of the tubes, and the end sphere is
                // appended after them.
                trajectoryPointsVisual.Children.Insert(0, startVisual);

                TrajectoryPoint lastPoint = trajectoryPoints.Last();
                material = materialMap.ContainsKey(lastPoint.TrajectoryState)
                    ? materialMap[lastPoint.TrajectoryState]
                    : defaultMaterial;

                EllipsoidVisual3D endVisual = new EllipsoidVisual3D
                {
                    Center = new Point3D(lastPoint.Offset.X, lastPoint.Offset.Y, lastPoint.Offset.Z),
                    Material = material,
                    RadiusX = diameter / 2,
                    RadiusY = diameter / 2,
                    RadiusZ = diameter / 2,
                };

                trajectoryPointsVisual.Children.Add(endVisual);
            }

            trajectoryPointsParent.Children.Add(trajectoryPointsVisual);

            // Re-indexes after every rebuild because the geometry under Visual has been replaced.
            IndexGeometryModelForSelection(Visual);
        }

        /// <summary>
        /// Builds a sphere mesh centered at the origin with HelixToolkit's MeshBuilder. The
        /// defaults give radius 1 with 32 by 16 divisions.
        /// </summary>
        public static MeshGeometry3D CreateSphere(double radius = 1, int thetaDiv = 32, int phiDiv = 16)
        {
            MeshBuilder meshBuilder = new MeshBuilder(true, true, false);
            meshBuilder.AddSphere(new Point3D(0, 0, 0), radius, thetaDiv, phiDiv);
            return meshBuilder.ToMesh();
        }
    }
}
