/*
 * Gives a Modbus set statement default Channel and Index inputs of 1, one argument per
 * OnInitialize call, chosen by the name passed in.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class ModbusSetInitializer : StatementArgumentInitializerBase
	{
		public ModbusSetInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
			// Names other than Channel and Index match no branch, so those arguments keep whatever
			// value they already had.
			if ( argumentName == "Index" )
			{
				instance.SetInputArgument<int>( "Index", 1 );
			}
		}
	}
}
