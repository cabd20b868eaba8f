using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
	/// <summary>
	/// Display model shared by the four-axis arms (C3, C10, PF400, PF3400): J0–J3 drawn at the
	/// kinematic joint frames, then the head when one is fitted (index 4), then the rail and its
	/// carriage when a transverse axis is fitted. Meshes are read from CAD\{ModelName}.
	/// </summary>
	public abstract class HeadedArmRobotBase : RalveniaRobotBase
	{
		#region constructors

		protected HeadedArmRobotBase(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource)
			: base(kinematicService, robotDescriptor)
		{
			this.kinematicService = kinematicService;
			this.customHeadResource = customHeadResource;
			JointRotationDefaultHandleSize = 250;
			headIndex = -1;
		}
		#endregion

		#region abstract

		/// <summary>Folder and file prefix of the meshes, e.g. "C3".</summary>
		protected abstract string ModelName { get; }

		/// <summary>The kinematic joint that slides (the column).</summary>
		protected abstract int LinearJoint { get; }

		/// <summary>Reads the column, size, head and rail options from the descriptor.</summary>
		protected abstract void ReadDescriptor();

		/// <summary>Postfix of the column mesh, e.g. "750".</summary>
		protected abstract string ColumnConfiguration { get; }

		/// <summary>Postfix of the two link meshes; null for the standard links.</summary>
		protected virtual string LinkConfiguration => null;

		/// <summary>The head resource of the fitted head; null when no head model is drawn.</summary>
		protected abstract string HeadName { get; }

		/// <summary>Rail length name, e.g. "1000"; null when there is no rail.</summary>
		protected virtual string TransverseLength => null;

		protected virtual bool IsTransverseRotated => false;
		#endregion

		#region helper methods

		private bool HasHead => customHeadResource != null || HeadName != null;

		private bool HasTransverseAxis => TransverseLength != null;

		/// <summary>Maps the shared head numbering (None 0, Generic 1, 23N 2, dual 23N 3, 60N 4).</summary>
		protected static string GetHeadName(int head)
		{
			switch (head)
			{
				case 2: return Head_23NResource;
				case 3: return Head_23NDualResource;
				case 4: return Head_60NResource;
				default: return null;
			}
		}

		/// <summary>Rail names of the shared numbering (None 0, 1 m, 1.5 m, 2 m).</summary>
		protected static string GetTransverseName(int length)
		{
			switch (length)
			{
				case 1: return "1000";
				case 2: return "1500";
				case 3: return "2000";
				default: return null;
			}
		}

		protected override void InitializeJoints()
		{
			ReadDescriptor();

			AddJoint(new WavefrontVisualObject(GetJointFile(ModelName, "0")));
			AddJoint(new WavefrontVisualObject(GetJointFile(ModelName, "1", "Joint", ColumnConfiguration)));
			AddJoint(new WavefrontVisualObject(GetJointFile(ModelName, "2", "Joint", LinkConfiguration)));
			AddJoint(new WavefrontVisualObject(GetJointFile(ModelName, "3", "Joint", LinkConfiguration)));

			if (HasHead)
			{
				headIndex = 4;
				if (customHeadResource != null)
				{
					// Only the first file of a custom head is drawn; its offset is undone again in
					// GetVisualForKinematicJoint.
					string file = Path.Combine(VisualResource.GetResourceFolder(customHeadResource, true), customHeadResource.FileNames[0]);
					AddJoint(new WavefrontVisualObject(file), customHeadResource.Offset);
				}
				else
				{
					AddJoint(new WavefrontVisualObject(GetHeadFile(HeadName)));
				}
			}

			if (HasTransverseAxis)
			{
				GetTransverseFile(TransverseLength, out string railFile, out string carriageFile);
				AddJoint(new WavefrontVisualObject(railFile));
				AddJoint(new WavefrontVisualObject(carriageFile));
			}
		}

		/// <summary>A missing work-volume model leaves WorkVolume unset.</summary>
		protected override void InitializeWorkVolume()
		{
			string file = GetFileResource(ModelName, ModelName + "_WorkVolume_" + ColumnConfiguration + ".obj");
			if (!File.Exists(file))
				return;

			WorkVolume = new WavefrontVisualObject(file, int.MaxValue);
			WorkVolume.DrawingOffset = new GplTransform(kinematicService.GetMountingOffset(Descriptor));
			WorkVolume.CanSelect = false;
		}

		/// <summary>
		/// The arm joints and head sit at the kinematic frames (base, column, shoulder, elbow,
		/// wrist); the rail and carriage follow the base, turned 90° about Z for a rotated mount.
		/// </summary>
		protected override GplTransform[] GetJointDrawingPositions()
		{
			GplTransform[] jointPositions = GetJointPositions();
			GplTransform[] resourceOffsets = ResourceOffsets;
			var transforms = new List<GplTransform>();

			int count = HasHead ? 5 : 4;
			for (int index = 0; index < count; index++)
				transforms.Add(jointPositions[index] * resourceOffsets[index]);

			if (HasTransverseAxis)
			{
				GplTransform mount = IsTransverseRotated ? GplTransform.RZ(90) : GplTransform.Identity;
				transforms.Add(mount);
				transforms.Add(jointPositions[0] * mount);
				RobotOrigin = jointPositions[0];
			}

			return transforms.ToArray();
		}

		public override bool GetVisualForKinematicJoint(int kinematicJointNumber, out WavefrontVisualObject jointVisualObject, out JointMotorType jointAxisType, out GplTransform orientation)
		{
			orientation = GplTransform.Identity;
			jointVisualObject = null;
			jointAxisType = JointMotorType.Unknown;

			// Visual joints are one ahead of kinematic joints, since Joints[0] is the fixed base.
			int jointNumber = kinematicJointNumber + 1;
			if (jointNumber < 1 || jointNumber > Joints.Length - 1 || (Descriptor.AxisMask & (1 << kinematicJointNumber)) == 0)
				return false;

			jointVisualObject = Joints[jointNumber];
			if (kinematicJointNumber == LinearJoint || (HasTransverseAxis && jointNumber == Joints.Length - 1))
			{
				jointAxisType = JointMotorType.Linear;
				orientation = new GplTransform(100, 0, 0);
			}
			else
			{
				if (jointNumber == headIndex && customHeadResource != null)
					orientation = -ResourceOffsets[headIndex];

				jointAxisType = JointMotorType.Rotary;
			}
			return true;
		}
		#endregion

		#region members

		private readonly IKinematicService kinematicService;

		private readonly VisualResource customHeadResource;

		private int headIndex;
		#endregion
	}
}
