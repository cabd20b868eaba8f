using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Communication.Drawing.Display.DataManagement
{
	/// <summary>
	/// Represents the VisualDisplay file data manager
	/// </summary>
	public class VisualDisplayDataManager : GplProjectFileDataManager<VisualDisplayFileInformation>
	{
		#region Member Variables
		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly IKinematicService kinematicService;
		private readonly VisualResourceManager visualResourceManager;
		private readonly ProjectManager projectManager;
		#endregion Member Variables

		#region Properties
		#endregion Properties

		#region Public Events
		/// <summary>
		/// Called when project data link has been removed
		/// </summary>
		public event Action<GplProject, GplFile, VisualProjectDataLinkBase[]> DataRemoved;

		/// <summary>
		/// Called when project data has been added
		/// </summary>
		public event Action<GplProject, GplFile, VisualProjectDataLinkBase[]> DataAdded;

		/// <summary>
		/// Called when visual resource has been removed
		/// </summary>
		public event Action<GplProject, GplFile, VisualResourceLink[]> ResourcesRemoved;

		/// <summary>
		/// Called when visual resource has been added
		/// </summary>
		public event Action<GplProject, GplFile, VisualResourceLink[]> ResourcesAdded;

		/// <summary>
		/// Called when visual resource has been modified
		/// </summary>
		public event Action<GplProject, GplFile, VisualResourceLink, string> ResourceModified;
		#endregion Public Events

		#region Constructors
		/// <summary>
		/// Constructs a new VisualDisplay file data manager
		/// </summary>
		/// <param name="languageService">Service that provides access to translated language resources</param>
		/// <param name="logService">Service that provides logging capabilities</param>
		/// <param name="kinematicService">Service that provides access to defined kinematic hardware</param>
		/// <param name="visualResourceManager">Service that provides access to visual asset resources</param>
		/// <param name="projectManager">Service that provides access to data contained in available projects</param>
		/// <param name="controller">The GPL Controller interface, which communiates over a TCP/IP socket connection, used for loading single shapes to object model editor</param>
		public VisualDisplayDataManager(ILanguageService languageService, ILogService logService, IKinematicService kinematicService, VisualResourceManager visualResourceManager, ProjectManager projectManager, ControllerHelper controller)
			: base(languageService, logService, projectManager, controller, "VisualDisplayDataManager")
		{
			this.languageService = languageService;
			this.logService = logService;
			this.kinematicService = kinematicService;
			this.visualResourceManager = visualResourceManager;
			this.projectManager = projectManager;
		}
		#endregion Constructors

		#region Public Static Methods
		/// <summary>
		/// Gets the GplProjectData for the specified item
		/// </summary>
		/// <param name="virtualProjectDataLink">The project data link</param>
		/// <returns>The data service for the specified instance</returns>
		public static GplProjectData GetLinkedProjectData(VisualProjectDataLinkBase virtualProjectDataLink)
		{
			// Returns null for any link type other than location, frame or trajectory.
			GplProjectData gplProjectData = null;

			if(virtualProjectDataLink is VisualProjectDataLinkLocation projectDataLink)
			{
				gplProjectData = projectDataLink.LocationData;
			}
			else if(virtualProjectDataLink is VisualProjectDataLinkFrame frameDataLink)
			{
				gplProjectData = frameDataLink.FrameData;
			}
			else if(virtualProjectDataLink is VisualProjectDataLinkTrajectory profileDataLink)
			{
				gplProjectData = profileDataLink.ProfileData;
			}

			return gplProjectData;
		}
		#endregion Public Static Methods

		#region Public Methods
		/// <summary>
		/// Gets the RobotDescriptorContext for the specifies scene
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <returns>The RobotDescriptorContext for the specifies scene element</returns>
		public IRobotDescriptorContext GetRobotDescriptorContext(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return null;
			}

			return fileHandle.VisualDisplay.RobotDescriptorContext;
		}

		/// <summary>
		/// Sets the RobotDescriptorContext for the specifies scene
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="descriptor">The RobotDescriptor</param>
		public void SetRobotDescriptorContext(GplProject project, GplFile file, RobotDescriptor descriptor)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			fileHandle.VisualDisplay.RobotDescriptorContext.RobotDescriptor = descriptor;
			fileHandle.File.IsModified = true;
		}

		/// <summary>
		/// Sets the RobotDescriptorContext Tool transformation for the specifies scene
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="toolTransform">The tool transform</param>
		public void SetRobotDescriptorContextTool(GplProject project, GplFile file, GplTransform toolTransform)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			fileHandle.VisualDisplay.RobotDescriptorContext.ToolTransformation = toolTransform;
			fileHandle.File.IsModified = true;
		}

		/// <summary>
		/// Gets the UseDescriptorContext for the specifies scene
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <returns>The UseDescriptorContext for the specifies scene element</returns>
		public bool GetUseDescriptorContext(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return false;
			}

			return fileHandle.VisualDisplay.UseDescriptorContext;
		}

		/// <summary>
		/// Sets the UseDescriptorContext for the specifies scene
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="value">The new value</param>
		public void SetUseDescriptorContext(GplProject project, GplFile file, bool value)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			fileHandle.VisualDisplay.UseDescriptorContext = value;
			fileHandle.File.IsModified = true;
		}

		/// <summary>
		/// Gets the VisualScene for the specifies scene element
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <returns>The VisualScene for the specifies scene element</returns>
		public VisualDisplay GetVisualScene(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return null;
			}

			return fileHandle.VisualDisplay;
		}

		/// <summary>
		/// Gets the project data links in the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <returns>The project data links</returns>
		public VisualProjectDataLinkBase[] GetProjectLinks(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return null;
			}

			// Returns a copy, so callers can iterate while links are added or removed; null means
			// the file is not loaded.
			return fileHandle.VisualDisplay.ProjectData.ToArray();
		}

		/// <summary>
		/// Gets the resource links in the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="resources">The resource links</param>
		public void GetResourceLinks(GplProject project, GplFile file, out VisualResourceLink[] resources)
		{
			// Starts as an empty array, so callers get no resources rather than null when the file
			// is not loaded.
			resources = new VisualResourceLink[0];

			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			resources = fileHandle.VisualDisplay.Resources.ToArray();
		}

		/// <summary>
		/// Removes all project data links from the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		public void RemoveAllProjectDataLinks(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			// The links are copied before Clear so the removed links can still be reported; when
			// there are none, the file is not marked modified and no event is raised.
			var items = fileHandle.VisualDisplay.ProjectData.ToArray();
			if(!items.Any())
			{
				return;
			}

			fileHandle.VisualDisplay.ProjectData.Clear();
			fileHandle.File.IsModified = true;

			OnProjectDataLinkRemoved(project, file, items);
		}

		/// <summary>
		/// Removes the specified project data link from the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="projectDataLink">The link to the project data that should be removed</param>
		public void RemoveProjectDataLink(GplProject project, GplFile file, VisualProjectDataLinkBase projectDataLink)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			fileHandle.VisualDisplay.ProjectData.Remove(projectDataLink);
			fileHandle.File.IsModified = true;

			// The event is raised and the file marked modified even if the link was not in the
			// display.
			OnProjectDataLinkRemoved(project, file, new[] { projectDataLink });
		}

		/// <summary>
		/// Adds the specified project data links to the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="projectDataLinks">The links to the project data that should be added</param>
		public void AddProjectDataLink(GplProject project, GplFile file, VisualProjectDataLinkBase[] projectDataLinks)
		{
			var fileHandle = GetFileHandle(project, file);
			// An empty array changes nothing and raises no event; a null array throws.
			if(fileHandle == null || !projectDataLinks.Any())
			{
				return;
			}

			foreach(var projectDataLink in projectDataLinks)
			{
				fileHandle.VisualDisplay.ProjectData.Add(projectDataLink);
			}
			fileHandle.File.IsModified = true;

			OnProjectDataLinkAdded(project, file, projectDataLinks);
		}

		/// <summary>
		/// Removes all resource links from the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		public void RemoveAllResourceLinks(GplProject project, GplFile file)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			var items = fileHandle.VisualDisplay.Resources.ToArray();
			if(!items.Any())
			{
				return;
			}

			fileHandle.VisualDisplay.Resources.Clear();
			fileHandle.File.IsModified = true;

			OnResourceLinkRemoved(project, file, items);
		}

		/// <summary>
		/// Removes the specified resource link from the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="visualResourceLink">The link to the visual resource that should be removed</param>
		/// <param name="removeChildren">Should the child elements be removed</param>
		public void RemoveResourceLink(GplProject project, GplFile file, VisualResourceLink visualResourceLink, bool removeChildren)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null)
			{
				return;
			}

			// With removeChildren the given link and all its descendants are removed and each is
			// unsubscribed. Without it only this link is removed and its children keep their
			// Parent reference.
			if(removeChildren)
			{
				var children = new List<VisualResourceLink>();
				GetResources(children, fileHandle.VisualDisplay, visualResourceLink);

				foreach(var resourceLink in children)
				{
					fileHandle.VisualDisplay.Resources.Remove(resourceLink);

					resourceLink.PropertyChanged -= VisualResourceLink_PropertyChanged;
				}

				fileHandle.File.IsModified = true;
				OnResourceLinkRemoved(project, file, children.ToArray());
			}
			else
			{
				visualResourceLink.PropertyChanged -= VisualResourceLink_PropertyChanged;

				fileHandle.VisualDisplay.Resources.Remove(visualResourceLink);
				fileHandle.File.IsModified = true;

				OnResourceLinkRemoved(project, file, new[] { visualResourceLink });
			}
		}

		/// <summary>
		/// Adds the specified resource link to the specified visual display
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="resourceLinks">The links to the visual resources that should be added</param>
		public void AddResourceLink(GplProject project, GplFile file, VisualResourceLink[] resourceLinks)
		{
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle == null || !resourceLinks.Any())
			{
				return;
			}

			foreach(var resourceLink in resourceLinks)
			{
				fileHandle.VisualDisplay.Resources.Add(resourceLink);

				resourceLink.PropertyChanged += VisualResourceLink_PropertyChanged;
			}
			fileHandle.File.IsModified = true;

			OnResourceLinkAdded(project, file, resourceLinks);
		}

		/// <summary>
		/// Saves the specified resource link file
		/// </summary>
		/// <param name="resourceLink">The resource link</param>
		public void SaveFile(VisualResourceLink resourceLink)
		{
			// Looks up the owning file by reference containment, so a link not present in any
			// loaded scene is ignored and nothing is saved. Only the first loaded file holding
			// this link is saved.
			var fileInformation = FileInformation.FirstOrDefault(fi => fi.VisualDisplay.Resources.Contains(resourceLink));
			if(fileInformation == null)
			{
				return;
			}

			SaveFile(fileInformation.Project, fileInformation.File);
		}
		#endregion Public Methods

		#region Protected Methods
		/// <summary>
		/// Called when try open a new file
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		protected override void OnLoadFile(GplProject project, GplFile file)
		{
			// An already loaded file is left as is, so loading twice keeps the in-memory scene and
			// its unsaved edits instead of rereading the disk copy.
			var fileHandle = GetFileHandle(project, file);
			if(fileHandle != null)
			{
				return;
			}

			// Every resource read from disk is subscribed here, matching AddResourceLink, so
			// property edits on loaded links also mark the file modified and raise
			// ResourceModified.
			var virtualDisplay = LoadVisualDisplayFile(project, file);
			foreach(var res in virtualDisplay.Resources)
			{
				res.PropertyChanged += VisualResourceLink_PropertyChanged;
			}

			fileHandle = new VisualDisplayFileInformation(project, file);
			fileHandle.VisualDisplay = virtualDisplay;

			AddFileInformation(fileHandle);
		}

		/// <summary>
		/// Called when try to save a file
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="fileInformation">The file information</param>
		protected override void OnSaveFile(GplProject project, GplFile file, VisualDisplayFileInformation fileInformation)
		{
			// The scene is written into the project cache folder, the same path
			// LoadVisualDisplayFile reads from, so a save followed by a load round-trips through
			// the cache.
			var fileName = System.IO.Path.Combine(project.CachePath, file.Name);
			var serializedData = VisualDisplay.Serialize(fileInformation.VisualDisplay);
			FileUtils.WriteAllText(fileName, serializedData);
		}

		/// <summary>
		/// Called when try close a file
		/// </summary>
		/// <param name="project">The project</param>
		/// <param name="file">The file</param>
		/// <param name="fileInformation">The file information</param>
		protected override void OnUnloadFile(GplProject project, GplFile file, VisualDisplayFileInformation fileInformation)
		{
		}
		#endregion Protected Methods

		#region Private Methods
		/// <summary>
		/// Collects the given link and all its descendants breadth first, by following Parent
		/// references within the display's resources. The Contains check keeps a link from being
		/// added twice and stops the walk if parent references form a cycle.
		/// </summary>
		private void GetResources(List<VisualResourceLink> items, VisualDisplay visualDisplay, VisualResourceLink resourceLink)
		{
			var queue = new Queue<VisualResourceLink>();
			queue.Enqueue(resourceLink);

			while(queue.Count > 0)
			{
				var link = queue.Dequeue();
				if(!items.Contains(link))
				{
					items.Add(link);

					// Children are found by scanning the whole resource list for each dequeued
					// link, so the cost grows with the square of the number of resources.
					var children = visualDisplay.Resources.Where(r => r.Parent == link).ToArray();
					foreach(var child in children)
					{
						queue.Enqueue(child);
					}
				}
			}
		}

		private VisualDisplay LoadVisualDisplayFile(GplProject project, GplFile file)
		{
			// The cache must be valid before the scene path under CachePath is read; the refresh
			// and the wait each use the same 20000 value as their limit.
			if(!project.IsCacheValid)
			{
				ProjectManager.UpdateCache(project, 20000);
				Wait(() => project.IsCacheValid, 20000);
			}

			// If the VisualFile does not exist, create a new empty one
			VisualDisplay virtualDisplay = null;

			// A missing file is not an error: the scene starts empty and is first written when the
			// file is saved.
			var visualDisplayFileName = System.IO.Path.Combine(project.CachePath, file.Name);
			if(System.IO.File.Exists(visualDisplayFileName))
			{
				var serializedData = System.IO.File.ReadAllText(visualDisplayFileName);
				virtualDisplay = VisualDisplay.Deserialize(kinematicService, serializedData);
			}
			else
			{
				virtualDisplay = new VisualDisplay(kinematicService);
			}

			// Order matters: resources are matched to available visual resources, then parent
			// references are resolved by identifier, then project data links are bound to this
			// project and its files.
			ResolveResourceLinks(virtualDisplay);
			ResolveParentLinks(virtualDisplay);
			InitializeProjectData(project, virtualDisplay);

			return virtualDisplay;
		}

		private void OnProjectDataLinkRemoved(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
		{
			DataRemoved?.Invoke(project, file, items);
		}

		private void OnProjectDataLinkAdded(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
		{
			DataAdded?.Invoke(project, file, items);
		}

		private void OnResourceLinkRemoved(GplProject project, GplFile file, VisualResourceLink[] items)
		{
			ResourcesRemoved?.Invoke(project, file, items);
		}

		private void OnResourceLinkAdded(GplProject project, GplFile file, VisualResourceLink[] items)
		{
			ResourcesAdded?.Invoke(project, file, items);
		}

		private void OnResourceLinkModified(GplProject project, GplFile file, VisualResourceLink item, string property)
		{
			ResourceModified?.Invoke(project, file, item, property);
		}

		private void ResolveResourceLinks(VisualDisplay virtualDisplay)
		{
			foreach(var resourceLink in virtualDisplay.Resources)
			{
				// A link whose identifier matches no available resource gets a null Resource
				// rather than being dropped, so it is kept and saved again.
				resourceLink.Resource = visualResourceManager.AvailableResources.FirstOrDefault(r => r.Identifier == resourceLink.ResourceIdentifier);
			}
		}

		private void ResolveParentLinks(VisualDisplay virtualDisplay)
		{
			foreach(var resourceLink in virtualDisplay.Resources)
			{
				var parentIdentifier = resourceLink.ParentIdentifier;
				if(!string.IsNullOrEmpty(parentIdentifier))
				{
					// Parent stays null when no resource carries the stored parent identifier;
					// links with an empty identifier keep whatever Parent they already had.
					resourceLink.Parent = virtualDisplay.Resources.FirstOrDefault(r => r.Identifier == parentIdentifier);
				}
			}
		}

		private void InitializeProjectData(GplProject project, VisualDisplay visualDisplay)
		{
			foreach(var projectDataLink in visualDisplay.ProjectData)
			{
				projectDataLink.Project = project;
				// File names are matched case-insensitively; a link to a file not in the project
				// gets a null File.
				projectDataLink.File = project.Files.FirstOrDefault(f => string.Compare(f.Name, projectDataLink.FileName, true) == 0);
			}
		}

		private void VisualResourceLink_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var link = sender as VisualResourceLink;
			if(link == null)
			{
				return;
			}

			// A change on a link that belongs to no loaded file is ignored and neither marks a
			// file modified nor raises ResourceModified.
			var fileInformation = FileInformation.FirstOrDefault(fi => fi.VisualDisplay.Resources.Contains(link));
			if(fileInformation != null)
			{
				fileInformation.File.IsModified = true;
				OnResourceLinkModified(fileInformation.Project, fileInformation.File, link, e.PropertyName);
			}
		}
		#endregion Private Methods
	}
}
