namespace Ralvenia.Common.Communication.Drawing.Robots
{
    /// <summary>
    /// Unknown is 0, so an unset motor type reads as Unknown.
    /// </summary>
    public enum JointMotorType
    {
        Unknown = 0,
        Linear = 1,
        Rotary = 2,
        /// <summary>No joint axis: the drag moves the tool in the world frame.</summary>
        Fixed = 3
    }
}
