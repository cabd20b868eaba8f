using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to support a statement that sets a value
	/// in a modbus channel. The value can be a coil value or a
	/// holding register value.
	/// </summary>
	public class ModbusSetGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Construct a new instance of the ModbusSetGenerator
		/// </summary>
		public ModbusSetGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}
		
		/// <inheritdoc />
		/// <summary>
		/// Generates code to support setting a value in a modbus channel.
		///
		/// Additionally, if the user requests to wait for the value to be applied
		/// this generator will insert a call to the wait statement code to achive
		/// that goal
		/// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;
			var channel = GetArgumentValueType(statementInstance, "Channel");
			var mode = statementInstance.GetInputArgument<ModbusSetMode>("Mode");
			var index = GetArgumentValueType(statementInstance, "Index");

			switch (mode)
            {
			    case ModbusSetMode.Coil:
                    // The coil value is read as a literal bool, not an expression, because it is
                    // reused for both the set and the wait call.
                    var boolValue = statementInstance.GetInputArgument<bool>("CoilValue");
                    segment.Lines.Add($"ModbusClient.SetCoil({channel}, {index}, {StringUtils.ToString(boolValue)})");
                    // The argument key contains spaces and must match the statement definition
                    // exactly.
                    if (statementInstance.GetInputArgument<bool>("Wait Value Applied"))
                    {
                        // Waiting blocks until the scanned coil shows the written value, so later
                        // statements see it applied.
                        segment.Lines.Add($"ModbusClient.WaitCoil({channel}, {index}, {StringUtils.ToString(boolValue)})");
                    }
                    break;
                // Holding register writes get no wait call even when one is requested.
                case ModbusSetMode.HoldingRegister:
                    var value = GetArgumentValueType(statementInstance, "HoldingRegisterValue");
                    segment.Lines.Add($"ModbusClient.SetHoldingRegister({channel}, {index}, {value})");
                    break;
            }
		}
    }
}
