using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to support a statement, that waits for a specific
	/// value to appear in a given modbus channel.
	/// </summary>
	public class ModbusWaitGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Construct a new instance of the ModbusWaitGenerator
		/// </summary>
		public ModbusWaitGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}
		
		/// <inheritdoc />
		/// <summary>
		/// Generates code to support a statement, that waits for a specific
		/// value to appear in a given modbus channel. The value can be on a
		/// modbus coil, discrete input or in a holding register.
		/// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;

			var channel = GetArgumentValueType(statementInstance, "Channel");
			var mode = statementInstance.GetInputArgument<ModbusWaitMode>("Mode");
			var index = GetArgumentValueType(statementInstance, "Index");
			
			// Stays empty if the mode matches no case, which would emit a call with an empty third
			// argument.
			var value = string.Empty;

			switch (mode)
			{
				case ModbusWaitMode.Coil:
				case ModbusWaitMode.DiscreteInput:
					// Coils and discrete inputs hold booleans, taken as a literal value and
					// converted to script text.
					value = StringUtils.ToString(statementInstance.GetInputArgument<bool>("Value"));
					break;
				
				case ModbusWaitMode.HoldingRegister:
					// Holding registers hold numbers, so the value can be a literal or an
					// expression from NumericValue.
					value = GetArgumentValueType(statementInstance, "NumericValue");
					break;
			}

			// A second switch picks the wait call after the value is resolved, keeping value
			// handling apart from call selection.
			switch (mode)
            {
			    case ModbusWaitMode.Coil:
				    segment.Lines.Add($"ModbusClient.WaitCoil({channel}, {index}, {value})");
				    break;
                case ModbusWaitMode.HoldingRegister:
				    segment.Lines.Add($"ModbusClient.WaitHoldingRegister({channel}, {index}, {value})");
				    break;
                case ModbusWaitMode.DiscreteInput:
				    segment.Lines.Add($"ModbusClient.WaitDiscreteInput({channel}, {index}, {value})");
				    break;
            }
		}
    }
}
