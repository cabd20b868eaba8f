using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Generators
{
	/// <summary>
	/// Generates code to support stopping a modbus client channel.
	/// </summary>
	public class StopModbusClientGenerator : StatementGeneratorBase
	{
		/// <summary>
		/// Construct a new instance of the StopModbusClientGenerator
		/// </summary>
		public StopModbusClientGenerator(ILanguageService languageService)
			: base(languageService)
		{
		}
		
		/// <inheritdoc />
		/// <summary>
		/// Generates code to stop a modbus client channel, by calling the support
		/// runtime include.
		/// </summary>
		protected override void Generate(GplCodeSegment segment)
		{
			var statementInstance = segment.StatementInstance;
			// Uses the start statement's channel key, so stop and start statements must share the
			// same "Channel" identifier.
			var channelIndex = GetArgumentValueType(statementInstance, StartModbusClientStatement.Argument_Channel);
			
			// Stops only the given channel; other channels keep running.
			segment.Lines.Add($"ModbusClient.StopClient({channelIndex})");
		}
	}
}
