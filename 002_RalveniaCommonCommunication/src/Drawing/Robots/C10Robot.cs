using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
	/// <summary>
	/// Display model of the C10 arm: base rotation, column, two links and an optional head; the
	/// link meshes depend on whether the outer link is mounted above or below.
	/// </summary>
	public class C10Robot : HeadedArmRobotBase
	{
		private CSeriesZColumnLength columnLength;
		private C10Head head;
		private C10OuterLink outerLink;

		public C10Robot(IKinematicService kinematicService, RobotDescriptor robotDescriptor, VisualResource customHeadResource)
			: base(kinematicService, robotDescriptor, customHeadResource)
		{
		}

		protected override string ModelName => "C10";
		protected override int LinearJoint => 1;
		protected override string LinkConfiguration => outerLink.ToString();
		protected override string HeadName => GetHeadName((int)head);

		/// <summary>The column travel the descriptor is built with: 500, 1000 or 1420 mm.</summary>
		protected override string ColumnConfiguration
		{
			get
			{
				switch (columnLength)
				{
					case CSeriesZColumnLength.Medium: return "1000";
					case CSeriesZColumnLength.Tall: return "1420";
					default: return "500";
				}
			}
		}

		protected override void ReadDescriptor()
		{
			SolverRPRR.GetC10DescriptorDetails(Descriptor, out columnLength, out head, out outerLink);
		}
	}
}
