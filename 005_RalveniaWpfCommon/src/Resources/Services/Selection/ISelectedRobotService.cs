namespace Ralvenia.Wpf.Common.Resources.Services.Selection
{
    /// <summary>
    /// Defines a service which can be used to get the selected robot.
    /// </summary>
    public interface ISelectedRobotService
    {
        /// <summary>
        /// Gets the selected robot.
        /// </summary>
        /// <value>The selected robot.</value>
        int SelectedRobot { get; }
    }
}
