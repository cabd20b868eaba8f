/*
 * Declares the Modbus read, set and wait modes; ModbusSetMode lacks DiscreteInput, so its values
 * stop at 1.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
	public enum ModbusReadMode
	{
		Coil, 
		HoldingRegister, 
		DiscreteInput
	}

	public enum ModbusSetMode
	{
		Coil, 
		HoldingRegister
	}

	public enum ModbusWaitMode
	{
		Coil, 
		HoldingRegister, 
		DiscreteInput
	}
}
