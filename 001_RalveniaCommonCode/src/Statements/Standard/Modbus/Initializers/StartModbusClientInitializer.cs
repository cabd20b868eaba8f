/*
 * Fills in defaults for the inputs that start a Modbus client: channel, IP address, scan delay,
 * whether coils are scanned, and a start index and length for coils, holding registers and
 * discrete inputs. Each OnInitialize call sets only the argument whose name it receives, and
 * unlisted names change nothing.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers
{
	public class StartModbusClientInitializer : StatementArgumentInitializerBase
	{
		public StartModbusClientInitializer( ILanguageService languageService, ILogService logService )
			: base( languageService, logService )
		{
		}
		protected override void OnInitialize( StatementInstance instance, string argumentName )
		{
			if ( argumentName == "Channel" )
			{
				instance.SetInputArgument<int>( "Channel", 1 );
			}
			// IpAddress is the only string input here and ScanCoils the only bool; each call's
			// generic type matches its value.
			if ( argumentName == "IpAddress" )
			{
				instance.SetInputArgument<string>( "IpAddress", "192.168.0.100" );
			}
			if ( argumentName == "ScanDelay" )
			{
				instance.SetInputArgument<int>( "ScanDelay", 100 );
			}
			if ( argumentName == "ScanCoils" )
			{
				instance.SetInputArgument<bool>( "ScanCoils", true );
			}
			// Each of the three areas pairs a start index of 1 with a length of 10, giving ten
			// entries beginning at index 1.
			if ( argumentName == "CoilStartIndex" )
			{
				instance.SetInputArgument<int>( "CoilStartIndex", 1 );
			}
			if ( argumentName == "CoilLength" )
			{
				instance.SetInputArgument<int>( "CoilLength", 10 );
			}
			if ( argumentName == "HoldingRegistersStartIndex" )
			{
				instance.SetInputArgument<int>( "HoldingRegistersStartIndex", 1 );
			}
			if ( argumentName == "HoldingRegistersLength" )
			{
				instance.SetInputArgument<int>( "HoldingRegistersLength", 10 );
			}
			if ( argumentName == "DiscreteInputsStartIndex" )
			{
				instance.SetInputArgument<int>( "DiscreteInputsStartIndex", 1 );
			}
			if ( argumentName == "DiscreteInputsLength" )
			{
				instance.SetInputArgument<int>( "DiscreteInputsLength", 10 );
			}
		}
	}
}
