using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to support a statement that starts a mobdbus client.
	/// </summary>
	public class StartModbusClientGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Construct a new instance of the StartModbusClientGenerator
		/// </summary>
		public StartModbusClientGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}
		
		/// <inheritdoc />
		/// <summary>
		/// Generates code to start a modbus client by calling into the support
		/// runtime include.
		///
		/// Before starting, it will first attempt to stop any existing client on the same channel.
		/// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;
			var channel = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_Channel);
			var address = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_Address);
			var scanTime = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_ScanDelay);
			// Stopping first lets a start on a channel that is already running reconfigure it
			// instead of conflicting with the old client.
			segment.Lines.Add($"ModbusClient.StopClient({channel})");
			// The address is wrapped in quotes here, so the argument supplies the bare address
			// text.
			segment.Lines.Add($"ModbusClient.Initialize({channel}, \"{address}\", {scanTime})");
			// Each scan area is set up only when its flag is true, matching which arguments the
			// editor shows.
			if (statementInstance.GetInputArgument<bool>(StartModbusClientStatement.Argument_ScanCoils))
			{
				var coilStart = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_CoilStartIndex);
				var coilLength = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_CoilLength);
				segment.Lines.Add($"ModbusClient.InitializeCoils({channel}, {coilStart}, {coilLength})");
			}
			if (statementInstance.GetInputArgument<bool>(StartModbusClientStatement.Argument_ScanHoldingRegisters))
			{
				var holdingStart = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_HoldingRegistersStartIndex);
				var holdingLength = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_HoldingRegistersLength);
				segment.Lines.Add($"ModbusClient.InitializeHoldingRegisters({channel}, {holdingStart}, {holdingLength})");
			}
			if (statementInstance.GetInputArgument<bool>(StartModbusClientStatement.Argument_DiscreteInputs))
			{
				var inputStart = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_DiscreteInputsStartIndex);
				var inputLength = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_DiscreteInputsLength);
				segment.Lines.Add($"ModbusClient.InitializeDiscreteInputs({channel}, {inputStart}, {inputLength})");
			}

			// StartClient comes last so that every scan area is configured before scanning begins.
			segment.Lines.Add($"ModbusClient.StartClient({channel})");
		}
	}
}
