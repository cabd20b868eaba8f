/*
 * Supplies a default Channel of 1 to a Modbus client status statement, setting only the argument
 * whose name the base initializer passes to OnInitialize.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class ModbusClientStatusInitializer : StatementArgumentInitializerBase
	{
		public ModbusClientStatusInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			// The match is ordinal and case-sensitive, so any other name leaves the instance
			// untouched.
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
		}
	}
}
