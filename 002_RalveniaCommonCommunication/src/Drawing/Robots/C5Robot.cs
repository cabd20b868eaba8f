/*
 * Builds the drawable model of a C5 robot from Wavefront OBJ files and places each part with a
 * transform. InitializeJoints reads the column length, transverse axis length and mount, and head
 * type from the descriptor into fields. It then adds the joint visuals in a fixed order: the base,
 * three arm joints, an optional head, and an optional rail and carriage. The logo, work-volume and
 * drawing-position methods read those same fields, so they depend on InitializeJoints having run.
 * GetJointDrawingPositions returns one transform per added joint in the same order.
 * GetVisualForKinematicJoint maps a kinematic joint number onto that list and reports the joint's
 * axis type and handle orientation.
 */
using System.IO;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;


namespace Ralvenia.Common.Communication.Drawing.Robots
{
	public class C5Robot : RalveniaRobotBase
	{
		#region constructors

		/// <summary>
		/// customHeadResource may be null, and then the built-in head model for the descriptor's
		/// head type is drawn; headIndex starts at -1, meaning no head slot, until InitializeJoints
		/// adds a head.
		/// </summary>
		public C5Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource) : base(kinematicService, robotDescriptor)
		{
			this.kinematicService = kinematicService;
			JointRotationDefaultHandleSize	= 250;
			this.customHeadResource			= customHeadResource;
			headIndex						= -1;
		}
		#endregion

		#region helper methods


		/// <summary>
		/// A Generic head counts as no head, so no head visual is added and only four joints get
		/// drawing positions.
		/// </summary>
		private bool HasHead
		{
			get
			{
				return head != C5Head.Generic;
			}
		}


		private bool HasTransverseAxis
		{
			get
			{
				return transverseLength != C5TransverseLength.None;
			}
		}


		/// <summary>
		/// The order of the AddJoint calls fixes the joint indices used elsewhere: 0 to 3 are J0 to
		/// J3, 4 is the head when present, and the rail and carriage always come last.
		/// </summary>
		protected override void InitializeJoints()
		{
			SolverRPRR.GetC5DescriptorDetails(Descriptor, out zColumnLength, out transverseLength, out transverseMount, out head);

			// J0
			string file = GetJointFile(ModelName, "0", "Joint");
			var obj = new WavefrontVisualObject(file);
			AddJoint(obj);

			// J1
			string j1Type = GetJ1Configuration();
			file = GetJointFile(ModelName, "1", "Joint", j1Type);
			obj = new WavefrontVisualObject(file);
			AddJoint(obj);

			// J2
			file = GetJointFile(ModelName, "2", "Joint");
			obj = new WavefrontVisualObject(file);
			AddJoint(obj);

			// J3
			file = GetJointFile(ModelName, "3", "Joint");
			obj = new WavefrontVisualObject(file);
			AddJoint(obj);

			// Head
			if (HasHead)
			{
				// Records the head's slot so GetVisualForKinematicJoint can find its resource
				// offset in ResourceOffsets.
				headIndex = 4;
				GplTransform offset;
				// A custom head is loaded from the first file name in its resource folder, and its
				// own Offset is passed to AddJoint; the built-in head uses the identity offset.
				if (customHeadResource != null)
				{
					string resource = customHeadResource.FileNames[0];
					file = Path.Combine(VisualResource.GetResourceFolder(customHeadResource, true), resource);
					offset = customHeadResource.Offset;
					obj = new WavefrontVisualObject(file);
				}
				else
				{
					offset = GplTransform.Identity;
					file = GetHeadFile(GetHeadName());
					obj = new WavefrontVisualObject(file);
				}

				AddJoint(obj, offset);
			}

			// Transverse Axis
			if (HasTransverseAxis)
			{
				string carriageFile;
				// For example, TwoMeter loads "transverse2000.obj" from "Rails"; the carriage file
				// is the same for every length.
				GetC5TransverseFile(GetTransverseAxisLength(), out file, out carriageFile);

				obj = new WavefrontVisualObject(file);
				AddJoint(obj);

				obj = new WavefrontVisualObject(carriageFile);
				AddJoint(obj);
			}
		}


		protected override void InitializeRobotLogos()
		{
			// Two logos are placed mirror-wise at y = -45.75 and y = +45.75, turned 5 and 175
			// degrees about Y.
			GplTransform offset = new GplTransform(175, -45.75, 25, 0, 0, 0) * GplTransform.RX(-90) * GplTransform.RY(5);
			var logo = new SollaRaLogoDetails(3, offset, true);
			logo.Scale = 0.75;

			AddLogo(logo);

			offset = new GplTransform(175, 45.75, 25, 0, 0, 0) * GplTransform.RX(-90) * GplTransform.RY(175);
			logo = new SollaRaLogoDetails(3, offset, true);
			logo.Scale = 0.75;

			AddLogo(logo);
		}


		protected override void InitializeCorporateLogos()
		{
			GplTransform offset = null;

			// The logo height grows with the column: Short gives 325 + 400 = 725, Medium 1075 and
			// Tall 1485; any other value keeps 325.
			int y = 325;
			switch (zColumnLength)
			{
				case C5ZColumnLength.Short:
					y += 400;
					break;

				case C5ZColumnLength.Medium:
					y += 750;
					break;

				case C5ZColumnLength.Tall:
					y += 1160;
					break;
			}

			offset = new GplTransform(5, 91, y, 0, 0, 0) *GplTransform.RX(90) * GplTransform.RZ(180);

			const double Width = 101.6;
			CorporateLogoDetails logo = new CorporateLogoDetails(1, offset, Width);
			logo.Scale = 2;
			AddLogo(logo);
		}


		protected override void InitializeWorkVolume()
		{
			GplVector mountingOffset = kinematicService.GetMountingOffset(Descriptor);

			string configurationJ1 = GetJ1Configuration();
			string fileName = "C5_WorkVolume_" + configurationJ1 + ".obj";
			string file = GetFileResource(ModelName, fileName);
			// When no work-volume file exists for this column length, WorkVolume is left as it
			// was.
			if (!File.Exists(file))
				return;
		
			WorkVolume = new WavefrontVisualObject(file, int.MaxValue);
			WorkVolume.DrawingOffset = new GplTransform(mountingOffset);
			WorkVolume.CanSelect = false;
		}


		protected override GplTransform[] GetJointDrawingPositions()
		{
			// These constants build cumulative heights along Z: J1 at 96, J2 at 270.5, J3 at
			// 218.5, and the head at 158.5 for DualHead23N, 154.5 for SingleHead60N, and 176.5
			// otherwise.
			const int J1Height = 96;
			const double J2Length = 174.5;
			const int J3Length = -52;

			double J4length;
			switch (head)
			{
				case C5Head.DualHead23N:
					J4length = -60;
					break;
				case C5Head.SingleHead60N:
					J4length = -64;
					break;
				default:
					J4length = -42;
					break;
			}

			double transverseHeight = HasTransverseAxis ? 126.2 : 0.0;

			GplTransform[] jointOffsets = new GplTransform[]
			{
				new GplTransform(0, 0, 0),
				new GplTransform(0, 0, J1Height),
				new GplTransform(0, 0, J1Height + J2Length),
				new GplTransform(0, 0, J1Height + J2Length + J3Length),
				new GplTransform(0, 0, J1Height + J2Length + J3Length + J4length),
				new GplTransform(0, 0, -transverseHeight)
			};

			GplTransform[] jointPositions = GetJointPositions();
			GplTransform[] resourceOffsets = ResourceOffsets;
			var transforms = new System.Collections.Generic.List<GplTransform>();
			// Only the base, the three arm joints and an existing head are placed in this loop;
			// the rail and carriage are appended after it.
			int count = HasHead ? 5 : 4;
			for (int index = 0; index < count; index++)
			{
				var position = jointPositions[index];
				var shift = jointOffsets[index];
				var resourceOffset = resourceOffsets[index];
				// The fixed height shift is applied first, then the live joint position, then the
				// per-joint resource offset.
				var transform = shift * position * resourceOffset;

				transforms.Add(transform);
			}

			// The rail and carriage are appended in the same order InitializeJoints added them.
			// Both are shifted 45 back along X, and both are turned 90 degrees about Z for a
			// Rotated mount.
			if (HasTransverseAxis)
			{
				int mountOffset = -45;
				var mountTransform = new GplTransform(mountOffset, 0, -transverseHeight);
				// The carriage follows the base joint's current position, while the rail only
				// takes the fixed offset and stays where it is.
				var basePositon = jointPositions[0] * new GplTransform(mountOffset, 0, 0);
				
				if (transverseMount == C5TransverseMount.Rotated)
				{
					mountTransform *= GplTransform.RZ(90);
					basePositon *= GplTransform.RZ(90);
				}

				transforms.Add(mountTransform);
				transforms.Add(basePositon);
				
				RobotOrigin = jointPositions[0];
			}

			return transforms.ToArray();
		}


		public override bool GetVisualForKinematicJoint(int kinematicJointNumber, out WavefrontVisualObject jointVisualObject, out JointMotorType jointAxisType, out GplTransform orientation)
		{
			orientation = GplTransform.Identity;
			jointVisualObject = null;
			jointAxisType = JointMotorType.Unknown;

			// Kinematic joint n is drawn by Joints[n + 1], because Joints[0] is the base. Example:
			// kinematic joint 2 has mask 4 and uses Joints[3], and it is reported only if bit 4 is
			// set in AxisMask.
			int kinematicJointMask = (1 << kinematicJointNumber);
			int jointNumber = kinematicJointNumber + 1;
			if (jointNumber < 0 || jointNumber > Joints.Length - 1 || (Descriptor.AxisMask & kinematicJointMask) == 0)
				return false;

			jointVisualObject = Joints[jointNumber];
			// Kinematic joint 1 is tested first, so it is always linear, even when a transverse
			// axis is present.
			if (kinematicJointNumber == 1)
			{
				jointAxisType = JointMotorType.Linear;
				orientation = new GplTransform(100, 0, 0);
			}
			else if (HasTransverseAxis && jointNumber == Joints.Length - 1)
			{
				jointAxisType = JointMotorType.Linear;
				if (transverseMount == C5TransverseMount.Rotated)
					orientation = GplTransform.RY(90) * new GplTransform(0, 0, 50);
				else
					orientation = GplTransform.RY(-90) * new GplTransform(0, 0, 50);
			}
			else
			{
				// Only the head's joint, at kinematic number 3, with a custom head takes the
				// negated resource offset. When there is no head, headIndex - 1 is -2 and never
				// matches.
				if (kinematicJointNumber == headIndex - 1 && customHeadResource != null)
					orientation = -ResourceOffsets[headIndex];

				jointAxisType = JointMotorType.Rotary;
			}
			return true;
		}


		/// <summary>
		/// The same suffix selects both the J1 model and the work-volume file, so the two always
		/// agree. Short and any unlisted length give "400".
		/// </summary>
		private string GetJ1Configuration()
		{
			string config;

			switch (zColumnLength)
			{
				case C5ZColumnLength.Medium:
					config = "750";
					break;

				case C5ZColumnLength.Tall:
					config = "1160";
					break;

				default:
					config = "400";
					break;
			}

			return config;
		}


		private string GetTransverseAxisLength()
		{
			string transverseName;

			switch (transverseLength)
			{
				case C5TransverseLength.OnePointFiveMeter:
					transverseName = "1500";
					break;

				case C5TransverseLength.TwoMeter:
					transverseName = "2000";
					break;

				default:
					transverseName = "1000";
					break;
			}

			return transverseName;
		}


		/// <summary>
		/// Maps the head type to the base-class resource name of its model; Generic shares the
		/// single 23N model.
		/// </summary>
		private string GetHeadName()
		{
			string headName = string.Empty;

			switch (head)
			{
				case C5Head.Generic:
				case C5Head.SingleHead23N:
					headName = Head_23NResource;
					break;

				case C5Head.DualHead23N:
					headName = Head_23NDualResource;
					break;

				case C5Head.SingleHead60N:
					headName = Head_60NResource;
					break;
			}

			return headName;
		}
		
		static private void GetC5TransverseFile(string transverseName, out string transverseFileName, out string carriageMountFileName)
		{
			transverseFileName = GetFileResource("Rails", "transverse" + transverseName + ".obj");
			carriageMountFileName = GetFileResource("Rails", "transverse_C5_Carriage.obj");
		}
		#endregion

		#region class data


		private const string ModelName = "C5";
		#endregion

		#region members

		private readonly IKinematicService kinematicService;

		private readonly VisualResource customHeadResource;

		/// <summary>
		/// The next four fields are filled by InitializeJoints from the descriptor and read by all
		/// later drawing methods.
		/// </summary>
		private C5ZColumnLength zColumnLength;

		private C5TransverseLength transverseLength;
		
		private C5TransverseMount transverseMount;

		private C5Head head;

		/// <summary>
		/// Holds -1 when there is no head, and 4 when InitializeJoints added one.
		/// </summary>
		private int headIndex;
		#endregion
	}
}
