/*
 * Supplies a default Channel of 1 to a Modbus stop-client statement, setting it only when
 * OnInitialize is called for that argument.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class StopModbusClientInitializer : StatementArgumentInitializerBase
	{
		public StopModbusClientInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			// Any other argument name falls through and is left unchanged.
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
		}
	}
}
