using System;
using Ralvenia.Common.Core.Util;
using ActiproSoftware.Windows.Controls.Docking;

namespace Ralvenia.Wpf.Common.Resources.Services.Layout
{
	/// <summary>
	/// Contains the methods for saving and loading IDE layouts.
	/// </summary>
	public interface ILayoutManager
	{
		/// <summary>
		/// An event occurred when a layout is applied to the <see cref="DockSite"/>.
		/// </summary>
		event EventHandler<LayoutEventArgs> LayoutApply;

		/// <summary>
		/// Gets the available layouts.
		/// </summary>
		ExtendedObservableCollection<String> AvailableLayouts { get; }

		/// <summary>
		/// Loads a layout with the specified name.
		/// </summary>
		/// <param name="layoutName">The layout name.</param>
		void LoadLayout(String layoutName);

		/// <summary>
		/// Deletes a layout with the specified name.
		/// </summary>
		/// <param name="layoutName">The layout name.</param>
		void DeleteLayout(String layoutName);

		/// <summary>
		/// Saves a layout with the specified name.
		/// </summary>
		/// <param name="layoutName">The layout name.</param>
		/// <param name="layoutData">The layout.</param>
		void SaveLayout(String layoutName, LayoutData layoutData);

		/// <summary>
		/// Determines if a layout exists.
		/// </summary>
		/// <param name="layoutName">Name of the layout.</param>
		/// <returns>True if it exists.</returns>
		Boolean DoesLayoutExist(String layoutName);

		/// <summary>
		/// Applies a layout.
		/// </summary>
		/// <param name="dockSite">The dock site to load the layout (set to null to load the main dock site).</param>
		/// <param name="layoutData">The layout data.</param>
		void Apply(DockSite dockSite, LayoutData layoutData);
	}
}
