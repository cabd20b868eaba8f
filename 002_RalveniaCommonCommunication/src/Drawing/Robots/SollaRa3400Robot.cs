using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
	/// <summary>Display model of the PF3400 arm (column, two links, wrist; optional head and rail).</summary>
	public class SollaRa3400Robot : HeadedArmRobotBase
	{
		/// <summary>
		/// There is no size field: the PF3400 descriptor details give no link size, so
		/// LinkConfiguration is not overridden.
		/// </summary>
		private PF3400ZColumnLength columnLength;
		private PF3400TransverseLength transverseLength;
		private PF3400TransverseMount transverseMount;
		private PF3400Head head;

		public SollaRa3400Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource)
			: base(kinematicService, robotDescriptor, customHeadResource)
		{
		}

		protected override string ModelName => "SollaRa3400";
		protected override int LinearJoint => 0;
		/// <summary>
		/// This is the column length in millimetres as text: a length value of 1 gives "750".
		/// </summary>
		protected override string ColumnConfiguration => (400 + 350 * (int)columnLength).ToString();
		protected override string HeadName => GetHeadName((int)head);
		protected override string TransverseLength => GetTransverseName((int)transverseLength);
		protected override bool IsTransverseRotated => transverseMount == PF3400TransverseMount.Rotated;

		protected override void ReadDescriptor()
		{
			// The fields keep their enum defaults until this reads them from the descriptor.
			SolverPRRR.GetPF3400DescriptorDetails(Descriptor, out columnLength, out transverseLength, out transverseMount, out head);
		}
	}
}
