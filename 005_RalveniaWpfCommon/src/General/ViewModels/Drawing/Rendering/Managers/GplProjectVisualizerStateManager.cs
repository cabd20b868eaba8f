/*
 * Keeps a visualizer scene in step with the visual display stored for one selected project file.
 * Selecting a project and file references that file in VisualDisplayDataManager, fetches its
 * display, pushes its project-data links and resource links into the scene through two helpers,
 * and subscribes to the display's two collections so that later changes are mirrored. Edits from
 * drops, Add, Remove and ClearVisualObjects go to the data manager and are saved at once; the
 * scene itself changes only through the helpers' callbacks. Events from the project manager, the
 * data manager and the resource manager deselect, reload or prune links when the selected project,
 * file or a resource goes away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
    /// <summary>
    /// Selection state lives in the three selected fields, which only SelectProjectInternal
    /// assigns, so every public edit method reads them once into locals and does nothing unless a
    /// project and file are selected.
    /// </summary>
    public class GplProjectVisualizerStateManager : VisualizerStateManagerBase, IGplProjectVisualizerStateManager
    {
        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly IVisualizerContext visualizerContext;
        private readonly VisualResourceManager visualResourceManager;
        private readonly ProjectManager projectManager;
        private readonly BackgroundExecutor backgroundExecutor;
        private readonly ProjectDataHelper projectDataHelper;
        private readonly ResourceLinkHelper resourceLinkHelper;
        /// <summary>
        /// Project and file are set and cleared together, and the selected display can stay null
        /// while both are set when GetVisualScene returns null.
        /// </summary>
        private GplProject selectedProject;
        private GplFile selectedFile;
        private VisualDisplay selectedDisplay;
        /// <summary>
        /// Invoked on double-click of a project-data link with the link's own project and file, not
        /// the current selection.
        /// </summary>
        public Action<GplProject, GplFile, GplProjectData> NavigateToProjectVariable { get; set; }
        /// <summary>
        /// Invoked on double-click of a resource link with the current selection.
        /// </summary>
        public Action<GplProject, GplFile, VisualResourceLink> NavigateToVisualResourceLink { get; set; }
        /// <summary>
        /// Raised after every selection change, including a deselection where all three arguments
        /// are null.
        /// </summary>
        public event Action<GplProject, GplFile, VisualDisplay> ProjectReferenceChanged;
        public GplProject SelectedProject => selectedProject;
        public GplFile SelectedFile => selectedFile;
        public VisualDisplay SelectedDisplay => selectedDisplay;

        public GplProjectVisualizerStateManager(ILanguageService languageService,
                                               ILogService logService,
                                               IKinematicService kinematicService, 
                                               ITrajectoryGenerator trajectoryGenerator,
                                               IRobotDescriptorContext robotDescriptorContext,
                                               IVisualizerContext visualizerContext,
                                               VisualResourceManager visualResourceManager,
                                               ProjectManager projectManager,
                                               GpoDataManager gpoDataManager,
                                               VisualDisplayDataManager visualDisplayDataManager
                                               )
            : base(visualizerContext)
        {
            this.logService = logService;
            this.logSource = logService.GetLogSource("DefaultRobotVisualizerStateManager");
            this.visualResourceManager = visualResourceManager;
            this.projectManager = projectManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.visualizerContext = visualizerContext;

            // Both helpers build scene objects from links and report back through callbacks, so
            // adding and removing from the scene happens in one place, OnChangeScene.
            this.projectDataHelper = new ProjectDataHelper(languageService, logSource, kinematicService, trajectoryGenerator, projectManager, gpoDataManager, robotDescriptorContext);
            this.projectDataHelper.OnAddScene = visualObjects => this.OnChangeScene(visualObjects, add: true);
            this.projectDataHelper.OnRemoveScene = visualObjects => this.OnChangeScene(visualObjects, add: false);
            // Drawing work from the helper is dispatched the same way as selection changes.
            this.projectDataHelper.OnDrawingUpdate = action => this.OnDrawingUpdate(action);
            this.projectDataHelper.OnProjectDataDoubleClick = visualObject => this.OnProjectDataDoubleClick(visualObject);

            this.resourceLinkHelper = new ResourceLinkHelper(logSource);
            this.resourceLinkHelper.OnAddScene = visualObjects => this.OnChangeScene(visualObjects, add: true);
            this.resourceLinkHelper.OnRemoveScene = visualObjects => this.OnChangeScene(visualObjects, add: false);
            this.resourceLinkHelper.OnResourceDoubleClick = visualObject => this.OnResourceLinkDoubleClick(visualObject);

            this.backgroundExecutor = new BackgroundExecutor(logService);
            this.backgroundExecutor.EnableQueue = true;

            // These subscriptions are undone in Dispose, in the same order.
            this.projectManager.PropertyChanged += this.ProjectManager_PropertyChanged;
            this.projectManager.ProjectDeleting += this.ProjectManager_ProjectDeleting;
            this.projectManager.ProjectFileDeleting += this.ProjectManager_ProjectFileDeleting;
            this.visualDisplayDataManager.FileDiscarded += this.VisualDisplayDataManager_FileDiscarded;
            this.visualResourceManager.ResourceRemoved += this.VisualResourceManager_ResourceRemoved;
            // Each drop handler is paired with a check method that the visualizer can call before
            // accepting a drop.
            visualizerContext.VisualizerProperties.RegisterAssociation<ProjectDataDropDescriptor>(this.OnProjectDataDrop, this.CanProjectDataDrop);
            visualizerContext.VisualizerProperties.RegisterAssociation<ResourceDropDescriptor>(this.OnResourceDrop, this.CanResourceDrop);
        }

        /// <summary>
        /// Passing two nulls deselects. The actual switch runs in SelectProjectInternal through
        /// BeginInvoke with alwaysDispatch false, so callers must not assume the new selection is
        /// in place when this returns.
        /// </summary>
        public void SelectProject(GplProject project, GplFile file)
        {
            this.BeginInvoke(() => this.SelectProjectInternal(project, file), alwaysDispatch: false);
        }

        /// <summary>
        /// Removes every project-data link and resource link of the selected file and persists the
        /// result; without a full selection it does nothing.
        /// </summary>
        public void ClearVisualObjects()
        {
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project != null && file != null)
            {
                this.visualDisplayDataManager.RemoveAllProjectDataLinks(project, file);
                this.visualDisplayDataManager.RemoveAllResourceLinks(project, file);
                this.visualDisplayDataManager.SaveFile(project, file);
            }
        }

        /// <summary>
        /// The single link is wrapped in an array for the batch API, and the file is saved on every
        /// call.
        /// </summary>
        public void Add(VisualProjectDataLinkBase visualProjectDataLinkBase)
        {
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project != null && file != null)
            {
                this.visualDisplayDataManager.AddProjectDataLink(project, file, new VisualProjectDataLinkBase[] { visualProjectDataLinkBase });
                this.visualDisplayDataManager.SaveFile(project, file);
            }
        }

        /// <summary>
        /// removeChildren is passed straight to the data manager; the scene is updated through the
        /// display's collection notifications rather than here.
        /// </summary>
        public void Remove(VisualResourceLink visualResourceLink, bool removeChildren)
        {
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project != null && file != null)
            {
                this.visualDisplayDataManager.RemoveResourceLink(project, file, visualResourceLink, removeChildren);
                this.visualDisplayDataManager.SaveFile(project, file);
            }
        }

        public void Remove(VisualProjectDataLinkBase visualProjectDataLinkBase)
        {
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project != null && file != null)
            {
                this.visualDisplayDataManager.RemoveProjectDataLink(project, file, visualProjectDataLinkBase);
                this.visualDisplayDataManager.SaveFile(project, file);
            }
        }

        /// <summary>
        /// Needs a loaded display as well as a project and file, and the dropped data must come
        /// from the selected project by reference; the descriptor's file is not compared.
        /// </summary>
        public bool CanProjectDataDrop(ProjectDataDropDescriptor descriptor)
        {
            var display = this.selectedDisplay;
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (display == null || project == null || file == null) return false;
            if (descriptor.Project != project) return false;

            return true;
        }

        /// <summary>
        /// Repeats the checks of CanProjectDataDrop, so a drop that arrives without a prior check
        /// is still refused.
        /// </summary>
        public void OnProjectDataDrop(ProjectDataDropDescriptor descriptor)
       {
            var display = this.selectedDisplay;
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (display == null || project == null || file == null) return;
            if (descriptor.Project != project) return;

            foreach (var data in descriptor.ProjectData)
            {
                // Data already linked in the display, as judged by DoesMatch, is skipped so
                // dropping it twice adds no second link.
                var exists = display.ProjectData.Any(link => VisualDisplayUtils.DoesMatch(descriptor, data, link));
                if (!exists)
                {
                    VisualProjectDataLinkBase link = null;
                    // Only location and frame data get a link type; any other dropped data leaves
                    // link null and is skipped below.
                    if (data is Ralvenia.Common.Communication.Managers.Projects.Variables.LocationData)
                    {
                        link = new VisualProjectDataLinkLocation()
                        {
                            ProjectDataName = data.ReferenceName
                        };
                    }
                    else if (data is Ralvenia.Common.Communication.Managers.Projects.Variables.FrameData)
                    {
                        link = new VisualProjectDataLinkFrame()
                        {
                            ProjectDataName = data.ReferenceName
                        };
                    }
                    if (link == null) continue;
                    // The link keeps the descriptor's project and file, which
                    // OnProjectDataDoubleClick later uses for navigation.
                    link.Project = descriptor.Project;
                    link.File = descriptor.File;

                    this.visualDisplayDataManager.AddProjectDataLink(project, file, new VisualProjectDataLinkBase[] { link });
                    // Saves once per added link, so dropping three new items writes the file three
                    // times.
                    this.visualDisplayDataManager.SaveFile(project, file);
                }
            }
        }

        /// <summary>
        /// Unlike project data, resources are not tied to a project, so only a full selection with
        /// a loaded display is required.
        /// </summary>
        public bool CanResourceDrop(ResourceDropDescriptor descriptor)
        {
            var display = this.selectedDisplay;
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (display == null || project == null || file == null) return false;

            return true;
        }

        public void OnResourceDrop(ResourceDropDescriptor descriptor)
        {
            var display = this.selectedDisplay;
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (display == null || project == null || file == null) return;

            foreach (var resource in descriptor.Resources)
            {
                // Every dropped resource gets a new link with no duplicate check, placed at the
                // fixed position 500, 500, 0.
                var link = new VisualResourceLink();
                link.ResourceIdentifier = resource.Identifier;
                link.Resource = resource;
                link.Position = new GplTransform(500, 500, 0);
                this.visualDisplayDataManager.AddResourceLink(project, file, new VisualResourceLink[] { link });
            }
            // Saved once after the loop, even when the descriptor carries no resources.
            this.visualDisplayDataManager.SaveFile(project, file);
        }

        /// <summary>
        /// Order matters: the old display is unsubscribed before its objects leave the scene so no
        /// late notification can re-add them, and the old file is dereferenced before the new one
        /// is referenced. Calling it with the already selected pair still releases and
        /// re-references the file and reloads its display.
        /// </summary>
        private void SelectProjectInternal(GplProject project, GplFile file)
        {
            if (this.selectedDisplay != null)
            {
                this.selectedDisplay.ProjectData.CollectionChanged -= this.SelectedDisplayProjectData_CollectionChanged;
                this.selectedDisplay.Resources.CollectionChanged -= this.Resources_CollectionChanged;
                // ToArray takes a snapshot of the collections before the helpers walk them.
                this.projectDataHelper.RemoveFromScene(this.selectedDisplay.ProjectData.ToArray());
                this.resourceLinkHelper.RemoveFromScene(this.selectedDisplay.Resources.ToArray());
                this.selectedDisplay = null;
            }

            if (this.selectedProject != null && this.selectedFile != null)
            {
                // Each selection holds exactly one reference on its file, released here before any
                // new reference is taken.
                this.visualDisplayDataManager.DereferenceFile(this.selectedProject, this.selectedFile);
                this.selectedProject = null;
                this.selectedFile = null;
            }
            if (project != null && file != null)
            {
                this.visualDisplayDataManager.ReferenceFile(project, file);
                this.selectedProject = project;
                this.selectedFile = file;
                // If the data manager has no scene for this file, project and file stay selected
                // but nothing is drawn and no subscription is made; the drop checks then refuse
                // drops.
                this.selectedDisplay = this.visualDisplayDataManager.GetVisualScene(this.selectedProject, selectedFile);
                if (this.selectedDisplay != null)
                {
                    var projectLinks = this.visualDisplayDataManager.GetProjectLinks(this.selectedProject, this.selectedFile);
                    // Resource links come back through an out parameter, unlike the project links
                    // above.
                    this.visualDisplayDataManager.GetResourceLinks(project, file, out var resourceLinks);
                    this.projectDataHelper.AddToScene(projectLinks.ToArray());
                    this.resourceLinkHelper.AddToScene(resourceLinks.ToArray());
                    // Subscribing only after the initial AddToScene keeps the existing links from
                    // being added twice.
                    this.selectedDisplay.ProjectData.CollectionChanged += this.SelectedDisplayProjectData_CollectionChanged;
                    this.selectedDisplay.Resources.CollectionChanged += this.Resources_CollectionChanged;
                }
            }
            // These notifications fire on every call, even when the selection did not change.
            // SelectedDisplay gets no PropertyChanged; listeners learn of it through
            // ProjectReferenceChanged.
            this.OnPropertyChanged(nameof(this.SelectedProject));
            this.OnPropertyChanged(nameof(this.SelectedFile));
            this.OnProjectReferenceChanged();
        }


        private void OnProjectReferenceChanged()
        {
            this.ProjectReferenceChanged?.Invoke(this.selectedProject, this.selectedFile, this.selectedDisplay);
        }

        /// <summary>
        /// Deselects through SelectProjectInternal directly, not SelectProject, so the scene
        /// cleanup and the file dereference happen now rather than through BeginInvoke, and before
        /// the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.projectManager.PropertyChanged -= this.ProjectManager_PropertyChanged;
            this.projectManager.ProjectDeleting -= this.ProjectManager_ProjectDeleting;
            this.projectManager.ProjectFileDeleting -= this.ProjectManager_ProjectFileDeleting;
            this.visualDisplayDataManager.FileDiscarded -= this.VisualDisplayDataManager_FileDiscarded;
            this.visualResourceManager.ResourceRemoved -= this.VisualResourceManager_ResourceRemoved;
            this.SelectProjectInternal(project: null, file: null);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by both helpers; the add flag selects between adding and removing each object in
        /// the visualizer's scene.
        /// </summary>
        private void OnChangeScene(VisualObjectBase[] visualObjects, bool add)
        {
            var properites = this.visualizerContext.VisualizerProperties;
            if (add)
            {
                foreach (var vo in visualObjects)
                {
                    properites.Scene.AddVisualObject(vo);
                }
            }
            else
            {
                foreach (var vo in visualObjects)
                {
                    properites.Scene.RemoveVisualObject(vo);
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch as SelectProject, so drawing updates may run after the helper's
        /// call returns.
        /// </summary>
        private void OnDrawingUpdate(Action action)
        {
            this.BeginInvoke(action, alwaysDispatch: false);
        }

        /// <summary>
        /// The project data is resolved from the link itself, and navigation happens only when the
        /// link carries a project and file and the data can still be found.
        /// </summary>
        private void OnProjectDataDoubleClick(VisualProjectDataLinkBase visualObject)
        {
            var data = VisualDisplayDataManager.GetLinkedProjectData(visualObject);
            if (visualObject.Project != null && visualObject.File != null && data != null)
            {
                this.NavigateToProjectVariable(visualObject.Project, visualObject.File, data);
            }
        }

        /// <summary>
        /// Resource links carry no project or file of their own here, so the current selection is
        /// used and nothing happens without one.
        /// </summary>
        private void OnResourceLinkDoubleClick(VisualResourceLink visualResourceLink)
        {
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project == null || file == null) return;

            this.NavigateToVisualResourceLink(project, file, visualResourceLink);
        }

        /// <summary>
        /// Mirrors edits of the selected display's project-data links into the scene. Add and
        /// Remove pass the changed items on; other actions such as Replace and Move make no scene
        /// change.
        /// </summary>
        private void SelectedDisplayProjectData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var display = this.selectedDisplay;
            if (display == null) return;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var newItems = e.NewItems.Cast<VisualProjectDataLinkBase>();
                        this.projectDataHelper.AddToScene(newItems);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        var oldItems = e.OldItems.Cast<VisualProjectDataLinkBase>();
                        this.projectDataHelper.RemoveFromScene(oldItems);
                    }
                    break;
                // A Reset carries no item list, so the helper drops everything it placed and
                // rebuilds from the display's current contents.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        this.projectDataHelper.RemoveAllFromScene();
                        this.projectDataHelper.AddToScene(display.ProjectData);
                    }
                    break;
            }
        }

        /// <summary>
        /// The same mirroring as for project data, applied to the display's resource links.
        /// </summary>
        private void Resources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var display = this.selectedDisplay;
            if (display == null) return;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var newItems = e.NewItems.Cast<VisualResourceLink>();
                        this.resourceLinkHelper.AddToScene(newItems);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        var oldItems = e.OldItems.Cast<VisualResourceLink>();
                        this.resourceLinkHelper.RemoveFromScene(oldItems);
                    }
                    break;
                // As with project data, a Reset is handled by clearing the helper's objects and
                // re-adding all current resource links.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        this.resourceLinkHelper.RemoveAllFromScene();
                        this.resourceLinkHelper.AddToScene(display.Resources);
                    }
                    break;
            }
        }

        /// <summary>
        /// Both checks compare by reference, so only deleting the exact selected file deselects;
        /// deleting another file of the same project leaves the selection alone.
        /// </summary>
        private void ProjectManager_ProjectFileDeleting(GplProject project, GplFile file)
        {
            if (project != this.selectedProject) return;
            if (file != this.selectedFile) return;

            this.SelectProject(project: null, file: null);
        }

        /// <summary>
        /// Deleting the selected project deselects whatever file of it was shown.
        /// </summary>
        private void ProjectManager_ProjectDeleting(GplProject project)
        {
            if (project != this.selectedProject) return;

            this.SelectProject(project: null, file: null);
        }

        /// <summary>
        /// Covers a project leaving the list without a ProjectDeleting event: when the Projects
        /// property changes and the selected project is no longer contained, the selection is
        /// cleared.
        /// </summary>
        private void ProjectManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectManager.Projects))
            {
                if (this.selectedProject != null && !this.projectManager.Projects.Contains(this.selectedProject))
                {
                    this.SelectProject(project: null, file: null);
                }
            }
        }

        /// <summary>
        /// When the selected file's unsaved display data is discarded, reselecting the same pair
        /// runs SelectProjectInternal again, which removes the old objects from the scene,
        /// re-references the file and loads its display afresh.
        /// </summary>
        private void VisualDisplayDataManager_FileDiscarded(GplProject project, GplFile file)
        {
            var selectedProject = this.selectedProject;
            var selectedFile = this.selectedFile;
            if (project != selectedProject) return;
            if (file != selectedFile) return;

            this.SelectProject(project, file);
        }

        /// <summary>
        /// Removes every link of the selected file whose identifier matches the removed resource.
        /// The matches are copied with ToArray before removal starts, each Remove call saves the
        /// file separately, and child links are kept because removeChildren is false.
        /// </summary>
        private void VisualResourceManager_ResourceRemoved(object sender, VisualResourceEventArgs e)
        {
            var resource = e.Resource;
            var project = this.selectedProject;
            var file = this.selectedFile;
            if (project == null || file == null) return;
            this.visualDisplayDataManager.GetResourceLinks(project, file, out var allLinks);
            var toRemove = allLinks.Where(rl => rl.ResourceIdentifier == resource.Identifier).ToArray();
            foreach (var visualResourceLink in toRemove)
            {
                this.Remove(visualResourceLink, removeChildren: false);
            }
        }
    }
}
