/*
 * Maintains the user's virtual displays, which are named views that link project locations, frames
 * and CAD resources into the visualizer scene. It exposes commands to add, copy and delete
 * displays, remove or unparent links, and import, edit or delete CAD resources. Drops onto the
 * visualizer add links to whichever display is currently selected. The constructor creates a
 * VirtualDisplayHelper and routes its scene, drawing and command callbacks back through
 * BeginInvoke. Handlers on the context, display manager, data manager and project manager refresh
 * command state, re-hook the selected display, or prune links whose data was removed or released.
 * Dispose detaches those handlers.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays
{
    /// <summary>
    /// The service holds no display data of its own. Every command reads
    /// VirtualDisplayManager.SelectedDisplay at the moment it runs, so it acts on the current
    /// selection rather than on a captured one.
    /// </summary>
    public class VirtualDisplayService : ViewModelBase, IVirtualDisplayService
    {
        #region Private Fields
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly VisualizerContext visualizerContext;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly VirtualDisplayManager virtualDisplayManager;
        private readonly GplContext gplContext;
        /// <summary>
        /// Owned by this instance and built in the constructor. It turns the selected display into
        /// scene objects and reports back through the callbacks wired below.
        /// </summary>
        private readonly VirtualDisplayHelper virtualDisplayHelper;
        #endregion

        #region Constructor(s)
        public VirtualDisplayService(
            ILanguageService languageService,
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            IKinematicService kinematicService,
            IRobotDescriptorContext robotDescriptorContext,
            VisualizerContext visualizerContext,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            VirtualDisplayManager virtualDisplayManager,
            GplContext gplContext) : base(languageService, logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.visualizerContext = visualizerContext;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.virtualDisplayManager = virtualDisplayManager;
            this.gplContext = gplContext;

            // The kinematic service and robot descriptor context go only to the helper; this class
            // keeps no reference to either.
            virtualDisplayHelper = new VirtualDisplayHelper(
                logService,
                kinematicService,
                projectManager,
                gpoDataManager,
                robotDescriptorContext);

            // Scene additions and removals, drawing updates and command refreshes from the helper
            // are queued with BeginInvoke rather than run inline. The two double-click callbacks
            // below run directly in the caller's context.
            virtualDisplayHelper.OnUpdateCommands = () => BeginInvoke(new Action(UpdateCommands));
            virtualDisplayHelper.OnAddScene = (visualObjectBase) => BeginInvoke(new Action(() => ChangeScene(visualObjectBase, true)));
            virtualDisplayHelper.OnRemoveScene = (visualObjectBase) => BeginInvoke(new Action(() => ChangeScene(visualObjectBase, false)));
            virtualDisplayHelper.OnDrawingUpdate = (action) => BeginInvoke(new Action(() => action.Invoke()));
            virtualDisplayHelper.OnLocationDoubleClick = (virtualLocationLink) => OnLocationDoubleClick(virtualLocationLink);
            virtualDisplayHelper.OnResourceLinkDoubleClick = (virtualResourceLink) => OnResourceDoubleClick(virtualResourceLink);

            // Commands must exist before anything calls UpdateCommands, because it dereferences
            // them without null checks. InitializeSelectedState then hooks the display that is
            // already selected at construction.
            InitializeCommands();
            InitializeAssociations();
            InitializeSelectedState();

            // Handlers are attached only after initialization, so events raised while the object
            // is being set up cannot reach a half-built instance.
            this.gplContext.PropertyChanged += GplContext_PropertyChanged;
            this.virtualDisplayManager.PropertyChanged += VirtualDisplayManager_PropertyChanged;

            this.gpoDataManager.DataRemoved += GpoDataManager_DataRemoved;
            this.gpoDataManager.FileReleased += GpoDataManager_FileReleased;
            this.gpoDataManager.FileDiscarded += GpoDataManager_FileDiscarded;
            this.gpoDataManager.DataRenamed += GpoDataManager_DataRenamed;

            this.projectManager.PropertyChanged += ProjectManager_PropertyChanged;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Re-evaluates CanExecute on every command after a selection, collection or connection
        /// change. CanChangeDefaultRobotConfiguration is computed from gplContext.IsConnected
        /// rather than stored, so it gets an explicit change notification here.
        /// </summary>
        private void UpdateCommands()
        {
            DeleteSelectedVirtualDisplayCommand.RaiseCanExecuteChanged();
            AddVirtualDisplayCommand.RaiseCanExecuteChanged();
            CopySelectedVirtualDisplayCommand.RaiseCanExecuteChanged();

            DeleteSelectedProjectDataCommand.RaiseCanExecuteChanged();
            DeleteAllProjectDataCommand.RaiseCanExecuteChanged();
            NavigateToLSelectedProjectDataCommand.RaiseCanExecuteChanged();

            DeleteSelectedResourceLinkCommand.RaiseCanExecuteChanged();
            UnParentSelectedResourceLinkCommand.RaiseCanExecuteChanged();
            DeleteAllResourceLinksCommand.RaiseCanExecuteChanged();
            ImportCadResourceCommand.RaiseCanExecuteChanged();
            DeleteSelectedCadResourceCommand.RaiseCanExecuteChanged();
            EditSelectedCadResourceCommand.RaiseCanExecuteChanged();

            OnPropertyChanged(nameof(CanChangeDefaultRobotConfiguration));
        }

        /// <summary>
        /// The add-display and import commands have no predicate and are therefore always enabled.
        /// Every other command is gated by its matching Can method.
        /// </summary>
        private void InitializeCommands()
        {
            DeleteSelectedVirtualDisplayCommand = new DelegateCommand(OnDeleteSelectedVirtualDisplay, CanDeleteSelectedVirtualDisplay);
            AddVirtualDisplayCommand = new DelegateCommand(OnAddVirtualDisplay);
            CopySelectedVirtualDisplayCommand = new DelegateCommand(OnCopySelectedVirtualDisplay, CanCopySelectedVirtualDisplay);

            DeleteSelectedProjectDataCommand = new DelegateCommand(OnDeleteSelectedProjectData, CanDeleteSelectedProjectData);
            DeleteAllProjectDataCommand = new DelegateCommand(OnDeleteAllProjectData, CanDeleteAllProjectData);
            NavigateToLSelectedProjectDataCommand = new DelegateCommand(OnNavigateToLSelectedProjectData, CanNavigateToLSelectedProjectData);

            DeleteSelectedResourceLinkCommand = new DelegateCommand(OnDeleteSelectedResourceLink, CanDeleteSelectedResourceLink);
            UnParentSelectedResourceLinkCommand = new DelegateCommand(OnUnParentSelectedResourceLink, CanUnParentSelectedResourceLink);
            DeleteAllResourceLinksCommand = new DelegateCommand(OnDeleteAllResourceLinks, CanDeleteAllResourceLinks);
            ImportCadResourceCommand = new DelegateCommand(OnImportCadResource);
            DeleteSelectedCadResourceCommand = new DelegateCommand(OnDeleteSelectedCadResource, CanDeleteSelectedCadResource);
            EditSelectedCadResourceCommand = new DelegateCommand(OnEditSelectedCadResource, CanEditSelectedCadResource);
        }

        /// <summary>
        /// Moves the PropertyChanged hook from the previously tracked display to the manager's
        /// current selection. At most one display is observed at a time, and repeated calls never
        /// double-subscribe. A null selection is still passed to the helper, and then nothing is
        /// hooked.
        /// </summary>
        private void InitializeSelectedState()
        {
            if (lastSelectedVirtualDisplay != null)
            {
                lastSelectedVirtualDisplay.PropertyChanged -= selectedVirtualDisplay_PropertyChanged;
            }

            lastSelectedVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            virtualDisplayHelper.ChangeDisplay(lastSelectedVirtualDisplay);

            if (lastSelectedVirtualDisplay != null)
            {
                lastSelectedVirtualDisplay.PropertyChanged += selectedVirtualDisplay_PropertyChanged;
            }
        }

        /// <summary>
        /// Drops are dispatched by descriptor type: project-data drops become data links, resource
        /// drops become resource links, both on the selected display.
        /// </summary>
        private void InitializeAssociations()
        {
            var visualizerService = visualizerContext.VisualizerService;
            visualizerService.RegisterAssociation<ProjectDataDropDescriptor>(OnProjectDataAssociated);
            visualizerService.RegisterAssociation<ResourceDropDescriptor>(OnResourceAssociated);
        }

        private VirtualResource selectedResource;
        /// <summary>
        /// Selected CAD resource in the library. This is separate from the selected display's
        /// SelectedResourceLink.
        /// </summary>
        public VirtualResource SelectedResource
        {
            get => selectedResource;
            set
            {
                // Command state is refreshed only when UpdateValue reports a real change. The
                // null-conditional calls tolerate the setter running before the commands exist.
                if (UpdateValue(value, ref selectedResource))
                {
                    DeleteSelectedCadResourceCommand?.RaiseCanExecuteChanged();
                    EditSelectedCadResourceCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public VirtualDisplayManager VirtualDisplayManager => virtualDisplayManager;

        /// <summary>
        /// True only while disconnected. UpdateCommands raises the change notification whenever
        /// IsConnected flips.
        /// </summary>
        public bool CanChangeDefaultRobotConfiguration
        {
            get => !gplContext.IsConnected;
        }

        /// <summary>
        /// The display whose PropertyChanged this service is currently subscribed to, kept so the
        /// handler can be removed when the selection changes.
        /// </summary>
        private VirtualDisplay? lastSelectedVirtualDisplay;

        public DelegateCommand DeleteSelectedVirtualDisplayCommand { get; private set; }
        /// <summary>
        /// Requires more than one available display, so the last one can never be deleted. With a
        /// single display the command is disabled.
        /// </summary>
        private bool CanDeleteSelectedVirtualDisplay()
        {
            return VirtualDisplayManager.SelectedDisplay != null && VirtualDisplayManager.AvailableDisplays.Length > 1;
        }
        private void OnDeleteSelectedVirtualDisplay()
        {
            // Execute re-checks the selection and asks for confirmation; declining leaves the
            // display untouched.
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }
            if (!calvoBexPromptService.ConfirmDeleteVisualDisplay(targetVirtualDisplay.Name))
            {
                return;
            }
            VirtualDisplayManager.Remove(targetVirtualDisplay);
        }

        public DelegateCommand AddVirtualDisplayCommand { get; private set; }
        private void OnAddVirtualDisplay()
        {
            // The generated name is unique among existing displays, compared case-insensitively.
            var newDisplayViewName = GetNewDisplayViewName();
            var newVirtualDisplay = new VirtualDisplay()
            {
                Name = newDisplayViewName
            };
            VirtualDisplayManager.Add(newVirtualDisplay);
        }

        public DelegateCommand CopySelectedVirtualDisplayCommand { get; private set; }
        private bool CanCopySelectedVirtualDisplay()
        {
            return VirtualDisplayManager.SelectedDisplay != null;
        }
        private void OnCopySelectedVirtualDisplay()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }

            // Built with the copy constructor from the selected display, then renamed so the copy
            // never shares a name with its source.
            var duplicateVirtualDisplay = new VirtualDisplay(targetVirtualDisplay);
            duplicateVirtualDisplay.Name = GetNewDisplayViewName();

            VirtualDisplayManager.Add(duplicateVirtualDisplay);
        }

        public DelegateCommand DeleteSelectedProjectDataCommand { get; private set; }
        private bool CanDeleteSelectedProjectData()
        {
            return VirtualDisplayManager.SelectedDisplay?.SelectedProjectDataLink != null;
        }
        /// <summary>
        /// Removes only the selected link. Other links to the same project or file stay on the
        /// display.
        /// </summary>
        private void OnDeleteSelectedProjectData()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            var targetVirtualProjectDataLink = targetVirtualDisplay?.SelectedProjectDataLink;
            if (targetVirtualDisplay == null || targetVirtualProjectDataLink == null)
            {
                return;
            }
            targetVirtualDisplay.ProjectData.Remove(targetVirtualProjectDataLink);
        }

        public DelegateCommand DeleteAllProjectDataCommand { get; private set; }
        private bool CanDeleteAllProjectData()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            return targetVirtualDisplay != null && targetVirtualDisplay.ProjectData.Count > 0;
        }
        private void OnDeleteAllProjectData()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }
            // Clearing needs confirmation. The two flags are the reverse of those passed when
            // clearing resource links below.
            if (!calvoBexPromptService.ConfirmClearVisualScene(targetVirtualDisplay.Name, true, false))
            {
                return;
            }
            targetVirtualDisplay.ProjectData.Clear();
        }

        public DelegateCommand NavigateToLSelectedProjectDataCommand { get; private set; }
        /// <summary>
        /// Enabled only when the selected link resolves to a project and file and that project is
        /// still in projectManager.Projects. Links to projects no longer loaded therefore cannot be
        /// followed.
        /// </summary>
        private bool CanNavigateToLSelectedProjectData()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            var project = targetVirtualDisplay?.SelectedProjectDataLink?.Project;
            var file = targetVirtualDisplay?.SelectedProjectDataLink?.File;

            return project != null && file != null && projectManager.Projects.Contains(project);
        }
        /// <summary>
        /// Execute additionally requires the link to resolve its ProjectData entry, which
        /// CanExecute does not check.
        /// </summary>
        private void OnNavigateToLSelectedProjectData()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            var project = targetVirtualDisplay?.SelectedProjectDataLink?.Project;
            var file = targetVirtualDisplay?.SelectedProjectDataLink?.File;
            var projectData = targetVirtualDisplay?.SelectedProjectDataLink?.ProjectData;

            if (project == null || file == null || projectData == null)
            {
                return;
            }

            gplContext.NavigateToProjectVariable(project, file, projectData);
        }

        public DelegateCommand DeleteSelectedResourceLinkCommand { get; private set; }
        private bool CanDeleteSelectedResourceLink()
        {
            return VirtualDisplayManager.SelectedDisplay?.SelectedResourceLink != null;
        }
        private void OnDeleteSelectedResourceLink()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            var targetVirtualResourceLink = targetVirtualDisplay?.SelectedResourceLink;
            if (targetVirtualDisplay == null || targetVirtualResourceLink == null)
            {
                return;
            }
            // Deletes the selected resource link from the selected display.
            targetVirtualDisplay.Remove(targetVirtualResourceLink, true);
        }

        public DelegateCommand UnParentSelectedResourceLinkCommand { get; private set; }
        private bool CanUnParentSelectedResourceLink()
        {
            // Enabled only when the selected resource link has a parent, so top-level links cannot
            // be unparented.
            return VirtualDisplayManager.SelectedDisplay?.SelectedResourceLink?.Parent != null;
        }
        private void OnUnParentSelectedResourceLink()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            var targetVirtualResourceLink = targetVirtualDisplay?.SelectedResourceLink;
            if (targetVirtualResourceLink == null)
            {
                return;
            }
            targetVirtualDisplay?.UnParent(targetVirtualResourceLink);
        }

        public DelegateCommand DeleteAllResourceLinksCommand { get; private set; }
        private bool CanDeleteAllResourceLinks()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            return targetVirtualDisplay != null && targetVirtualDisplay.Resources.Count > 0;
        }
        private void OnDeleteAllResourceLinks()
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }
            if (!calvoBexPromptService.ConfirmClearVisualScene(targetVirtualDisplay.Name, false, true))
            {
                return;
            }
            targetVirtualDisplay.Resources.Clear();
        }

        public DelegateCommand ImportCadResourceCommand { get; private set; }
        /// <summary>
        /// Nothing is added if the import dialog is cancelled.
        /// </summary>
        private void OnImportCadResource()
        {
            // Ask user for the cad file
            if (!calvoBexPromptService.ShowCadImportUI(
                out string sourcePath,
                out string[] relatedFiles,
                out GplTransform transform,
                out string thumbnailImagePath,
                out string friendlyName,
                out string category))
            {
                return;
            }

            // Add the new resource
            var newVirtualResource = new VirtualResource(VirtualDisplayManager);
            // Name and ThumbnailImageName store bare file names with the directory stripped. The
            // full paths travel separately in the import list.
            newVirtualResource.Name = Path.GetFileName(sourcePath);
            newVirtualResource.Offset = transform;
            newVirtualResource.ThumbnailImageName = Path.GetFileName(thumbnailImagePath);
            newVirtualResource.FriendlyName = friendlyName;
            newVirtualResource.Category = category;

            // The list handed to the manager is the related files followed by the thumbnail path.
            var filesToImport = new List<string>();
            filesToImport.AddRange(relatedFiles);
            filesToImport.Add(thumbnailImagePath);

            VirtualDisplayManager.Add(newVirtualResource, true, filesToImport.ToArray());
        }

        public DelegateCommand DeleteSelectedCadResourceCommand { get; private set; }
        private bool CanDeleteSelectedCadResource()
        {
            return SelectedResource != null;
        }
        /// <summary>
        /// Deletes the library resource selected in SelectedResource, after a confirmation that
        /// shows its friendly name.
        /// </summary>
        private void OnDeleteSelectedCadResource()
        {
            var targetVirtualResource = SelectedResource;
            if (targetVirtualResource == null)
            {
                return;
            }
            if (!calvoBexPromptService.ConfirmDeleteVirtualResource(targetVirtualResource.FriendlyName))
            {
                return;
            }
            VirtualDisplayManager.Remove(targetVirtualResource);
        }

        public DelegateCommand EditSelectedCadResourceCommand { get; private set; }
        private bool CanEditSelectedCadResource()
        {
            return SelectedResource != null;
        }
        private void OnEditSelectedCadResource()
        {
            var targetVirtualResource = SelectedResource;
            if (targetVirtualResource == null)
            {
                return;
            }

            // The edit dialog receives the resource itself, so any changes apply to that instance.
            calvoBexPromptService.ShowEditVirtualResourceUI(targetVirtualResource);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds a link for each dropped item that the selected display does not already hold, using
        /// DoesMatch for the comparison. For example, dropping A and B when A is already linked
        /// adds only B. New links store project, file and data names plus the project source path,
        /// not object references.
        /// </summary>
        private void OnProjectDataAssociated(ProjectDataDropDescriptor dropDescriptor)
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }

            foreach (var item in dropDescriptor.ProjectData)
            {
                var exists = targetVirtualDisplay.ProjectData.Any((link) =>
                {
                    return VirtualDisplayUtils.DoesMatch(dropDescriptor, item, link);
                });

                if (!exists)
                {
                    var newProjectDataLink = new VirtualProjectDataLink()
                    {
                        ProjectName = dropDescriptor.Project.Name,
                        FileName = dropDescriptor.File.Name,
                        ProjectDataName = item.ReferenceName,
                        SourcePath = dropDescriptor.Project.SourcePath
                    };

                    targetVirtualDisplay.ProjectData.Add(newProjectDataLink);
                }
            }
        }

        /// <summary>
        /// Resource drops are not deduplicated. Every dropped resource gets a new link placed at
        /// (500, 500, 0), so dropping the same resource twice yields two links.
        /// </summary>
        private void OnResourceAssociated(ResourceDropDescriptor dropDescriptor)
        {
            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
            {
                return;
            }
            foreach (var addedResource in dropDescriptor.Resources)
            {
                var newVirtualResourceLink = new VirtualResourceLink()
                {
                    ResourceIdentifier = addedResource.Identifier,
                    Resource = addedResource,
                    Position = new GplTransform(500, 500, 0),
                };
                targetVirtualDisplay.Resources.Add(newVirtualResourceLink);
            }
        }

        /// <summary>
        /// Applies the helper's scene changes to the visualizer scene, adding or removing each
        /// object in the array depending on add.
        /// </summary>
        private void ChangeScene(VisualObjectBase[] visualObjects, bool add)
        {
            var visualizerService = visualizerContext.VisualizerService;
            if (add)
            {
                foreach (var visualObject in visualObjects)
                {
                    visualizerService.Scene.AddVisualObject(visualObject);
                }
            } else
            {
                foreach (var visualObject in visualObjects)
                {
                    visualizerService.Scene.RemoveVisualObject(visualObject);
                }
            }
        }

        /// <summary>
        /// Runs for every display, not just the selected one. FirstOrDefault removes at most one
        /// matching link per display.
        /// </summary>
        private void RemoveProjectData(GplProject project, GplFile file, GplProjectData projectData)
        {
            foreach (var display in VirtualDisplayManager.AvailableDisplays)
            {
                var itemToRemove = display.ProjectData.FirstOrDefault((l) =>
                {
                    return VirtualDisplayUtils.DoesMatch(l, project, file, projectData);
                });
                if (itemToRemove != null)
                {
                    display.ProjectData.Remove(itemToRemove);
                }
            }
        }

        private void RemoveAllProjectData(GplProject project, GplFile file)
        {
            foreach (var display in VirtualDisplayManager.AvailableDisplays)
            {
                // ToArray snapshots the matches before removal. Removing from ProjectData while
                // enumerating the live query would invalidate the enumerator.
                foreach (var virtualProjectDataLink in display.ProjectData.Where((l) =>
                {
                    return VirtualDisplayUtils.BelongsTo(l, project, file);
                }).ToArray())
                {
                    display.ProjectData.Remove(virtualProjectDataLink);
                }
            }
        }

        /// <summary>
        /// Triggered after a data rename so the manager refreshes its displays.
        /// </summary>
        private void UpdateDisplay()
        {
            VirtualDisplayManager.Refresh();
        }

        /// <summary>
        /// Generates a name from the "Display View" base, using a case-insensitive check against
        /// every existing display name to reject taken candidates.
        /// </summary>
        private string GetNewDisplayViewName()
        {
            Func<string, bool> contains = (text) =>
            {
                return VirtualDisplayManager.AvailableDisplays.Any((d) =>
                {
                    return string.Compare(d.Name, text, true) == 0;
                });
            };
            return NameGeneratorUtil.Generate("Display View", " ", "", contains, false);
        }

        /// <summary>
        /// The link is selected only if it belongs to the selected display. Navigation still
        /// happens whenever project, file and data all resolve, even when the link is not in that
        /// display.
        /// </summary>
        private void OnLocationDoubleClick(VirtualProjectDataLink virtualProjectDataLink)
        {
            // Update SelectedProjectDataLink
            var selectedDisplay = virtualDisplayManager.SelectedDisplay;
            if (selectedDisplay == null)
            {
                return;
            }

            if (selectedDisplay.ProjectData.Contains(virtualProjectDataLink))
            {
                selectedDisplay.SelectedProjectDataLink = virtualProjectDataLink;
            }

            // Navigate to the location
            if (virtualProjectDataLink.Project != null && virtualProjectDataLink.File != null && virtualProjectDataLink.ProjectData != null)
            {
                gplContext.NavigateToProjectVariable(virtualProjectDataLink.Project, virtualProjectDataLink.File, virtualProjectDataLink.ProjectData);
            }
        }

        /// <summary>
        /// Selects the double-clicked link without checking membership, then navigates to it within
        /// the selected display.
        /// </summary>
        private void OnResourceDoubleClick(VirtualResourceLink virtualResourceLink)
        {
            var selectedDisplay = virtualDisplayManager.SelectedDisplay;
            if (selectedDisplay == null)
            {
                return;
            }
            selectedDisplay.SelectedResourceLink = virtualResourceLink;
            gplContext.NavigateToVirtualResourceLink(selectedDisplay, virtualResourceLink);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Only IsConnected matters here, because it drives CanChangeDefaultRobotConfiguration.
        /// </summary>
        private void GplContext_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GplContext.IsConnected))
            {
                BeginInvoke(new Action(UpdateCommands));
            }
        }

        /// <summary>
        /// Changes to the display or resource lists refresh command state. A selection change
        /// re-hooks the newly selected display and passes it to the helper.
        /// </summary>
        private void VirtualDisplayManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VirtualDisplayManager.AvailableDisplays) || e.PropertyName == nameof(VirtualDisplayManager.AvailableResources))
            {
                BeginInvoke(new Action(UpdateCommands));
            }

            if (e.PropertyName == nameof(VirtualDisplayManager.SelectedDisplay))
            {
                BeginInvoke(new Action(InitializeSelectedState));
            }
        }

        /// <summary>
        /// Attached only to the selected display. Its collection and selection changes decide which
        /// link commands are enabled.
        /// </summary>
        private void selectedVirtualDisplay_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VirtualDisplay.ProjectData) || e.PropertyName == nameof(VirtualDisplay.Resources)
                || e.PropertyName == nameof(VirtualDisplay.SelectedProjectDataLink) || e.PropertyName == nameof(VirtualDisplay.SelectedResourceLink))
            {
                BeginInvoke(new Action(UpdateCommands));
            }
        }

        /// <summary>
        /// Only location and frame removals prune links; removal of any other data type is ignored
        /// here.
        /// </summary>
        private void GpoDataManager_DataRemoved(GplProject project, GplFile file, GplProjectData projectData)
        {
            if (projectData is LocationData || projectData is FrameData)
            {
                BeginInvoke(new Action(() => RemoveProjectData(project, file, projectData)));
            }
        }

        /// <summary>
        /// Releasing a file drops every link to that file from all displays.
        /// </summary>
        private void GpoDataManager_FileReleased(GplProject project, GplFile file)
        {
            BeginInvoke(new Action(() => RemoveAllProjectData(project, file)));
        }

        /// <summary>
        /// Unlike the other data-manager handlers, this one calls the helper directly instead of
        /// queuing through BeginInvoke.
        /// </summary>
        private void GpoDataManager_FileDiscarded(GplProject project, GplFile file)
        {
            virtualDisplayHelper.RebuildDisplay();
        }

        private void GpoDataManager_DataRenamed(GplProject project, GplFile file, GplProjectData[] projectDataItems)
        {
            BeginInvoke(new Action(UpdateDisplay));
        }

        /// <summary>
        /// When the project list changes, links may resolve differently, so the helper refreshes
        /// immediately.
        /// </summary>
        private void ProjectManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectManager.Projects))
            {
                virtualDisplayHelper.RefreshDisplay();
            }
        }
        #endregion

        #region Cleanup Methods
        /// <summary>
        /// Detaches each context, manager and data-manager handler attached in the constructor
        /// before base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            gplContext.PropertyChanged -= GplContext_PropertyChanged;

            virtualDisplayManager.PropertyChanged -= VirtualDisplayManager_PropertyChanged;

            gpoDataManager.DataRemoved -= GpoDataManager_DataRemoved;
            gpoDataManager.FileReleased -= GpoDataManager_FileReleased;
            gpoDataManager.FileDiscarded -= GpoDataManager_FileDiscarded;
            gpoDataManager.DataRenamed -= GpoDataManager_DataRenamed;

            projectManager.PropertyChanged -= ProjectManager_PropertyChanged;

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Returns false for a null item or when no display is selected. Otherwise the decision is
        /// made by the selected display; newParent is passed through unchecked and may be null.
        /// </summary>
        public bool CanChangeParentage(VirtualResourceLinkHierarchy newParent, VirtualResourceLinkHierarchy item)
        {
            if (item == null)
                return false;

            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
                return false;

            return targetVirtualDisplay.CanChangeParentage(newParent, item);
        }

        /// <summary>
        /// Mirrors CanChangeParentage's guards and applies the change to the selected display only.
        /// </summary>
        public void ChangeParentage(VirtualResourceLinkHierarchy newParent, VirtualResourceLinkHierarchy item)
        {
            if (item == null)
                return;

            var targetVirtualDisplay = VirtualDisplayManager.SelectedDisplay;
            if (targetVirtualDisplay == null)
                return;

            targetVirtualDisplay.ChangeParentage(newParent, item);
        }
    }

}
