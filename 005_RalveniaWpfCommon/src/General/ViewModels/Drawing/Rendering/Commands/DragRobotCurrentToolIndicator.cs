namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
	/// <summary>
	/// Represents the type of indicator used to display the current robot tool.
	/// </summary>
	public enum DragRobotCurrentToolIndicator
	{
		/// <summary>
		/// None.
		/// </summary>
		None,

		/// <summary>
		/// Displays an axis.
		/// </summary>
		Axis,
		
		/// <summary>
		/// Displays a sphere.
		/// </summary>
		Sphere
	}
}
