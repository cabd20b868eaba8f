/*
 * Declares the message-server options, each numbered from zero in declaration order.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
	public enum MessageServerType
	{
		TCP, 
		EIP
	}

	public enum MessageStatus
	{
		Success, 
		Error, 
		Custom, 
		Integer, 
		Single, 
		Double, 
		String, 
		Location, 
		Pallet, 
		Profile
	}

	/// <summary>
	/// Shares member names with MessageStatus but not their values: Integer is 0 here and 3 there.
	/// </summary>
	public enum ValueArgumentType
	{
		Integer, 
		Single, 
		Double, 
		String, 
		Profile, 
		Pallet, 
		Location
	}

	public enum NumericArgumentType
	{
		Integer, 
		Single, 
		Double
	}
}
