using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
	/// <summary>Display model of the PF400 arm (column, two links, wrist; optional head and rail).</summary>
	public class SollaRa400Robot : HeadedArmRobotBase
	{
		private PF400ZColumnLength columnLength;
		private PF400Size size;
		private PF400TransverseLength transverseLength;
		private PF400TransverseMount transverseMount;
		private PF400Head head;

		public SollaRa400Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource)
			: base(kinematicService, robotDescriptor, customHeadResource)
		{
		}

		protected override string ModelName => "SollaRa400";
		protected override int LinearJoint => 0;
		/// <summary>
		/// This is the column length in millimetres as text: a length value of 1 gives "750".
		/// </summary>
		protected override string ColumnConfiguration => (400 + 350 * (int)columnLength).ToString();
		/// <summary>
		/// Null selects the standard links. Any other size uses its enum name.
		/// </summary>
		protected override string LinkConfiguration => size == PF400Size.Standard ? null : size.ToString();
		protected override string HeadName => GetHeadName((int)head);
		protected override string TransverseLength => GetTransverseName((int)transverseLength);
		protected override bool IsTransverseRotated => transverseMount == PF400TransverseMount.Rotated;

		protected override void ReadDescriptor()
		{
			// The fields keep their enum defaults until this reads them from the descriptor.
			SolverPRRR.GetPF400DescriptorDetails(Descriptor, out columnLength, out size, out transverseLength, out transverseMount, out head);
		}
	}
}
