using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to support a statement that reads a value from a modbus client.
	/// The value can be a coil, holding register or discrete input.
	///
	/// This currently only supports integer values (signed 32 bit ints)
	/// </summary>
	public class ModbusReadGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Construct a new instance of the ModbusReadGenerator
		/// </summary>
		public ModbusReadGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}

        /// <inheritdoc />
        /// <summary>
        /// Generates the code for reading a value from a modbus client
        /// to support the different modes
        /// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;
			var channel = GetArgumentValueType(statementInstance, "Channel");

            var variable = "@VALUE@";
            var output = statementInstance.FindOutputArgument("Value");
            // The read result is bound to the Value output through this placeholder.
            segment.AddVariable(variable, "modbusValue", $"^{{{output.Identifier}}}^");
			
			// Declared Integer for all modes, so coil and discrete input booleans are returned as
			// integers.
			segment.Lines.Add($"Dim {variable} As Integer");

            var mode = statementInstance.GetInputArgument<ModbusReadMode>("Mode");
            var index = GetArgumentValueType(statementInstance, "Index");
            // A mode outside the three cases emits no assignment, leaving the declared variable
            // unset.
            switch (mode)
            {
			    case ModbusReadMode.Coil:
				    segment.Lines.Add($"{variable} = ModbusClient.ReadCoil({channel}, {index})");
				    break;
                case ModbusReadMode.HoldingRegister:
				    segment.Lines.Add($"{variable} = ModbusClient.ReadHoldingRegister({channel}, {index})");
				    break;
                case ModbusReadMode.DiscreteInput:
				    segment.Lines.Add($"{variable} = ModbusClient.ReadDiscreteInput({channel}, {index})");
				    break;
            }
		}
    }
}
