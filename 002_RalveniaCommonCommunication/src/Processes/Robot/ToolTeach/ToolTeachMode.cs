/*
 * Lists tool teach modes: a two-dimensional circle or a three-dimensional sphere.
 */
namespace Ralvenia.Common.Communication.Processes.Robot.ToolTeach
{
    public enum ToolTeachMode
    {
        TwoDimensionalCircle,
        ThreeDimensionalSphere
    }
}
