/*
 * Carries one settable reference to a statement instance, AssociatedStatement.
 */
namespace Ralvenia.Common.Code.Statements.Instances
{
	public class LinkingInformation
	{
		public StatementInstance AssociatedStatement { get; set; }
	}
}
