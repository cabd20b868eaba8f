/*
 * Static helpers that turn model-side objects into WPF 3D pieces and back. GplTransform poses
 * become Transform3DGroup children and are read back from a Transform3D matrix. GetParentPosition
 * folds a visual object's ancestor chain into one pose, which the gizmo setup and the position
 * sync multiply with the object's own Location. Factory methods build robot visuals from
 * descriptors, gripper and resource-link visuals from resource files on disk, safety-zone shapes
 * with per-type colors, and force arrows; they return null or false when an input is missing.
 * Geometry collection walks visual and model trees recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Communication.Processes.Robot.SafetyZones;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;
using Color = System.Windows.Media.Color;
using RobotDescriptor = Ralvenia.Common.Communication.Controllers.RobotDescriptor;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Class VisualizerUtils.
    /// </summary>
    internal static class VisualizerUtils
    {
        /// <summary>
        /// Sets the binding.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="dp">The dp.</param>
        /// <param name="sourceObject">The source object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="mode">The mode.</param>
        public static void SetBinding(DependencyObject target, DependencyProperty dp, object sourceObject,
            string propertyName, BindingMode mode = BindingMode.TwoWay)
        {
            // The path is resolved on sourceObject rather than on the target's DataContext; the
            // mode is TwoWay unless given, and setting it replaces any binding already on dp.
            var binding = new Binding(propertyName) {Source = sourceObject, Mode = mode};
            BindingOperations.SetBinding(target, dp, binding);
        }

        /// <summary>
        /// Converts to the color.
        /// </summary>
        /// <param name="visualColor">Color of the visual.</param>
        /// <returns>Color.</returns>
        public static Color ToColor(this VisualColor visualColor)
        {
            // Opacity becomes the alpha channel; the red, green and blue bytes pass through
            // unchanged.
            return Color.FromArgb(visualColor.Opacity, visualColor.Red, visualColor.Green, visualColor.Blue);
        }

        /// <summary>
        /// Creates the transform group.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <returns>Transform3D.</returns>
        public static Transform3DGroup CreateTransformGroup(GplTransform transform)
        {
            // A fresh group is built on each call, so every caller gets an independent transform
            // to assign.
            var transformGroup = new Transform3DGroup();

            var yTranslateTransform = new TranslateTransform3D();
            yTranslateTransform.OffsetX = transform.X;
            yTranslateTransform.OffsetY = transform.Y;
            yTranslateTransform.OffsetZ = transform.Z;

            // AxisAngleRotation3D reads its angle in degrees, so Yaw, Pitch and Roll are applied
            // as degree values without conversion.
            var zRotateTransform =
                new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), transform.Yaw));
            var xRotateTransform =
                new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), transform.Pitch));
            var yRotateTransform =
                new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), transform.Roll));

            // Children of a Transform3DGroup apply in list order: the Roll rotation, then Pitch,
            // then Yaw, all about the origin, and the translation last, so the rotations do not
            // swing the offset.
            transformGroup.Children.Add(yRotateTransform);
            transformGroup.Children.Add(xRotateTransform);
            transformGroup.Children.Add(zRotateTransform);
            transformGroup.Children.Add(yTranslateTransform);

            return transformGroup;
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        /// <param name="transform3D">The transform3 d.</param>
        /// <returns>GplTransform.</returns>
        public static GplTransform FromTransformGroup(Transform3D transform3D)
        {
            // A missing transform reads as the identity pose rather than failing.
            if (transform3D == null)
            {
                return GplTransform.Identity;
            }

            // Value flattens the whole group into one Matrix3D. Its upper 3x3 block and its offset
            // row are copied into the rows of a 3x4 array, and the fourth column M14, M24, M34 and
            // M44 is dropped.
            var value = transform3D.Value;

            return GplTransform.FromMatrix(
                new[,]
                {
                    {value.M11, value.M12, value.M13, value.OffsetX},
                    {value.M21, value.M22, value.M23, value.OffsetY},
                    {value.M31, value.M32, value.M33, value.OffsetZ},
                }
            );
        }

        /// <summary>
        /// Gets all geometry models.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <returns>List&lt;GeometryModel3D&gt;.</returns>
        public static List<GeometryModel3D> GetAllGeometryModels(this Visual3D visual)
        {
            // Collects every GeometryModel3D under the visual, depth first. A ModelVisual3D
            // contributes its own Content and then each child visual recursively; a
            // ModelUIElement3D contributes only its Model; any other Visual3D yields an empty
            // list. Each recursive call builds its own list, which is appended here.
            var geometryModels = new List<GeometryModel3D>();

            switch (visual)
            {
                case ModelVisual3D modelVisual3D:
                {
                    CollectGeometryModels(modelVisual3D.Content, geometryModels);
                    foreach (var child in modelVisual3D.Children)
                    {
                        var childGeometryModels = GetAllGeometryModels(child);
                        geometryModels.AddRange(childGeometryModels);
                    }

                    break;
                }
                case ModelUIElement3D modelUiElement3D:
                    CollectGeometryModels(modelUiElement3D.Model, geometryModels);
                    break;
            }

            return geometryModels;
        }

        /// <summary>
        /// Collects the geometry models.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="geometryModels">The geometry models.</param>
        private static void CollectGeometryModels(Model3D model, List<GeometryModel3D> geometryModels)
        {
            // Leaves are added directly and a Model3DGroup is descended into; lights, null and any
            // other Model3D are skipped.
            if (model is GeometryModel3D geometryModel3D)
            {
                geometryModels.Add(geometryModel3D);
            }
            else
            {
                if (!(model is Model3DGroup model3DGroup))
                {
                    return;
                }

                foreach (var child in model3DGroup.Children)
                {
                    CollectGeometryModels(child, geometryModels);
                }
            }
        }

        /// <summary>
        /// Generates the visual object for the given descriptor.
        /// </summary>
        /// <param name="kinematicService">The kinematic service.</param>
        /// <param name="visualResourceManager">The visual resource manager.</param>
        /// <param name="descriptorContext">The descriptor context.</param>
        /// <returns>RalveniaRobotBase.</returns>
        public static RalveniaRobotBase GenerateVisualObjectForDescriptor(IKinematicService kinematicService,
            VisualResourceManager visualResourceManager, IRobotDescriptorContext descriptorContext)
        {
            // Stays null, and null is returned, when the descriptor is missing, the kinematic
            // service does not support it, or none of the model checks match.
            RalveniaRobotBase defaultVisual = null;

            var robotDescriptor = descriptorContext.RobotDescriptor;

            if (robotDescriptor == null)
            {
                return null;
            }

            if (kinematicService.IsSupported(robotDescriptor))
            {
                // Looked up once for all models and may be null; the C8 branch below does not take
                // it.
                var headResource = GetHeadResource(descriptorContext, visualResourceManager);

                if (KinematicSolverUtils.IsPf3400Robot(robotDescriptor))
                {
                    defaultVisual = new SollaRa3400Robot(kinematicService, robotDescriptor, headResource);
                }

                if (KinematicSolverUtils.IsPf400Robot(robotDescriptor))
                {
                    defaultVisual = new SollaRa400Robot(kinematicService, robotDescriptor, headResource);
                }
                else if (KinematicSolverUtils.IsC5Robot(robotDescriptor))
                {
                    defaultVisual = new C5Robot(kinematicService, robotDescriptor, headResource);
                }
                else if (KinematicSolverUtils.IsC10Robot(robotDescriptor))
                {
                    defaultVisual = new C10Robot(kinematicService, robotDescriptor, headResource);
                }
                else if (KinematicSolverUtils.IsC8Robot(robotDescriptor))
                {
                    defaultVisual = new C8Robot(kinematicService, robotDescriptor);
                }
                else if (KinematicSolverUtils.IsC3Robot(robotDescriptor))
                {
                    defaultVisual = new C3Robot(kinematicService, robotDescriptor, headResource);
                }
            }

            // Initialize runs only on a robot that was actually built, so callers get either null
            // or an initialized instance.
            defaultVisual?.Initialize();

            return defaultVisual;
        }


        /// <summary>
        /// Gets the head resource.
        /// </summary>
        /// <param name="descriptorContext">The descriptor context.</param>
        /// <param name="visualResourceManager">The visual resource manager.</param>
        /// <returns>VisualResource.</returns>
        private static VisualResource GetHeadResource(IRobotDescriptorContext descriptorContext,
            VisualResourceManager visualResourceManager)
        {
            // Returns the first available resource whose Identifier equals the context's custom
            // head identifier, or null when none matches.
            var headIdentifier = descriptorContext.CustomHeadResourceIdentifier;

            var headResource =
                visualResourceManager.AvailableResources.FirstOrDefault(r => r.Identifier == headIdentifier);

            if (headResource == null)
            {
                return null;
            }

            // FirstOrDefault on an empty FileNames gives null, which IsNullOrEmpty also rejects,
            // so a resource with no files counts as unusable.
            if (string.IsNullOrEmpty(headResource.FileNames.FirstOrDefault()))
            {
                return null;
            }

            return headResource;
        }

        /// <summary>
        /// Generates the gripper visual.
        /// </summary>
        /// <param name="robotDescriptorContext">The robot descriptor context.</param>
        /// <param name="robot">The robot.</param>
        /// <param name="visualResourceManager">The visual resource manager.</param>
        /// <param name="visualObject">The visual object.</param>
        /// <param name="visualResource">The visual resource.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool GenerateGripperVisual(IRobotDescriptorContext robotDescriptorContext,
            RalveniaRobotBase robot, VisualResourceManager visualResourceManager, out VisualObjectBase visualObject,
            out VisualResource visualResource)
        {
            // Both out values are cleared first, so every false return leaves them null.
            visualObject = null;
            visualResource = null;

            var gripperResourceIdentifier = robotDescriptorContext.CustomGripperResourceIdentifier;

            var gripperCadResource = visualResourceManager.AvailableResources.FirstOrDefault(r =>
                r.Identifier == gripperResourceIdentifier);
            if (gripperCadResource == null)
            {
                return false;
            }

            var gripperFolder = visualResourceManager.ResourceFolder;
            // A new link wraps the resource so CreateVisual can resolve its file; CreateVisual
            // returns null when the resource has no first file name or that file is absent on
            // disk.
            var link = new VisualResourceLink();
            link.Resource = gripperCadResource;
            link.ResourceIdentifier = gripperResourceIdentifier;

            var visual = CreateVisual(link);
            if (visual == null)
            {
                return false;
            }

            // CreateVisual copied the link's Position into Location. Both poses are reset to
            // identity here, so the gripper starts at the origin with no drawing offset, and it
            // cannot be selected.
            visual.DrawingOffset = GplTransform.Identity;
            visual.Location = GplTransform.Identity;
            visual.CanSelect = false;

            visualObject = visual;
            visualResource = gripperCadResource;

            return true;
        }

        /// <summary>
        /// Calculates the gripper position.
        /// </summary>
        /// <param name="defaultRobot">The default robot.</param>
        /// <param name="gripperCadResource">The gripper cad resource.</param>
        /// <param name="gripperPosition">The gripper position.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool CalculateGripperPosition(RalveniaRobotBase defaultRobot, VisualResource gripperCadResource,
            out GplTransform gripperPosition)
        {
            // Identity is the out value on every false return. On success the pose is the flange
            // pose composed with the resource's own offset; for example, a flange at Z 300 and an
            // offset at Z 50, neither rotated, give Z 350.
            gripperPosition = GplTransform.Identity;

            // Robots that do not implement IHasFlange, or whose flange pose is not available, give
            // false.
            if (!(defaultRobot is IHasFlange hasFlange))
            {
                return false;
            }

            if (!hasFlange.GetFlangePosition(out var flangePosition))
            {
                return false;
            }

            gripperPosition = flangePosition * gripperCadResource.Offset;
            return true;
        }


        /// <summary>
        /// Hidden rather than Collapsed, so an invisible element keeps its layout space.
        /// </summary>
        public static Visibility GetVisibility(bool isVisible)
        {
            if (!isVisible)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }


        /// <summary>
        /// Creates the visual object.
        /// </summary>
        /// <param name="kinematicService">The kinematic service.</param>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="safetyZoneItem">The safety zone item.</param>
        /// <returns>VisualObjectBase.</returns>
        public static VisualObjectBase CreateVisualObject(IKinematicService kinematicService,
            RobotDescriptor descriptor, SafetyZoneItem safetyZoneItem)
        {
            // Undefined zones produce no visual and return null before any color or shape is
            // built.
            if (safetyZoneItem.Configuration.ZoneType == SafetyZoneType.Undefined)
            {
                return null;
            }

            var color = GetColor(safetyZoneItem);
            //HACK: This is a workaround, because we cant identify the safety zone visual 
            //when the id is 0.
            var id = -100 + 0;

            VisualObjectBase visualObject = null;

            // Keep-out and stay-within variants share a shape and differ only in the color from
            // GetColor. The dimensions are read per shape: Dimension1 is a sphere's radius; a
            // cylinder takes Dimension1 as length and Dimension2 as radius; a box takes Dimension1
            // to Dimension3 as DX, DY and DZ.
            switch (safetyZoneItem.Configuration.ZoneType)
            {
                case SafetyZoneType.SphereKeepOut:
                case SafetyZoneType.SphereStayWithin:
                {
                    visualObject = new SphereVisualObject(id)
                    {
                        Color = color,
                        Radius = safetyZoneItem.Configuration.Dimension1
                    };
                    break;
                }
                case SafetyZoneType.CylinderKeepOut:
                case SafetyZoneType.CylinderStayWithin:
                {
                    visualObject = new CylinderVisualObject(id)
                    {
                        Color = color,
                        Length = safetyZoneItem.Configuration.Dimension1,
                        Radius = safetyZoneItem.Configuration.Dimension2
                    };
                    break;
                }
                case SafetyZoneType.RectangularKeepOut:
                case SafetyZoneType.RectangularStayWithin:
                case SafetyZoneType.RectangularZSpeedRestricted:
                case SafetyZoneType.RectangularXYSpeedRestricted:
                    visualObject = new BoxVisualObject(id)
                    {
                        Color = color,
                        DX = safetyZoneItem.Configuration.Dimension1,
                        DY = safetyZoneItem.Configuration.Dimension2,
                        DZ = safetyZoneItem.Configuration.Dimension3
                    };
                    break;
            }

            // When the kinematic service supports the descriptor, its Cartesian offset is stripped
            // from the zone's configured location before it becomes the visual's Location;
            // otherwise the configured location is used as is.
            var visualLocation = safetyZoneItem.Configuration.Location;
            if (kinematicService.IsSupported(descriptor))
            {
                visualLocation = kinematicService.RemoveKinematicCartesianOffset(descriptor, visualLocation);
            }

            visualObject.Location = visualLocation;
            // Zone visuals are display-only and cannot be selected.
            visualObject.CanSelect = false;

            return visualObject;
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <param name="safetyZoneItem">The safety zone item.</param>
        /// <returns>VisualColor.</returns>
        private static VisualColor GetColor(SafetyZoneItem safetyZoneItem)
        {
            // Stay-within, keep-out and each speed-restricted type get their own fixed color,
            // shared across sphere, cylinder and box. Undefined and any unlisted type keep
            // VisualColor.Default.
            var color = VisualColor.Default;

            switch (safetyZoneItem.Configuration.ZoneType)
            {
                case SafetyZoneType.SphereStayWithin:
                case SafetyZoneType.CylinderStayWithin:
                case SafetyZoneType.RectangularStayWithin:
                    color = new VisualColor(255, 255, 0, 125);
                    break;
                case SafetyZoneType.SphereKeepOut:
                case SafetyZoneType.CylinderKeepOut:
                case SafetyZoneType.RectangularKeepOut:
                    color = new VisualColor(0, 255, 0, 125);
                    break;
                case SafetyZoneType.RectangularZSpeedRestricted:
                    color = new VisualColor(255, 127, 0, 125);
                    break;
                case SafetyZoneType.RectangularXYSpeedRestricted:
                    color = new VisualColor(0, 0, 225, 125);
                    break;
            }

            return color;
        }


        /// <summary>
        /// Creates the visual object.
        /// </summary>
        /// <param name="forceData">The force data.</param>
        /// <returns>VisualObjectBase.</returns>
        public static VisualObjectBase CreateVisualObject(ForceData forceData)
        {
            // A force whose start and end coincide has zero length and yields null instead of a
            // degenerate arrow; the test is an exact zero compare, so very short nonzero forces
            // still draw.
            if ((forceData.Start - forceData.End).Length == 0)
            {
                return null;
            }
            else
            {
                // The radius and head length are fixed whatever the force's magnitude, each
                // channel value is cast to byte, and the arrow cannot be selected.
                return new VectorVisualObject(0)
                {
                    Color = new VisualColor((byte) forceData.Red, (byte) forceData.Green, (byte) forceData.Blue),
                    StartPoint = forceData.Start,
                    EndPoint = forceData.End,
                    Radius = 5,
                    HeadLength = 3,
                    CanSelect = false
                };
            }
        }

        /// <summary>
        /// Intializes the translation object.
        /// </summary>
        /// <param name="wavefrontFileManager">The wavefront file manager.</param>
        /// <param name="translationObject">The translation object.</param>
        /// <param name="parent">The parent.</param>
        public static void InitializeTranslationObject(IWavefrontFileManager wavefrontFileManager,
            TranslationVisualObject translationObject, VisualObjectBase parent)
        {
            // Computed before the switch: the parent's ancestors composed with the parent's own
            // Location, which is the parent's pose in the scene. The gizmo is placed there at the
            // end.
            var parentPosition = GetParentPosition(parent) * parent.Location;

            // Parent types not listed here keep the gizmo's existing axis lengths.
            switch (parent)
            {
                case WavefrontVisualObject wavefrontVisualObject:
                {
                    // A model that cannot be loaded leaves the axis lengths unchanged, but the
                    // gizmo is still moved to the parent's pose.
                    var model = wavefrontFileManager.GetModel(wavefrontVisualObject.Data);
                    if (model != null)
                    {
                        //Calculate size of the model
                        var modelVisual3D = new ModelUIElement3D()
                        {
                            Model = model,
                            Transform = CreateTransformGroup(wavefrontVisualObject.DrawingOffset)
                        };
                        // Bounds are measured with the drawing offset applied, since the model is
                        // wrapped in that transform, so an offset that rotates the mesh changes
                        // SizeX, SizeY and SizeZ.
                        var bounds = Visual3DHelper.FindBounds(modelVisual3D, Transform3D.Identity);

                        //Adapt translation object
                        translationObject.TranslationXAxesLength = bounds.SizeX + 100;
                        // Each axis reaches 100 units beyond the model's extent on that axis.
                        translationObject.TranslationYAxesLength = bounds.SizeY + 100;
                        translationObject.TranslationZAxesLength = bounds.SizeZ + 100;
                    }

                    break;
                }

                case BoxVisualObject boxVisualObject:
                    // Box X and Y use half the size plus 100, while Z uses the full DZ; for
                    // example, DX 200, DY 80 and DZ 50 give 200, 140 and 150.
                    translationObject.TranslationXAxesLength = boxVisualObject.DX / 2 + 100;
                    translationObject.TranslationYAxesLength = boxVisualObject.DY / 2 + 100;
                    translationObject.TranslationZAxesLength = boxVisualObject.DZ + 100;
                    break;
                case SphereVisualObject sphereVisualObject:
                {
                    // A sphere of radius 50 gives 150 on all three axes.
                    var distance = sphereVisualObject.Radius + 100;
                    translationObject.TranslationXAxesLength = distance;
                    translationObject.TranslationYAxesLength = distance;
                    translationObject.TranslationZAxesLength = distance;
                    break;
                }
                case CylinderVisualObject cylinderVisualObject:
                    // Cylinder X and Y follow the radius and Z follows the length, each plus 100.
                    translationObject.TranslationXAxesLength = cylinderVisualObject.Radius + 100;
                    translationObject.TranslationYAxesLength = cylinderVisualObject.Radius + 100;
                    translationObject.TranslationZAxesLength = cylinderVisualObject.Length + 100;
                    break;
            }

            translationObject.Location = parentPosition;
        }

        /// <summary>
        /// Intializes the rotation object.
        /// </summary>
        /// <param name="wavefrontFileManager">The wavefront file manager.</param>
        /// <param name="rotationObject">The rotation object.</param>
        /// <param name="parent">The parent.</param>
        public static void InitializeRotationObject(IWavefrontFileManager wavefrontFileManager,
            RotationVisualObject rotationObject, VisualObjectBase parent)
        {
            // The inner ring diameter is twice the largest extent and the outer adds 50; for
            // example, a box of 100 by 40 by 60 gives 200 and 250. A sphere of radius 80 gives 120
            // and 140 instead. Other parent types, cylinders included, keep the ring's existing
            // diameters.
            switch (parent)
            {
                case WavefrontVisualObject wavefrontVisualObject:
                {
                    var model = wavefrontFileManager.GetModel(wavefrontVisualObject.Data);
                    if (model != null)
                    {
                        //Calculate size of the model
                        var modelVisual3D = new ModelUIElement3D()
                        {
                            Model = model,
                            Transform = CreateTransformGroup(wavefrontVisualObject.DrawingOffset)
                        };
                        // Measured as in InitializeTranslationObject, with the drawing offset
                        // applied.
                        var bounds = Visual3DHelper.FindBounds(modelVisual3D, Transform3D.Identity);
                        var values = new []{bounds.SizeX, bounds.SizeY, bounds.SizeZ};

                        var innerDiameter = 2 * values.Max(d => d);
                        rotationObject.RotationAxisInnerDiameter = innerDiameter;
                        rotationObject.RotationAxisOuterDiameter = innerDiameter + 50;
                    }

                    break;
                }

                case BoxVisualObject boxVisualObject:
                {
                    var values = new[] { boxVisualObject.DX, boxVisualObject.DY, boxVisualObject.DZ };
                    var inner = 2 * values.Max(d => d);
                    rotationObject.RotationAxisInnerDiameter = inner;
                    rotationObject.RotationAxisOuterDiameter = inner + 50;
                    break;
                }
                case SphereVisualObject sphereVisualObject:
                {
                    var inner = sphereVisualObject.Radius * 1.5;
                    var outer = sphereVisualObject.Radius * 1.75;
                    rotationObject.RotationAxisInnerDiameter = inner;
                    rotationObject.RotationAxisOuterDiameter = outer;
                    break;
                }
            }

            // Placed at the parent's scene pose, as for the translation gizmo.
            rotationObject.Location = GetParentPosition(parent) * parent.Location;
        }

        /// <summary>
        /// Builds a ResourceLinkVisualObject for the first file of the link's resource, positioned
        /// at the link's Position. It returns null when the link has no resource, the resource
        /// lists no files, or the file is not found on disk.
        /// </summary>
        public static VisualObjectBase CreateVisual(VisualResourceLink resourceLink)
        {
            var resource = resourceLink.Resource;
            if (resource == null)
            {
                return null;
            }

            var fileName = resource.FileNames.FirstOrDefault();
            if (fileName == null)
            {
                return null;
            }

            // The file name is joined onto the resource's folder, and File.Exists returns false
            // for paths that are missing or cannot be accessed.
            var filePath = Path.Combine(VisualResource.GetResourceFolder(resource, true), fileName);

            if (!File.Exists(filePath))
            {
                return null;
            }

            var visualObject = new ResourceLinkVisualObject(resourceLink, filePath) {Location = resourceLink.Position};

            return visualObject;
        }

        /// <summary>
        /// Gets the absolute position.
        /// </summary>
        /// <param name="visualObjectBase">The visual object base.</param>
        /// <returns>GplTransform.</returns>
        public static GplTransform GetParentPosition(VisualObjectBase visualObjectBase)
        {
            // Walks up from the object's parent and prepends each ancestor's Location, so the
            // result is root * ... * grandparent * parent and leaves out the object's own
            // Location; an object with no parent gets identity. For example, with parent P under
            // root R, the first pass gives P.Location and the second gives R.Location *
            // P.Location.
            var parentPosition = GplTransform.Identity;
            var list = new List<VisualObjectBase>{visualObjectBase};

            for (var visualObjectParent = visualObjectBase.Parent; visualObjectParent != null; visualObjectParent = visualObjectParent.Parent)
            {
                // The visited list, seeded with the object itself, stops the walk if the Parent
                // chain loops back, keeping the poses gathered so far instead of looping forever.
                if (list.Contains(visualObjectParent))
                {
                    break;
                }
                // Left-multiplying keeps the ancestors outermost; swapping the operands would
                // compose the chain child-first.
                parentPosition = visualObjectParent.Location * parentPosition;
                list.Add(visualObjectParent);
            }

            return parentPosition;
        }
    }
}
