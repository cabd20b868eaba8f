/*
 * Declares the gripper statement options, each numbered from zero in declaration order.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
	public enum GripperType
	{
		DigitalIO, 
		Servo
	}

	public enum SetToolMode
	{
		Clear, 
		Set
	}
}
