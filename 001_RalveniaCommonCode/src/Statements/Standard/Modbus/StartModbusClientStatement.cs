using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
	/// <summary>
	/// GPL Statement: Start Modbus Client
	///
	/// Sets up a modbus client to pull data from a modbus server
	///
	/// Args:
	///     Channel: int - The channel to setup. A channel is just an integer index that allows multiple modbus client instances to exist at the same time
	///     Address: string - The ip to connect to.
	///     ScanDelay: int - Approximation of the time in ms between scans to update. This will vary depending on speed of network and scan size.
	///     ScanCoils: bool - Does the server have coils we want to pull?
	///     CoilStartIndex: int - The index to start scanning coils
	///     CoilLength: int - The amount of coils to scan
	///     ScanHoldingRegisters: bool - Does the server have holding registers we want to pull?
	///     HoldingRegistersStartIndex: int - The index to start scanning holding registers
	///     HoldingRegistersLength: int - The amount of holding registers to scan
	///     DiscreteInputs: bool - Does the server have discrete inputs we want to pull?
	///     DiscreteInputsStartIndex: int - The index to start scanning discrete inputs
	///     DiscreteInputsLength: int - The amount of discrete inputs to scan
	///
	/// Outputs:
	///     None
	/// </summary>
	public class StartModbusClientStatement : StatementDefinitionBase
	{
		/// <summary>
		/// The identifier and argument constants are public so that generators look arguments up by
		/// the same strings; changing a value breaks lookups on saved instances and in
		/// StartModbusClientGenerator.
		/// </summary>
		public const string Statement_Identifier = "GPL_StartModbusClient";
		public const string Argument_Channel = "Channel";
		/// <summary>
		/// The constant name says Address but the stored key is "IpAddress"; code must use the
		/// constant, not the literal.
		/// </summary>
		public const string Argument_Address = "IpAddress";
		public const string Argument_ScanDelay = "ScanDelay";
		public const string Argument_ScanCoils = "ScanCoils";
		public const string Argument_CoilStartIndex = "CoilStartIndex";
		public const string Argument_CoilLength = "CoilLength";
		public const string Argument_ScanHoldingRegisters = "ScanHoldingRegisters";
		public const string Argument_HoldingRegistersStartIndex = "HoldingRegistersStartIndex";
		public const string Argument_HoldingRegistersLength = "HoldingRegistersLength";
		/// <summary>
		/// DiscreteInputs is the enable flag for scanning discrete inputs, matching the Scan prefix
		/// used by the coil and holding register flags.
		/// </summary>
		public const string Argument_DiscreteInputs = "DiscreteInputs";
		public const string Argument_DiscreteInputsStartIndex = "DiscreteInputsStartIndex";
		public const string Argument_DiscreteInputsLength = "DiscreteInputsLength";

		public StartModbusClientStatement(ILanguageService languageService)
			: base(languageService, Statement_Identifier, "Code_StartModbusClientStatement_DisplayName", "Code_StartModbusClientStatement_Description")
		{
			// Version is raised when the argument set changes, so stored instances can be told
			// apart from older layouts.
			Version = 2;
			Category = Translate("Code_StatementCategory_Modbus");
			AddInputArgument<int>(Argument_Channel, "Code_StartModbusClient_Argument_Channel", "Code_InputArgumentCategory_Configuration");
			AddInputArgument<string>(Argument_Address, "Code_StartModbusClient_Argument_Address", "Code_InputArgumentCategory_Configuration");
			AddInputArgument<int>(Argument_ScanDelay, "Code_StartModbusClient_Argument_ScanDelay", "Code_InputArgumentCategory_Configuration");

			AddInputArgument<bool>(Argument_ScanCoils, "Code_StartModbusClient_Argument_ScanCoils", "Code_InputArgumentCategory_CoilConfiguration");
			// The resource key repeats "Argument" twice; it must match the translation table
			// exactly, so leave it as is.
			AddInputArgument<int>(Argument_CoilStartIndex, "Code_StartModbusClient_Argument_Argument_CoilStartIndex", "Code_InputArgumentCategory_CoilConfiguration");
			AddInputArgument<int>(Argument_CoilLength, "Code_StartModbusClient_Argument_CoilLength", "Code_InputArgumentCategory_CoilConfiguration");

			AddInputArgument<bool>(Argument_ScanHoldingRegisters, "Code_StartModbusClient_Argument_ScanHoldingRegisters", "Code_InputArgumentCategory_HoldingRegisterConfiguration");
			AddInputArgument<int>(Argument_HoldingRegistersStartIndex, "Code_StartModbusClient_Argument_HoldingRegistersStartIndex", "Code_InputArgumentCategory_HoldingRegisterConfiguration");
			AddInputArgument<int>(Argument_HoldingRegistersLength, "Code_StartModbusClient_Argument_HoldingRegistersLength", "Code_InputArgumentCategory_HoldingRegisterConfiguration");

			AddInputArgument<bool>(Argument_DiscreteInputs, "Code_StartModbusClient_Argument_DiscreteInputs", "Code_InputArgumentCategory_DiscreteInputConfiguration");
			AddInputArgument<int>(Argument_DiscreteInputsStartIndex, "Code_StartModbusClient_Argument_DiscreteInputsStartIndex", "Code_InputArgumentCategory_DiscreteInputConfiguration");
			AddInputArgument<int>(Argument_DiscreteInputsLength, "Code_StartModbusClient_Argument_DiscreteInputsLength", "Code_InputArgumentCategory_DiscreteInputConfiguration");
		}

		public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
		{
			// Channel, address, delay and the three scan flags are always shown; each start index
			// and length pair is shown only while its own flag is true.
			switch (argumentIdentifier)
			{
				case StartModbusClientStatement.Argument_Address:
				case StartModbusClientStatement.Argument_ScanDelay:
				case StartModbusClientStatement.Argument_ScanCoils:
				case StartModbusClientStatement.Argument_ScanHoldingRegisters:
				case StartModbusClientStatement.Argument_DiscreteInputs:
				case StartModbusClientStatement.Argument_Channel:
					return true;
				case StartModbusClientStatement.Argument_CoilStartIndex:
				case StartModbusClientStatement.Argument_CoilLength:
					return instance.GetInputArgument<bool>(StartModbusClientStatement.Argument_ScanCoils);
				case StartModbusClientStatement.Argument_HoldingRegistersStartIndex:
				case StartModbusClientStatement.Argument_HoldingRegistersLength:
					return instance.GetInputArgument<bool>(StartModbusClientStatement.Argument_ScanHoldingRegisters);
				case StartModbusClientStatement.Argument_DiscreteInputsLength:
				case StartModbusClientStatement.Argument_DiscreteInputsStartIndex:
					return instance.GetInputArgument<bool>(StartModbusClientStatement.Argument_DiscreteInputs);
			}

			// Any identifier not listed, including misspelled ones, is hidden.
			return false;
		}
		public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
		{
			// Only the address is shown in the statement's summary text; a null from formatting
			// becomes an empty string.
			return FormatArgumentText(statementRegistry, state, instance, Argument_Address) ?? "";
		}

		public override Guid[] GetResources(StatementInstance instance)
		{
			// Every start statement needs the ModbusClient include, because the generated code
			// calls its ModbusClient functions.
			return new[] { ModbusClientResource.ResourceIdentifier };
		}
	}
}
