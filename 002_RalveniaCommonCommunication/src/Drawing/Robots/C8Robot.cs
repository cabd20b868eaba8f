/*
 * Builds the drawable model of a C8 robot from Wavefront OBJ files. InitializeJoints always adds
 * seven joints, J0 to J6, and only J1's model varies, with the column length read from the
 * descriptor. GetJointDrawingPositions returns seven transforms in that same order.
 * GetVisualForKinematicJoint maps kinematic joint n to Joints[n + 1] and gives each joint its axis
 * type and handle orientation. GetFlangePosition reuses that mapping for the mounting joint to
 * place the flange.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;


namespace Ralvenia.Common.Communication.Drawing.Robots
{
	public class C8Robot : RalveniaRobotBase, IHasFlange
	{
		#region constructors

		/// <summary>
		/// MountingJoint = 6 makes GetFlangePosition use kinematic joint 5, drawn by Joints[6].
		/// </summary>
		public C8Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor) : base(kinematicService, robotDescriptor)
		{
			this.kinematicService			= kinematicService;
			JointRotationDefaultHandleSize	= 250;
			MountingJoint					= 6;
		}
		#endregion

		#region helper methods

		protected override void InitializeJoints()
		{
			// The column length read here is later used by GetJ1Configuration and
			// InitializeCorporateLogos.
			SolverRP4R.GetC8DescriptorDetails(Descriptor, out zColumnLength);

			// J0
			var obj = new WavefrontVisualObject(GetJointFile(ModelName, "0", "Joint"));
			AddJoint(obj);

			// J1
			string configuration = GetJ1Configuration();
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "1", "Joint", configuration));
			AddJoint(obj);

			// J2
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "2", "Joint"));
			AddJoint(obj);

			// J3
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "3", "Joint"));
			AddJoint(obj);

			// J4
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "4", "Joint"));
			AddJoint(obj);

			// J5
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "5", "Joint"));
			AddJoint(obj);

			// J6
			obj = new WavefrontVisualObject(GetJointFile(ModelName, "6", "Joint"));
			AddJoint(obj);
		}


		protected override void InitializeRobotLogos()
		{
			// Two logos are placed mirror-wise at y = -71 and y = +71, one turned 180 degrees
			// about Y.
			GplTransform offset = new GplTransform(115, -71, 0, 0, 0, 0) * GplTransform.RX(-90) * GplTransform.RY(0);
			var logo = new SollaRaLogoDetails(4, offset, false);

			AddLogo(logo);

			offset = new GplTransform(115, 71, 0, 0, 0, 0) * GplTransform.RX(-90) * GplTransform.RY(180);
			logo = new SollaRaLogoDetails(4, offset, false);

			AddLogo(logo);
		}


		protected override void InitializeCorporateLogos()
		{
			GplTransform offset = null;

			// The logo height grows with the column: Short gives 210 + 500 = 710, Medium 1210 and
			// Tall 1630; any other value keeps 210.
			int y = 210;
			switch (zColumnLength)
			{
				case CSeriesZColumnLength.Short:
					y += 500;
					break;

				case CSeriesZColumnLength.Medium:
					y += 1000;
					break;

				case CSeriesZColumnLength.Tall:
					y += 1420;
					break;
			}

			offset = new GplTransform(0, 105.25, y, 0, 0, 0) * GplTransform.RX(90) * GplTransform.RZ(180);

			const double Width = 101.6;
			CorporateLogoDetails logo = new CorporateLogoDetails(1, offset, Width);
			logo.Scale = 2;
			AddLogo(logo);
		}


		protected override void InitializeWorkVolume()
		{
			GplVector mountingOffset = kinematicService.GetMountingOffset(Descriptor);

			string configurationJ1 = GetJ1Configuration();
			// For example, a Tall column gives "C8_WorkVolume_1420.obj".
			string fileName = "C8_WorkVolume_" + configurationJ1 + ".obj";
			string file = GetFileResource(ModelName, fileName);

			WorkVolume = new WavefrontVisualObject(file, int.MaxValue);
			WorkVolume.DrawingOffset = new GplTransform(mountingOffset);
			WorkVolume.CanSelect = false;
		}


		protected override GplTransform[] GetJointDrawingPositions()
		{
			// The heights add up along Z: J1 and J2 both sit at 186, J3 at 103.5, and the last two
			// entries at 149.
			const int J1Height = 186;

			const int J2Length = 0;
			const double J3Length = -82.5;
			const double J4Length = 45.5;
			const double J6Length = 122.62;
			const int J5Length = 81;

			var jointPositions = new GplTransform[]
			{
				new GplTransform(0, 0, 0),
				new GplTransform(0, 0, J1Height),
				new GplTransform(0, 0, J1Height + J2Length),
				new GplTransform(0, 0, J1Height + J2Length + J3Length),
				new GplTransform(0, 0, J1Height + J2Length + J3Length + J4Length),
				new GplTransform(0, 0, J1Height + J2Length + J3Length + J4Length)
			};

			// Only the fifth entry gets an extra offset: it is pushed 122.62 along X after its
			// joint position is applied.
			GplTransform[] jointOffsets = new GplTransform[]
			{
				GplTransform.Identity,
				GplTransform.Identity,
				GplTransform.Identity,
				GplTransform.Identity,
				new GplTransform(J6Length, 0, 0),
				GplTransform.Identity
			};

			GplTransform[] drawingPositions = GetJointPositions();
			var transforms = new List<GplTransform>();

			const int maxJoints = 6;
			for (int index = 0; index < maxJoints; index++)
			{
				var position = drawingPositions[index];
				var shift = jointPositions[index];
				var offset = jointOffsets[index];

				var transform = shift * position * offset;
				transforms.Add(transform);
			}

			// The seventh transform has no joint position of its own; it is the sixth transform
			// moved 81 further along X, so the result has seven entries to match the seven joints.
			var j5 = transforms.Last() * new GplTransform(J5Length, 0, 0);
			transforms.Add(j5);

			return transforms.ToArray();
		}


		public override bool GetVisualForKinematicJoint(int kinematicJointNumber, out WavefrontVisualObject jointVisualObject, out JointMotorType jointAxisType, out GplTransform orientation)
		{
			orientation = GplTransform.Identity;
			jointVisualObject = null;
			jointAxisType = JointMotorType.Unknown;

			int kinematicJointMask = (1 << kinematicJointNumber);
			// Example: kinematic joint 5 has mask 32 and uses Joints[6]. It is reported only if
			// bit 32 is set in AxisMask and Joints has at least seven entries.
			int jointNumber = kinematicJointNumber + 1;
			if (jointNumber < 0 || jointNumber > Joints.Length - 1 || (Descriptor.AxisMask & kinematicJointMask) == 0)
				return false;

			jointVisualObject = Joints[jointNumber];


			// Kinematic joint 1 is the linear axis. Joints 3 and 5 turn their rotation handle
			// about Y and joint 4 about X, and every other joint keeps the identity orientation.
			switch (kinematicJointNumber)
			{
				case 1:
					jointAxisType = JointMotorType.Linear;
					orientation = new GplTransform(100, 0, 0);
					break;

				case 3:
					jointAxisType = JointMotorType.Rotary;
					orientation = GplTransform.RY(90);
					break;

				case 4:
					jointAxisType = JointMotorType.Rotary;
					orientation = GplTransform.RX(90);
					break;

				case 5:
					jointAxisType = JointMotorType.Rotary;
					orientation = GplTransform.RY(90);
					break;

				default:
					jointAxisType = JointMotorType.Rotary;
					break;
			}

			return true;
		}
		#endregion

		#region IHasFlange

		/// <summary>
		/// Places the flange at the mounting joint's drawn location, turned by that joint's handle
		/// orientation and then by its current angle about Z. It returns false, leaving position at
		/// identity, when that joint is not in AxisMask.
		/// </summary>
		public bool GetFlangePosition(out GplTransform position)
		{
			position = GplTransform.Identity;

			WavefrontVisualObject jointObject;
			GplTransform orientation;
			JointMotorType motorType;
			if (!GetVisualForKinematicJoint(MountingJoint - 1, out jointObject, out motorType, out orientation))
				return false;

			// MountingJoint - 1 indexes JointPositions, so for the value 6 it reads the sixth
			// entry, index 5.
			double angle = JointPositions.ToArray()[MountingJoint - 1];
			var jointPosition = jointObject.Location;


			position = new GplTransform(jointPosition) * orientation * GplTransform.RZ(angle);
			return true;
		}


		public int MountingJoint { get; private set; }
		#endregion

		#region class data

		private const string ModelName = "C8";

		private readonly IKinematicService kinematicService;

		private CSeriesZColumnLength zColumnLength;
		#endregion

		/// <summary>
		/// The same suffix selects both the J1 model and the work-volume file. Short and any
		/// unlisted length give "500".
		/// </summary>
		private string GetJ1Configuration()
		{
			string config;

			switch (zColumnLength)
			{
				case CSeriesZColumnLength.Medium:
					config = "1000";
					break;

				case CSeriesZColumnLength.Tall:
					config = "1420";
					break;

				default:
					config = "500";
					break;
			}

			return config;
		}
	}
}
