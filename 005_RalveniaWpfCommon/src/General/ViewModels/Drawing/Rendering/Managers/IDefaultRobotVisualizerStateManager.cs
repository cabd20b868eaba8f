using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Wpf.Common.Resources.Visualization;
using System;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
	/// <summary>
	/// Provides a mechanism for creating and managing the state for robot visual simulation without a GDL project.
	/// </summary>
	public interface IDefaultRobotVisualizerStateManager : IVisualizerStateManager, IDisposable
	{
		/// <summary>
		/// Occurs when an incompatible matching default robot descriptor is detected.
		/// </summary>
		event Action IncompatibleDescriptorDetected;

		/// <summary>
		/// Gets the default robot.
		/// </summary>
		RalveniaRobotBase DefaultRobot { get; }

		/// <summary>
		/// Updates the visual display.
		/// </summary>
		void UpdateDisplay();
	}
}
