/*
 * Sets default Channel and Index inputs of 1 for a Modbus wait statement, handling only the
 * argument named in each OnInitialize call.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class ModbusWaitInitializer : StatementArgumentInitializerBase
	{
		public ModbusWaitInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
			// String equality here is ordinal and case-sensitive, so "index" in lower case would
			// not be matched and would get no default.
			if ( argumentName == "Index" )
			{
				instance.SetInputArgument<int>( "Index", 1 );
			}
		}
	}
}
