using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
	/// <summary>
	/// Represents a GPL project visual simulation state manager for a visual simulation control.
	/// </summary>
	public interface IGplProjectVisualizerStateManager : IVisualizerStateManager, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the selected project.
		/// </summary>
		GplProject SelectedProject { get; }

		/// <summary>
		/// Gets the selected file.
		/// </summary>
		GplFile SelectedFile { get; }
		
		/// <summary>
		/// Gets or sets the action for navigating to a project data.
		/// </summary>
		Action<GplProject, GplFile, GplProjectData> NavigateToProjectVariable { get; set; }

		/// <summary>
		/// Gets or sets the action for navigating to a visual resource link.
		/// </summary>
		Action<GplProject, GplFile, VisualResourceLink> NavigateToVisualResourceLink { get; set; }

		/// <summary>
		/// Occurs when at least one of the visual displays requires a project reference object.
		/// </summary>
		event Action<GplProject, GplFile, VisualDisplay> ProjectReferenceChanged;

		/// <summary>
		/// Applies a changed project for visual manipulation.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file to consider importing.</param>
		void SelectProject(GplProject project, GplFile file);

		/// <summary>
		/// Clears the visual display objects. 
		/// </summary>
		void ClearVisualObjects();

		/// <summary>
		/// Adds the visual link as part of the hierarchy.
		/// </summary>
		/// <param name="visualProjectDataLinkBase">The descriptor.</param>
		void Add(VisualProjectDataLinkBase visualProjectDataLinkBase);
		
		/// <summary>
		/// Removes the link from the hierarchy.
		/// </summary>
		/// <param name="visualResourceLink">TThe visual resource link.</param>
		/// <param name="removeChildren">True to remove children.</param>
		void Remove(VisualResourceLink visualResourceLink, Boolean removeChildren);

		/// <summary>
		/// Removes the link from the hierarchy.
		/// </summary>
		/// <param name="visualProjectDataLinkBase">The project information descriptor.</param>
		void Remove(VisualProjectDataLinkBase visualProjectDataLinkBase);
		
		/// <summary>
		/// Determines if the project data can be dropped into the visualization.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		/// <returns>True if can.</returns>
		Boolean CanProjectDataDrop(ProjectDataDropDescriptor descriptor);

		/// <summary>
		/// Called when project data has been dropped into the visualization.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		void OnProjectDataDrop(ProjectDataDropDescriptor descriptor);

		/// <summary>
		/// Determines if the resource can be dropped into the visualization.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		/// <returns>True if can.</returns>
		Boolean CanResourceDrop(ResourceDropDescriptor descriptor);

		/// <summary>
		/// Called when a resource has been dropped into the visualization.
		/// </summary>
		/// <param name="descriptor">The resource descriptor.</param>
		void OnResourceDrop(ResourceDropDescriptor descriptor);
	}
}
