/*
 * Stands in for a set-tool driver with no hardware behind it: it always reports active, and
 * setting or resetting the tool only writes the tool transformation into the shared robot
 * descriptor context. Both methods return 0 and ignore the robot number.
 */
namespace Ralvenia.Common.Communication.Managers.SetTool
{
	using Ralvenia.Common.Communication.Controllers.Context;
	using Ralvenia.Common.Core.Language;
	using Ralvenia.Common.Core.Util;

	public class SetToolVirtualDriver : SetToolDriverBase
	{
		#region Fields

		private readonly IRobotDescriptorContext robotDescriptorContext;

		#endregion

		#region Public Properties

		public override bool IsActive
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Constructors and Destructors

		public SetToolVirtualDriver(ILanguageService languageService, IRobotDescriptorContext robotDescriptorContext)
			: base(languageService)
		{
			this.robotDescriptorContext = robotDescriptorContext;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Restores whatever GetDefaultToolOffset returns at call time as the context's current
		/// tool transformation.
		/// </summary>
		public override int ResetTool(int robotNumber)
		{
			this.robotDescriptorContext.ToolTransformation = this.robotDescriptorContext.GetDefaultToolOffset();

			return 0;
		}

		public override int SetTool(int robotNumber, GplTransform toolTransformation)
		{
			this.robotDescriptorContext.ToolTransformation = toolTransformation;
			return 0;
		}

		#endregion
	}
}
