using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
	/// <summary>Display model of the C3 arm (column, two links, wrist; optional head and rail).</summary>
	public class C3Robot : HeadedArmRobotBase
	{
		private C3ZColumnLength columnLength;
		private C3Size size;
		private C3TransverseLength transverseLength;
		private C3TransverseMount transverseMount;
		private C3Head head;

		public C3Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource)
			: base(kinematicService, robotDescriptor, customHeadResource)
		{
		}

		protected override string ModelName => "C3";
		protected override int LinearJoint => 0;
		/// <summary>
		/// This is the column length in millimetres as text: a length value of 1 gives "750".
		/// </summary>
		protected override string ColumnConfiguration => (400 + 350 * (int)columnLength).ToString();
		/// <summary>
		/// Null selects the standard links. Any other size uses its enum name.
		/// </summary>
		protected override string LinkConfiguration => size == C3Size.Standard ? null : size.ToString();
		protected override string HeadName => GetHeadName((int)head);
		protected override string TransverseLength => GetTransverseName((int)transverseLength);
		protected override bool IsTransverseRotated => transverseMount == C3TransverseMount.Rotated;

		protected override void ReadDescriptor()
		{
			// The fields keep their enum defaults until this reads them from the descriptor.
			SolverPRRR.GetC3DescriptorDetails(Descriptor, out columnLength, out size, out transverseLength, out transverseMount, out head);
		}
	}
}
