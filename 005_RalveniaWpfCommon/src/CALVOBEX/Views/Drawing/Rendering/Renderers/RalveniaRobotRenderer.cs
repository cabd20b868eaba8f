/*
 * Renders a robot visual object as one child visual per joint. Each joint visual holds a Wavefront
 * model fetched through the shared file manager and is placed by the joint's Location. A position
 * binding helper is kept for each joint and disposed with the renderer. Logos that belong to a
 * joint are attached as textured meshes under that joint's visual, either as a flat rectangle or
 * as a strip bent around a cylinder, so they move with it. The renderer is marked not selectable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class RalveniaRobotRenderer : VisualObjectRendererBase
    {
        private readonly IWavefrontFileManager wavefrontFileManager;

        /// <summary>
        /// One helper per joint, in joint order; filled in OnInitialize and emptied on dispose.
        /// </summary>
        private readonly List<PositionBindingHelper> jointPositionBinders;

        public RalveniaRobotRenderer(IWavefrontFileManager wavefrontFileManager, RalveniaRobotBase visualObject)
            : base(visualObject)
        {
            base.IsSelectable = false;
            this.wavefrontFileManager = wavefrontFileManager;
            jointPositionBinders = new List<PositionBindingHelper>();
        }

        /// <summary>
        /// Lists each joint's Data value, the same keys OnInitialize passes to the file manager.
        /// </summary>
        public override string[] GetWavefrontFileNames()
        {
            return (from j in ((RalveniaRobotBase)base.VisualObject).Joints
                    select j.Data).ToArray();
        }

        protected override void OnInitialize()
        {
            RalveniaRobotBase ralveniaRobotBase = (RalveniaRobotBase)base.VisualObject;
            ModelVisual3D modelVisual3D = new ModelVisual3D();
            for (int i = 0; i < ralveniaRobotBase.Joints.Length; i++)
            {
                WavefrontVisualObject wavefrontVisualObject = ralveniaRobotBase.Joints[i];
                // The cached group is used as Content directly, without the Clone that
                // WavefrontRenderer applies.
                Model3DGroup model = wavefrontFileManager.GetModel(wavefrontVisualObject.Data);
                ModelVisual3D jointVisual = new ModelVisual3D
                {
                    Content = model,
                    Transform = VisualizerUtils.CreateTransformGroup(wavefrontVisualObject.Location)
                };
                modelVisual3D.Children.Add(jointVisual);
                jointPositionBinders.Add(new PositionBindingHelper(wavefrontVisualObject, jointVisual));
                // Logos are matched to joints by this zero-based loop index.
                InitializeJointLogos(ralveniaRobotBase, jointVisual, i);
            }
            IndexGeometryModelForSelection(modelVisual3D);
            base.Visual = modelVisual3D;
        }

        private void InitializeJointLogos(RalveniaRobotBase ralveniaRobotVisualObject, ModelVisual3D jointVisual, int jointIndex)
        {
            LogoDetails[] jointLogos = (from l in ralveniaRobotVisualObject.Logos
                                   where l.JointNUmber == jointIndex
                                   select l).ToArray();
            if (!jointLogos.Any())
            {
                return;
            }
            foreach (LogoDetails logoDetails in jointLogos)
            {
                // IsCurve picks between the bent strip and the flat rectangle; both meshes map the
                // full image across their surface.
                MeshGeometry3D geometry = (logoDetails.IsCurve ? GetCurvedMeshForLogo(logoDetails) : GetRectangularMeshForLogo(logoDetails));
                ImageBrush imageBrush = new ImageBrush(new BitmapImage(new Uri(logoDetails.LogoFile, UriKind.RelativeOrAbsolute)));
                DiffuseMaterial frontMaterial = new DiffuseMaterial(imageBrush);
                // Front and back faces use the same image brush, so the logo is drawn from either
                // side.
                DiffuseMaterial backMaterial = new DiffuseMaterial(imageBrush);
                MaterialGroup materialGroup = new MaterialGroup();
                materialGroup.Children.Add(frontMaterial);
                materialGroup.Children.Add(backMaterial);
                GeometryModel3D geometryModel3D = new GeometryModel3D
                {
                    Geometry = geometry,
                    BackMaterial = backMaterial,
                    Material = frontMaterial
                };
                ModelVisual3D modelVisual3D = new ModelVisual3D
                {
                    Content = geometryModel3D
                };
                // Because the logo is a child of the joint visual, its Position places it relative
                // to that joint.
                modelVisual3D.Transform = VisualizerUtils.CreateTransformGroup(logoDetails.Position);
                jointVisual.Children.Add(modelVisual3D);
            }
        }

        /// <summary>
        /// Builds a strip of segmentCount quads along an arc of radius Radius whose length equals
        /// Width, so the logo keeps its width when wrapped. For example, Width 100 and Radius 50
        /// give arcAngle 2 rad; with zero roll, startAngle is -1 and each segment spans 0.1 rad.
        /// </summary>
        private MeshGeometry3D GetCurvedMeshForLogo(LogoDetails logo)
        {
            double height = logo.Height;
            double width = logo.Width;
            int segmentCount = 20;
            double radius = logo.Radius;
            double arcAngle = width / radius;
            double startAngle = (0.0 - arcAngle) / 2.0 + GplVector.ToRadians(logo.Position.Roll);
            double segmentAngle = arcAngle / segmentCount;
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            for (int i = 0; i <= segmentCount; i++)
            {
                double angle = startAngle + i * segmentAngle;
                // Points lie on a circle of radius Radius centred at x 0, z -Radius, so angle 0
                // lands on the origin: at angle -1 with radius 50, x ≈ 42.07 and z ≈ -22.98.
                double x = 0.0 - radius * Math.Sin(angle);
                double z = radius * Math.Cos(angle) - radius;
                meshGeometry3D.Positions.Add(new Point3D(x, 0.0, z));
                // Each column adds a bottom vertex at y 0 and a top vertex at Height, so 20
                // segments give 21 columns and 42 positions.
                meshGeometry3D.Positions.Add(new Point3D(x, height, z));
                // u runs from 1 at the first column to 0 at the last, and v is 1 at the bottom and
                // 0 at the top because image rows count downward.
                double u = 1.0 - (double)i / segmentCount;
                meshGeometry3D.TextureCoordinates.Add(new System.Windows.Point(u, 1.0));
                meshGeometry3D.TextureCoordinates.Add(new System.Windows.Point(u, 0.0));
            }
            // Columns j and j + 1 form a quad of two triangles, giving 40 triangles for 20
            // segments.
            for (int j = 0; j < segmentCount; j++)
            {
                int bottom = j * 2;
                int top = bottom + 1;
                int nextBottom = bottom + 2;
                int nextTop = bottom + 3;
                meshGeometry3D.TriangleIndices.Add(top);
                meshGeometry3D.TriangleIndices.Add(bottom);
                meshGeometry3D.TriangleIndices.Add(nextTop);
                meshGeometry3D.TriangleIndices.Add(bottom);
                meshGeometry3D.TriangleIndices.Add(nextBottom);
                meshGeometry3D.TriangleIndices.Add(nextTop);
            }
            return meshGeometry3D;
        }

        /// <summary>
        /// Builds a flat quad centred on the origin in the X-Y plane, whereas the curved strip
        /// starts at y 0 instead of being centred.
        /// </summary>
        private MeshGeometry3D GetRectangularMeshForLogo(LogoDetails logo)
        {
            double halfWidth = logo.Width / 2.0;
            double halfHeight = logo.Height / 2.0;
            return new MeshGeometry3D
            {
                Positions = new Point3DCollection
                {
                    new Point3D(0.0 - halfWidth, 0.0 - halfHeight, 0.0),
                    new Point3D(halfWidth, 0.0 - halfHeight, 0.0),
                    new Point3D(halfWidth, halfHeight, 0.0),
                    new Point3D(0.0 - halfWidth, halfHeight, 0.0)
                },
                TriangleIndices = new System.Windows.Media.Int32Collection
                {
                    0,
                    1,
                    2,
                    0,
                    2,
                    3
                },
                TextureCoordinates = new System.Windows.Media.PointCollection
                {
                    new System.Windows.Point(0.0, 1.0),
                    new System.Windows.Point(1.0, 1.0),
                    new System.Windows.Point(1.0, 0.0),
                    new System.Windows.Point(0.0, 0.0)
                }
            };
        }

        /// <summary>
        /// Joint helpers are released after the base disposal; clearing the list means a repeated
        /// Dispose finds none to dispose again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (PositionBindingHelper jointPositionBinder in jointPositionBinders)
            {
                jointPositionBinder.Dispose();
            }
            jointPositionBinders.Clear();
        }
    }
}
