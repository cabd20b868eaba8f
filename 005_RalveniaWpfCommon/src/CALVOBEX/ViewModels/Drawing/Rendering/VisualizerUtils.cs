/*
 * Static helpers that turn robot, gripper, safety zone, force and CAD resource data into visual
 * objects, and convert between the visualizer's types and WPF 3D types. Robot creation chooses a
 * concrete robot class from the descriptor's kinematics and passes in an optional head resource.
 * The gripper helpers build a visual from a gripper resource and place it at the robot flange
 * combined with that resource's offset. Safety zones become sphere, cylinder or box visuals with a
 * colour per zone type and axis sizes derived from their dimensions. Conversion helpers map
 * GplTransform to and from Transform3D, map VisualColor to Color, and collect GeometryModel3D
 * instances from a visual tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Communication.Processes.Robot.SafetyZones;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering 
{
    internal static class VisualizerUtils 
    {
        /// <summary>
        /// Binds dp on target to propertyName on sourceObject; the binding is two-way unless
        /// another mode is passed.
        /// </summary>
        public static void SetBinding(DependencyObject target, DependencyProperty dp, object sourceObject, string propertyName, 
                                    BindingMode mode = BindingMode.TwoWay) 
        {
            Binding itemBinding = new Binding(propertyName) 
            {
                Source = sourceObject, 
                Mode = mode
            };
            BindingOperations.SetBinding(target, dp, itemBinding);
        }

        public static Color ToColor(VisualColor visualColor) 
        {
            // Opacity becomes the alpha channel, and all four components pass through unchanged.
            return Color.FromArgb(visualColor.Opacity, visualColor.Red, visualColor.Green, visualColor.Blue);
        }

        /// <summary>
        /// Builds a WPF transform from a GplTransform; AxisAngleRotation3D takes its angle in
        /// degrees, so Yaw, Pitch and Roll are read as degrees.
        /// </summary>
        public static Transform3DGroup CreateTransformGroup(GplTransform transform) 
        {
            Transform3DGroup transformGroup = new Transform3DGroup();

            // Translation
            TranslateTransform3D translateTransform = new TranslateTransform3D();
            translateTransform.OffsetX = transform.X;
            translateTransform.OffsetY = transform.Y;
            translateTransform.OffsetZ = transform.Z;

            // Rotation
            RotateTransform3D rotTransformYaw = new RotateTransform3D(
                new AxisAngleRotation3D(new Vector3D(0, 0, 1), transform.Yaw));
            RotateTransform3D rotTransformPitch = new RotateTransform3D(
                new AxisAngleRotation3D(new Vector3D(0, 1, 0), transform.Pitch));
            RotateTransform3D rotTransformRoll = new RotateTransform3D(
                new AxisAngleRotation3D(new Vector3D(0, 0, 1), transform.Roll));

            // A Transform3DGroup applies its children in the order they are added, so the
            // rotations act about the origin first (roll, then pitch, then yaw) and the
            // translation moves the result last.
            transformGroup.Children.Add(rotTransformRoll);
            transformGroup.Children.Add(rotTransformPitch);
            transformGroup.Children.Add(rotTransformYaw);
            transformGroup.Children.Add(translateTransform);

            return transformGroup;
        }

        /// <summary>
        /// Reads the composed matrix of any Transform3D and passes its upper 3x3 block, plus the
        /// offset column, to GplTransform.FromMatrix as a 3x4 array; a null transform yields
        /// Identity.
        /// </summary>
        public static GplTransform FromTransformGroup(Transform3D transform3D) 
        {
            if (transform3D == null) 
            {
                return GplTransform.Identity;
            }

            Matrix3D matrix = transform3D.Value;
            return GplTransform.FromMatrix(new double[,] 
                                    {
                                          { matrix.M11, matrix.M12, matrix.M13, matrix.OffsetX },
                                          { matrix.M21, matrix.M22, matrix.M23, matrix.OffsetY },
                                          { matrix.M31, matrix.M32, matrix.M33, matrix.OffsetZ }
                                   });
        }

        /// <summary>
        /// Recursively gathers GeometryModel3D leaves from a ModelVisual3D, from its Content tree
        /// and from all its child visuals. Any other Visual3D type contributes an empty list for
        /// its branch.
        /// </summary>
        public static List<GeometryModel3D> GetAllGeometryModels(Visual3D visual) 
        {
            List<GeometryModel3D> geometryModels = new List<GeometryModel3D>();
            
            if (visual is ModelVisual3D modelVisual) 
            {
                CollectGeometryModels(modelVisual.Content, geometryModels);
                
                foreach (var child in modelVisual.Children) 
                {
                    var childGeometryModels = GetAllGeometryModels(child);
                    geometryModels.AddRange(childGeometryModels);
                }
            }

            return geometryModels;
        }

        /// <summary>
        /// Depth-first walk through nested Model3DGroup children; a null model or a model of
        /// another kind, such as a light, adds nothing.
        /// </summary>
        private static void CollectGeometryModels(Model3D model, List<GeometryModel3D> geometryModels) 
        {
            if (model is GeometryModel3D geometryModel) 
            {
                geometryModels.Add(geometryModel);
            } 
            else if (model is Model3DGroup group) 
            {
                foreach (var child in group.Children) 
                {
                    CollectGeometryModels(child, geometryModels);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no descriptor, when the kinematic service does not support
        /// it, or when no robot class matches it. C8 robots are built without a head resource; the
        /// other classes receive whatever GetHeadResource returns, which may be null. Initialize
        /// runs only on a robot that was actually created.
        /// </summary>
        public static RalveniaRobotBase GenerateVisualObjectForDescriptor(
                                        IKinematicService kinematicService, 
                                        VirtualDisplayManager virtualDisplayManager, 
                                        IRobotDescriptorContext descriptorContext) 
        {
            RalveniaRobotBase robotBase = null;
            RobotDescriptor descriptor = descriptorContext.RobotDescriptor;

            if (descriptor == null) 
            {
                return null;
            }

            if (kinematicService.IsSupported(descriptor)) 
            {
                if (KinematicSolverUtils.IsPf3400Robot(descriptor)) 
                {
                    VirtualResource headResource = GetHeadResource<SollaRa3400Robot>(descriptorContext, virtualDisplayManager);
                    robotBase = new SollaRa3400Robot(kinematicService, descriptor, headResource);
                }

                if (KinematicSolverUtils.IsPf400Robot(descriptor)) 
                {
                    VirtualResource headResource = GetHeadResource<SollaRa400Robot>(descriptorContext, virtualDisplayManager);
                    robotBase = new SollaRa400Robot(kinematicService, descriptor, headResource);
                } 
                else if (KinematicSolverUtils.IsC5Robot(descriptor)) 
                {
                    var headResource = GetHeadResource<C5Robot>(descriptorContext, virtualDisplayManager);
                    robotBase = new C5Robot(kinematicService, descriptor, headResource);
                } 
                else if (KinematicSolverUtils.IsC10Robot(descriptor)) 
                {
                    var headResource = GetHeadResource<C10Robot>(descriptorContext, virtualDisplayManager);
                    robotBase = new C10Robot(kinematicService, descriptor, headResource);
                } 
                else if (KinematicSolverUtils.IsC8Robot(descriptor)) 
                {
                    robotBase = new C8Robot(kinematicService, descriptor);
                } 
                else if (KinematicSolverUtils.IsC3Robot(descriptor)) 
                {
                    var headResource = GetHeadResource<C3Robot>(descriptorContext, virtualDisplayManager);
                    robotBase = new C3Robot(kinematicService, descriptor, headResource);
                }
            }

            robotBase?.Initialize();
            return robotBase;
        }

        /// <summary>
        /// Looks up the head resource configured for robot type T. It returns null when no
        /// available resource has that identifier, or when the resource's first file name is null
        /// or empty, so robot constructors can receive a null head.
        /// </summary>
        private static VirtualResource GetHeadResource<T>(IRobotDescriptorContext descriptorContext, VirtualDisplayManager virtualDisplayManager) 
                                                        where T : RalveniaRobotBase 
        {
            string headIdentifier = descriptorContext.GetCustomHeadResourceIdentifier<T>();
            VirtualResource headResource = virtualDisplayManager.AvailableResources
                                            .FirstOrDefault(r => r.Identifier == headIdentifier);

            if (headResource == null) 
            {
                return null;
            }

            if (string.IsNullOrEmpty(headResource.FileNames.FirstOrDefault())) 
            {
                return null;
            }

            return headResource;
        }

        /// <summary>
        /// On any failure it returns false with both out values null. On success the visual starts
        /// at identity with selection disabled, and the caller places it through
        /// CalculateGripperPosition.
        /// </summary>
        public static bool GenerateGripperVisual(
            IRobotDescriptorContext robotDescriptorContext, 
            RalveniaRobotBase robot,
            VirtualDisplayManager virtualDisplayManager, 
            out VisualObjectBase visualObject, 
            out VirtualResource virtualResource) 
        {
            visualObject = null;
            virtualResource = null;

            string gripperResourceIdentifier = robotDescriptorContext.GetCustomGripperResourceIdentifier(robot.GetType());
            VirtualResource gripperResource = virtualDisplayManager.AvailableResources
                                                .FirstOrDefault(r => r.Identifier == gripperResourceIdentifier);

            if (gripperResource == null) 
            {
                return false;
            }

            // The link carries both the resolved resource and its identifier. CreateVisual loads
            // the file from the resource and takes its starting Location from the link's Position,
            // which is then overwritten with Identity below.
            VirtualResourceLink gripperResourceLink = new VirtualResourceLink() 
            { 
                Resource = gripperResource, 
                ResourceIdentifier = gripperResourceIdentifier
            };

            visualObject = CreateVisual(gripperResourceLink);
            if (visualObject == null) 
            {
                return false;
            }

            visualObject.DrawingOffset = GplTransform.Identity;
            visualObject.Location = GplTransform.Identity;
            visualObject.CanSelect = false;
            virtualResource = gripperResource;

            return true;
        }

        /// <summary>
        /// The gripper pose is the flange pose multiplied by the resource's Offset. It returns
        /// false, leaving gripperPosition at Identity, when the robot has no flange or cannot
        /// report its flange position.
        /// </summary>
        public static bool CalculateGripperPosition(RalveniaRobotBase defaultRobot, VirtualResource gripperCadResource, out GplTransform gripperPosition) 
        {
            gripperPosition = GplTransform.Identity;

            if (!(defaultRobot is IHasFlange hasFlange)) 
            {
                return false;
            }

            if (!hasFlange.GetFlangePosition(out GplTransform flangePosition)) 
            {
                return false;
            }

            gripperPosition = flangePosition * gripperCadResource.Offset;
            return true;
        }

        /// <summary>
        /// False maps to Hidden rather than Collapsed, so a hidden element still takes up its
        /// layout space.
        /// </summary>
        public static Visibility GetVisibility(bool isVisible) 
        {
            return isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Builds a non-selectable visual for a safety zone; Invalid zones return null. Sphere
        /// types use Dimension1 as the radius. Cylinder types use Dimension1 as the length and
        /// Dimension2 as the radius. Box, RobotBox, CCC and ExternalArea use Dimension1 to
        /// Dimension3 as DX, DY and DZ. The location is the zone's location with the descriptor's
        /// kinematic Cartesian offset removed, and the axis sizes are then derived from the
        /// dimensions.
        /// </summary>
        public static VisualObjectBase CreateVisualObject(IKinematicService kinematicService, RobotDescriptor descriptor, 
                                                        SafetyZoneItem safetyZoneItem) 
        {
            if (safetyZoneItem.Configuration.ZoneType == SafetyZoneType.Invalid) 
            {
                return null;
            }

            VisualColor visualColor = GetColor(safetyZoneItem);
            int identifier = -100;
            VisualObjectBase visualObject = null;

            switch (safetyZoneItem.Configuration.ZoneType) 
            {
                case SafetyZoneType.Sphere:
                case SafetyZoneType.RobotSphere:
                    visualObject = new SphereVisualObject(identifier) 
                    { 
                        Color = visualColor, 
                        Radius = safetyZoneItem.Configuration.Dimension1 
                    };
                    break;

                case SafetyZoneType.Cylinder:
                case SafetyZoneType.RobotCylinder:
                    visualObject = new CylinderVisualObject(identifier) 
                    { 
                        Color = visualColor, 
                        Length = safetyZoneItem.Configuration.Dimension1,
                        Radius = safetyZoneItem.Configuration.Dimension2
                    };
                    break;

                case SafetyZoneType.Box:
                case SafetyZoneType.RobotBox:
                case SafetyZoneType.CCC:
                case SafetyZoneType.ExternalArea:
                    visualObject = new BoxVisualObject(identifier) 
                    { 
                        Color = visualColor, 
                        DX = safetyZoneItem.Configuration.Dimension1,
                        DY = safetyZoneItem.Configuration.Dimension2,
                        DZ = safetyZoneItem.Configuration.Dimension3
                    };
                    break;
            }

            GplTransform transform = kinematicService.RemoveKinematicCartesianOffset(descriptor, 
                                                    safetyZoneItem.Configuration.Location);
            visualObject.Location = transform;
            visualObject.CanSelect = false;

            SetSafetyZoneVisualTranslationAxisSize(visualObject);
            return visualObject;
        }

        /// <summary>
        /// RobotSphere, RobotCylinder and RobotBox share one colour, Sphere, Cylinder and Box share
        /// another, and CCC and ExternalArea each have their own; any other type keeps
        /// VisualColor.Default.
        /// </summary>
        private static VisualColor GetColor(SafetyZoneItem safetyZoneItem) 
        {
            VisualColor visualColor = VisualColor.Default;

            switch (safetyZoneItem.Configuration.ZoneType) 
            {
                case SafetyZoneType.Sphere:
                case SafetyZoneType.Cylinder:
                case SafetyZoneType.Box:
                    visualColor = new VisualColor(255, 255, 0, 125);
                    break;

                case SafetyZoneType.RobotSphere:
                case SafetyZoneType.RobotCylinder:
                case SafetyZoneType.RobotBox:
                    visualColor = new VisualColor(0, 255, 0, 125);
                    break;

                case SafetyZoneType.CCC:
                    visualColor = new VisualColor(255, 127, 0, 125);
                    break;

                case SafetyZoneType.ExternalArea:
                    visualColor = new VisualColor(0, 0, 225, 125);
                    break;
            }

            return visualColor;
        }

        /// <summary>
        /// Draws a force as an arrow from Start to End with a fixed radius of 5 and a head length
        /// of 3. A zero-length force yields null because there is no arrow to draw. Each colour
        /// channel is cast to byte.
        /// </summary>
        public static VisualObjectBase CreateVisualObject(ForceData forceData) 
        {
            if ((forceData.Start - forceData.End).Length == 0) 
            {
                return null;
            }

            return new VectorVisualObject(0) 
            {
                Color = new VisualColor((byte)forceData.Red, (byte)forceData.Green, (byte)forceData.Blue),
                StartPoint = forceData.Start,
                EndPoint = forceData.End,
                Radius = 5,
                HeadLength = 3,
                CanSelect = false
            };
        }

        /// <summary>
        /// Sets each translation axis to the shape's extent plus 125, or to 100 for other visual
        /// types. The outer rotation diameter is the largest axis, and the inner diameter is 40
        /// less. Example: a box with DX 200, DY 100 and DZ 300 gets axes of 200/2+125=225,
        /// 100/2+125=175 and 300+125=425, an outer diameter of 425 and an inner diameter of 385.
        /// </summary>
        public static void SetSafetyZoneVisualTranslationAxisSize(VisualObjectBase visual) 
        {
            double minTranslationAxesLength = 100;
            double translationXAxesLength = minTranslationAxesLength;
            double translationYAxesLength = minTranslationAxesLength;
            double translationZAxesLength = minTranslationAxesLength;

            switch (visual) 
            {
                case SphereVisualObject sphere:
                    translationXAxesLength = sphere.Radius + 125;
                    translationYAxesLength = sphere.Radius + 125;
                    translationZAxesLength = sphere.Radius + 125;
                    break;

                case CylinderVisualObject cylinder:
                    translationXAxesLength = cylinder.Radius + 125;
                    translationYAxesLength = translationXAxesLength;
                    translationZAxesLength = cylinder.Length + 125;
                    break;

                case BoxVisualObject box:
                    // X and Y use half of the box width and depth, while Z uses the full height,
                    // just as the cylinder uses its full Length for Z.
                    translationXAxesLength = box.DX / 2 + 125;
                    translationYAxesLength = box.DY / 2 + 125;
                    translationZAxesLength = box.DZ + 125;
                    break;
            }

            visual.TranslationXAxesLength = translationXAxesLength;
            visual.TranslationYAxesLength = translationYAxesLength;
            visual.TranslationZAxesLength = translationZAxesLength;

            double maxTranslationAxesLength = Math.Max(Math.Max(translationXAxesLength, translationYAxesLength), 
                                                    translationZAxesLength);
            // Keeps the outer diameter at least 100. Because every shape case adds 125, this
            // applies only when the dimensions are negative; for example, a sphere with radius -30
            // gets 95 on each axis, so the outer diameter becomes 100 and the inner diameter 60.
            if (maxTranslationAxesLength < minTranslationAxesLength) 
            {
                maxTranslationAxesLength = minTranslationAxesLength;
            }

            double innerDiameter = maxTranslationAxesLength - 40;
            visual.RotationAxisOuterDiameter = maxTranslationAxesLength;
            visual.RotationAxisInnerDiameter = innerDiameter;
        }

        /// <summary>
        /// Returns null when the link has no resource, the resource lists no file, or the file is
        /// not found under the resource folder. An empty file name leaves the combined path equal
        /// to the folder itself, which File.Exists reports as false. Otherwise it wraps the full
        /// path in a ResourceLinkVisualObject placed at the link's Position.
        /// </summary>
        public static VisualObjectBase CreateVisual(VirtualResourceLink resourceLink) 
        {
            VirtualResource resource = resourceLink.Resource;
            if (resource == null) 
            {
                return null;
            }

            string fileName = resource.FileNames.FirstOrDefault();
            if (fileName == null) 
            {
                return null;
            }

            string resourceFolder = VirtualResource.GetResourceFolder(resource, true);
            string filePath = Path.Combine(resourceFolder, fileName);

            if (!File.Exists(filePath)) 
            {
                return null;
            }

            VisualObjectBase visualObject = new ResourceLinkVisualObject(resourceLink, filePath);
            visualObject.Location = resourceLink.Position;
            return visualObject;
        }
    }
}
