/*
 * Provides a base for a drawable robot built from per-joint Wavefront meshes. Initialize runs a
 * fixed sequence: the subclass registers meshes through AddJoint, optional hooks add logos and a
 * work volume, and then each mesh is placed. Setting JointPositions copies values into a fixed
 * 12-slot array and places the meshes again through the subclass's GetJointDrawingPositions. That
 * method can call GetJointPositions to run the kinematic service on the descriptor and the current
 * values. The joint, offset and logo lists are guarded by one lock and exposed only as copies.
 * Static helpers build CAD file paths under the entry assembly's directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
    public abstract class RalveniaRobotBase : VisualObjectBase
    {
        #region +++++ Constants ++++++++++++++++++++++++++++++++++++++++++++++

        public const string Head_23NResource = "23N Head";
        public const string Head_23NDualResource = "23NDual Head";
        public const string Head_60NResource = "60N Head";

        #endregion

        #region +++++ Public Properties ++++++++++++++++++++++++++++++++++++++

        public RobotDescriptor Descriptor { get; private set; }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate while joints are being
        /// added. The copy holds the same mesh objects, so setting Location on an element moves the
        /// registered joint.
        /// </summary>
        public WavefrontVisualObject[] Joints
        {
            get
            {
                lock (lockObject)
                {
                    return joints.ToArray();
                }
            }
        }

        public WavefrontVisualObject WorkVolume { get; protected set; }

        public double[] JointPositions
        {
            // Returns a copy, so editing the returned array has no effect; assign a new array to
            // apply changes.
            get => jointPositions.ToArray();
            set
            {
                // SequenceEqual also compares lengths, so an array shorter than 12 always counts
                // as changed, even when its values match. A null value throws
                // ArgumentNullException.
                if (!jointPositions.SequenceEqual(value))
                {
                    /*
                     * Expected number of elements is constant - 12 for all Ralvenia robots.
                     * If there is insufficient number of positions supplied, use partial 
                     * param array and perform calculations only for available number of 
                     * pararmeters.
                     * */

                    var modelCount = value.Length < jointPositions.Length ? value.Length : jointPositions.Length;
                    // Only the overlap is copied. With 6 values, slots 0–5 are overwritten and
                    // slots 6–11 keep their earlier values. With 14 values, only the first 12 are
                    // used.
                    Array.Copy(value, jointPositions, modelCount);
                    // Meshes are repositioned before the notification, so listeners already see
                    // the moved joints.
                    UpdateJointDrawingPositions();
                    OnPropertyChanged(nameof(JointPositions));
                }
            }
        }

        protected GplTransform[] ResourceOffsets
        {
            get
            {
                // Entries match Joints index for index, because AddJoint appends to both lists
                // together.
                return resourceOffsets.ToArray();
            }
        }

        public GplTransform RobotOrigin
        {
            get => robotOrigin;
            set => UpdateValue(value, ref robotOrigin);
        }

        public double JointRotationDefaultHandleSize { get; protected set; }

        public double JointRotationDefaultWidth { get; protected set; }

        public LogoDetails[] Logos
        {
            get
            {
                lock (lockObject)
                {
                    return logos.ToArray();
                }
            }
        }

        #endregion

        #region +++++ Private Fields ++++++++++++++++++++++++++++++++++++++++

        /// <summary>
        /// The length is fixed at 12 by the constructor. Its contents change only in place, through
        /// the JointPositions setter.
        /// </summary>
        private readonly double[] jointPositions;

        private readonly IKinematicService kinematicService;
        /// <summary>
        /// Guards joints, resourceOffsets and logos. jointPositions is read and written without it.
        /// </summary>
        private readonly object lockObject;

        private readonly List<WavefrontVisualObject> joints;
        private readonly List<GplTransform> resourceOffsets;
        private readonly List<LogoDetails> logos;

        private GplTransform robotOrigin;

        #endregion

        #region +++++ Constructors +++++++++++++++++++++++++++++++++++++++++++

        public RalveniaRobotBase(IKinematicService kinematicService, RobotDescriptor robotDescriptor) : base(0)
        {
            this.kinematicService = kinematicService;

            Descriptor = robotDescriptor;

            lockObject = new object();
            joints = new List<WavefrontVisualObject>();
            resourceOffsets = new List<GplTransform>();

            jointPositions = new double[12];
            // All 12 joint values start at 0 and the origin starts at identity until callers set
            // them.
            robotOrigin = GplTransform.Identity;

            logos = new List<LogoDetails>();

            JointRotationDefaultHandleSize = 180;
            JointRotationDefaultWidth = 80;
        }

        #endregion

        #region +++++ Public methods ++++++++++++++++++++++++++++++++++++++++

        /// <summary>
        /// Builds "&lt;entry assembly dir&gt;\CAD\&lt;modelName&gt;\&lt;fileName&gt;" with literal
        /// backslash separators. For example, ("Heads", "60N Head.obj") gives
        /// "&lt;dir&gt;\CAD\Heads\60N Head.obj".
        /// </summary>
        public static string GetFileResource(string modelName, string fileName)
        {
            var currentRootDirectory = FileUtils.GetAssemblyDirectory(Assembly.GetEntryAssembly());
            var fullFileName = Path.Combine(currentRootDirectory, $@"CAD\{modelName}\{fileName}");

            return fullFileName;
        }

        public static string GetJointFile(string modelName, string jointNumber, string jointName = "Joint", string postFix = null)
        {
            string fileName;

            // A null or empty postFix is handled the same way. For example, ("M1", "2") gives
            // "M1_Joint2.obj", and with postFix "L" it gives "M1_Joint2_L.obj", both in CAD\M1.
            if (string.IsNullOrEmpty(postFix))
            {
                fileName = $"{modelName}_{jointName}{jointNumber}.obj";
            }
            else
            {
                fileName = $"{modelName}_{jointName}{jointNumber}_{postFix}.obj";
            }

            return GetFileResource(modelName, fileName);
        }

        public static string GetHeadFile(string headName)
        {
            // Passing a head constant such as Head_60NResource resolves to "CAD\Heads\60N
            // Head.obj".
            return GetFileResource("Heads", $"{headName}.obj");
        }

        public static void GetTransverseFile(string transverseName, out string transverseFileName, out string carriageMountFileName)
        {
            // Both files are under CAD\Rails. For example, transverseName "3000" gives
            // "transverse3000.obj", while the carriage mount file stays the same for every name.
            transverseFileName = GetFileResource("Rails", $"transverse{transverseName}.obj");
            carriageMountFileName = GetFileResource("Rails", "transverse_Carriage.obj");
        }

        #endregion

        #region +++++ Abstract +++++++++++++++++++++++++++++++++++++++++++++++

        /// <summary>
        /// Initializes joint renderings. Called within Initialize()
        /// </summary>
        protected abstract void InitializeJoints();

        /// <summary>
        /// Gets drawing positions for all joints
        /// </summary>
        /// <returns>
        /// Array of drawind positions. Number of elements is the same as in <see cref="Joints"/>
        /// </returns>
        protected abstract GplTransform[] GetJointDrawingPositions();

        #endregion

        #region ++++++++ Public methods ++++++++++++++++++++++++++++++++++++++

        public void Initialize()
        {
            // The order matters: joints must be registered before UpdateJointDrawingPositions
            // places them. The logo and work volume hooks do nothing unless overridden.
            InitializeJoints();
            InitializeRobotLogos();
            InitializeCorporateLogos();
            InitializeWorkVolume();
            UpdateJointDrawingPositions();
        }

        #endregion

        #region ++++++++ Protected methods ++++++++++++++++++++++++++++++++++

        protected virtual void InitializeRobotLogos() { }
        protected virtual void InitializeCorporateLogos() { }
        protected virtual void InitializeWorkVolume() { }

        protected void AddJoint(WavefrontVisualObject jointRenderer)
        {
            // Use this overload when the mesh needs no resource offset; identity keeps the offset
            // list aligned with Joints.
            AddJoint(jointRenderer, GplTransform.Identity);
        }

        protected void AddJoint(WavefrontVisualObject jointRenderer, GplTransform resourceOffset)
        {
            // Both adds happen under one lock, so index i in Joints always matches index i in
            // ResourceOffsets.
            lock (lockObject)
            {
                joints.Add(jointRenderer);
                resourceOffsets.Add(resourceOffset);
            }
        }

        protected void AddLogo(LogoDetails logoDetails)
        {
            lock (lockObject)
            {
                logos.Add(logoDetails);
            }
        }

        protected virtual void UpdateJointDrawingPositions()
        {
            var kinematicPositions = GetJointDrawingPositions();

            // This local shadows the field and holds a locked snapshot.
            var joints = Joints;
            // Positions are paired with joints by index, and only the shorter count is used. For
            // example, 7 positions and 6 joints place 6 meshes and ignore the extra position.
            var jointCount = Math.Min(kinematicPositions.Length, joints.Length);

            for (int i = 0; i < jointCount; i++)
            {
                joints[i].Location = kinematicPositions[i];
            }
        }

        protected GplTransform[] GetJointPositions()
        {
            // Runs the kinematic service on the descriptor and the current joint values.
            // Subclasses can call it, for example from GetJointDrawingPositions.
            kinematicService.CalculateJointPositions(Descriptor, jointPositions, out GplTransform[] drawingPositions);

            return drawingPositions;
        }

        #endregion

        #region +++++ IVisibleObject implementation ++++++++++++++++++++++++++

        /// <summary>
        /// Subclasses define how a kinematic joint number maps to its mesh, motor type and
        /// orientation.
        /// </summary>
        public abstract bool GetVisualForKinematicJoint(
            int kinematicJointNumber,
            out WavefrontVisualObject jointVisualObject,
            out JointMotorType jointAxisType,
            out GplTransform orientation);

        #endregion
    }
}
