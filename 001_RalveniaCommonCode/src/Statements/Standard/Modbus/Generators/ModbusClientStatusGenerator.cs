using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to collect status information from a Modbus client
	/// </summary>
	public class ModbusClientStatusGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Constructs a new instance of the ModbusClientStatusGenerator
		/// </summary>
		public ModbusClientStatusGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}
		
		/// <inheritdoc />
		/// <summary>
		/// Produces code that gets the status information from the modbus client
		/// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;

			// Channel is read by a literal name that must equal the argument identifier on the
			// status statement.
			var channel = GetArgumentValueType(statementInstance, "Channel");
			
			var runStateVariable = "@RUN_STATE@";
			var runStateValue = statementInstance.FindOutputArgument("RunState");
			// The placeholder is bound to the RunState output, so later statements see the value
			// under that output's identifier.
			segment.AddVariable(runStateVariable, "runState", $"^{{{runStateValue.Identifier}}}^");

			segment.Lines.Add($"Dim {runStateVariable} As Integer");
			// The run state is per channel, like the scan time below.
			segment.Lines.Add($"{runStateVariable} = ModbusClient.IsRunning({channel})");
			
			var scanTimeVariable = "@SCAN_TIME@";
			var scanTimeValue = statementInstance.FindOutputArgument("AverageScanTime");
			segment.AddVariable(scanTimeVariable, "scanTime", $"^{{{scanTimeValue.Identifier}}}^");

			segment.Lines.Add($"Dim {scanTimeVariable} As Double");
			// The average scan time is per channel and declared Double because it is an average.
			segment.Lines.Add($"{scanTimeVariable} = ModbusClient.GetScanTime({channel})");
		}
	}
}
