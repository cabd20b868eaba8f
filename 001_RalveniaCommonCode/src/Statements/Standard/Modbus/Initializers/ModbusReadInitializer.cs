/*
 * Gives a Modbus read statement its default Channel and Index inputs, both 1, setting only the
 * argument whose name OnInitialize receives.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class ModbusReadInitializer : StatementArgumentInitializerBase
	{
		public ModbusReadInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
			// The ifs are separate rather than chained with else, but a call names one argument,
			// so at most one branch runs.
			if ( argumentName == "Index" )
			{
				instance.SetInputArgument<int>( "Index", 1 );
			}
		}
	}
}
