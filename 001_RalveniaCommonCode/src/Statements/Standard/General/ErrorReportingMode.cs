/*
 * Error reporting channels: default, digital I/O, or web dialog.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
	public enum ErrorReportingMode
	{
		Default,
		DigitalIO,
		WebDialog
	}
}
