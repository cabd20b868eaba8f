/*
 * Declares the motion statement options, each member numbered from zero in declaration order.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
	public enum MoveTriggerChannel
	{
		Primary, 
		Secondary
	}

	/// <summary>
	/// Disable is 0, so it is the default value of any uninitialized field of this type.
	/// </summary>
	public enum MoveTriggerMode
	{
		Disable, 
		PercentFromMotionStart, 
		PercentFromMotionEnd, 
		MMFromMotionStart, 
		MMFromMotionEnd, 
		TimeFromMotionStart, 
		TimeFromMotionEnd
	}

	public enum MoveMode
	{
		Approach, 
		Move, 
		ApproachAndMove
	}

	public enum MoveApproachMode
	{
		WorldZ, 
		ToolZ
	}

	public enum RetractZMode
	{
		Always, 
		OnlyIfBelow, 
		OnlyIfAbove
	}

	public enum RecordLocationMode
	{
		Cartesian, 
		Joint
	}

	public enum MoveRelativeMode
	{
		CartesianTool, 
		CartesianWorld, 
		Joint, 
		RelativeToLocation
	}

	/// <summary>
	/// Has the same members in the same order as MoveRelativeMode, so casting one to the other maps
	/// each member to its like-named one.
	/// </summary>
	public enum ShiftLocationMode
	{
		CartesianTool, 
		CartesianWorld, 
		Joint, 
		RelativeToLocation
	}

	public enum ExtractComponentMode
	{
		Cartesian, 
		Joint
	}

	public enum ExtractComponentCartesianMode
	{
		X, 
		Y, 
		Z, 
		Yaw, 
		Pitch, 
		Roll
	}

	public enum PalletIndexMode
	{
		NextIndex, 
		SetIndex, 
		Reset
	}
}
