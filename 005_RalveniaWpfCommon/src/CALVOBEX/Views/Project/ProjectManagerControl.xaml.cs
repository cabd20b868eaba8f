/*
 * Shows three project trees (memory, flash and PC) and turns the user's clicks, keys and drags in
 * them into selections and commands on a GplContext view model. The view model is taken from
 * DataContext and kept in a field. Its IsConnected changes collapse or restore the grid rows. Only
 * one tree holds a selection at a time, and the selected project, file and repository are written
 * back to the view model. Drags between trees and drops from the file explorer go through
 * DragHelper and DropManager, which call back into this control. The control then picks the target
 * repository or project and runs the copy or import command.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Project
{
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
    using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
    using Ralvenia.Wpf.Common.Resources.Helpers;
    using Ralvenia.Wpf.Common.Resources.Services.Notification;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    public partial class ProjectManagerControl : UserControl
    {
        #region Private Members

        /// <summary>
        /// One drag helper and one drop manager per tree, all sharing the same callbacks; the
        /// methods tell the trees apart by comparing the sender with the three named tree views.
        /// </summary>
        private readonly DragHelper dragHelperMemoryProjects;
        private readonly DragHelper dragHelperFlashProjects;
        private readonly DragHelper dragHelperPCProjects;
        private readonly DropManager dropManagerMemoryProjects;
        private readonly DropManager dropManagerFlashProjects;
        private readonly DropManager dropManagerPCProjects;
        /// <summary>
        /// Heights saved when the connection drops and restored when it returns; until the first
        /// disconnect they hold the constructor's starting ratios.
        /// </summary>
        private GridLength memoryProjectRowHeight;
        private GridLength flashProjectRowHeight;
        private GridLength pCProjectRowHeight;
        private GplContext viewModel;

        #endregion Private Members

        #region Construction

        public INotificationService NotificationService { get; set; }

        public ProjectManagerControl()
        {
            this.InitializeComponent();
            // Star ratios 0.5 : 0.5 : 1, so while connected the PC tree gets half of the star
            // space and memory and flash a quarter each.
            this.memoryProjectRowHeight = new GridLength(0.5, GridUnitType.Star);
            this.flashProjectRowHeight = new GridLength(0.5, GridUnitType.Star);
            this.pCProjectRowHeight = new GridLength(1, GridUnitType.Star);
            this.dragHelperMemoryProjects = new DragHelper(this.MemoryProjectsTreeView, this.OnProjectOrFileDragged);
            this.dragHelperFlashProjects = new DragHelper(this.FlashProjectsTreeView, this.OnProjectOrFileDragged);
            this.dragHelperPCProjects = new DragHelper(this.PCProjectsTreeView, this.OnProjectOrFileDragged);
            // The two custom names must match the DataObject formats created in
            // OnProjectOrFileDragged and read in OnProjectManagerDropped; FileDrop covers drops
            // from the file explorer.
            string[] validFormats = ["GplProjectDrag", "GplFileDrag", DataFormats.FileDrop];
            this.dropManagerMemoryProjects = new DropManager(this.MemoryProjectsTreeView, validFormats, this.OnProjectManagerDropped, this.OnProjectManagerDragOver);
            this.dropManagerFlashProjects = new DropManager(this.FlashProjectsTreeView, validFormats, this.OnProjectManagerDropped, this.OnProjectManagerDragOver);
            this.dropManagerPCProjects = new DropManager(this.PCProjectsTreeView, validFormats, this.OnProjectManagerDropped, this.OnProjectManagerDragOver);
            this.DataContextChanged += this.ProjectManagerControl_DataContextChanged;
        }

        private void ProjectManagerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribe from the previous view model first, so that only the current one keeps
            // calling ViewModel_PropertyChanged.
            if (viewModel is not null)
            {
                viewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            }
            // The as-cast yields null for any other DataContext type, and the control then stays
            // unsubscribed.
            viewModel = this.DataContext as GplContext;
            if (viewModel is not null)
            {
                viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
                var file = this.viewModel.SelectedFile;
                if (file is not null)
                {
                    // Focusing is queued on the dispatcher rather than run inside the
                    // DataContextChanged handler.
                    this.Dispatcher.SafeBeginInvoke(() => this.FocusFileInProjectDisplay(file));
                }
            }
        }

        /// <summary>
        /// Items that are not a ProjectRepository give null, which is not Local, so they are
        /// rejected too.
        /// </summary>
        private void LocalRepositories_Filter(object sender, FilterEventArgs e)
        {
            // Memory and flash have their own trees; the PC tree lists the local repositories.
            e.Accepted = (e.Item as ProjectRepository)?.Source == ProjectSource.Local;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsConnected matters here; every other property change is ignored.
            if (e.PropertyName is not nameof(GplContext.IsConnected))
            {
                return;
            }
            if (this.viewModel.IsNotConnected)
            {
                // Save the current heights before overwriting them, so reconnecting can put them
                // back; memory and flash then shrink to their content and PC takes all of the star
                // space.
                this.memoryProjectRowHeight = this.MemoryProjectRow.Height;
                this.flashProjectRowHeight = this.FlashProjectRow.Height;
                this.pCProjectRowHeight = this.PCProjectRow.Height;
                this.MemoryProjectRow.Height = new GridLength(1, GridUnitType.Auto);
                this.FlashProjectRow.Height = new GridLength(1, GridUnitType.Auto);
                this.PCProjectRow.Height = new GridLength(1, GridUnitType.Star);
                return;
            }
            // Reconnecting restores the saved heights, or the starting ratios if no disconnect has
            // happened yet.
            this.MemoryProjectRow.Height = this.memoryProjectRowHeight;
            this.FlashProjectRow.Height = this.flashProjectRowHeight;
            this.PCProjectRow.Height = this.pCProjectRowHeight;
        }

        #endregion Construction

        #region Project Selection

        private void ProjectTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is not TreeView sendingTreeView)
            {
                return;
            }

            if (this.viewModel is null)
            {
                return;
            }

            // Handlers are detached while the other trees are cleared, because clearing raises
            // SelectedItemChanged on them, which would re-enter this method and overwrite the view
            // model's selection with that tree's empty selection.
            this.ChangeProjectEventMonitoring(false);
            if (sendingTreeView == this.MemoryProjectsTreeView)
            {
                TreeViewUtils.ClearTreeViewSelection(this.FlashProjectsTreeView, this.PCProjectsTreeView);
            }
            else if (sendingTreeView == this.FlashProjectsTreeView)
            {
                TreeViewUtils.ClearTreeViewSelection(this.MemoryProjectsTreeView, this.PCProjectsTreeView);
            }
            else
            {
                TreeViewUtils.ClearTreeViewSelection(this.MemoryProjectsTreeView, this.FlashProjectsTreeView);
            }
            this.ChangeProjectEventMonitoring(true);

            // The context menu follows the kind of item selected: project, repository or file;
            // with nothing recognised it falls back to the project menu.
            var project = sendingTreeView.SelectedItem as GplProject;
            if (project is not null)
            {
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_Project"] as ContextMenu;
            }
            var repository = sendingTreeView.SelectedItem as ProjectRepository;
            if (repository is not null)
            {
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_Repository"] as ContextMenu;
            }
            var file = sendingTreeView.SelectedItem as GplFile;
            if (file is not null)
            {
                // For a file, the owning project is the first item TreeViewUtils returns for it
                // whose DataContext is a GplProject; it stays null if none is found.
                var treeViewItem = TreeViewUtils.GetTreeViewItem(sendingTreeView, sendingTreeView.SelectedItem).FirstOrDefault(i => i.DataContext is GplProject);
                project = treeViewItem?.DataContext as GplProject;
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_File"] as ContextMenu;
            }
            if (project is null && file is null && repository is null)
            {
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_Project"] as ContextMenu;
            }

            // A selected project or file has no repository of its own, so the first repository
            // whose Projects contains the project is used, or null.
            if ((repository is null) && (project is not null))
            {
                repository = this.viewModel.ProjectRepositories.FirstOrDefault(r => r.Projects.Contains(project));
            }
            this.viewModel.SelectedProject = project;
            this.viewModel.SelectedFile = file;
            this.viewModel.SelectedRepository = repository;
        }

        private void ProjectTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not TreeView sendingTreeView)
            {
                return;
            }

            // Right-clicking an item selects it, so the SelectedItemChanged path picks its context
            // menu.
            var mousePosition = e.GetPosition(sendingTreeView);
            var item = TreeViewUtils.GetItemAtPoint(sendingTreeView, mousePosition);
            if (item is not null)
            {
                if (!item.IsSelected)
                {
                    item.IsSelected = true;
                }
                // The tree view item is mainly responsible for setting the context menu
                e.Handled = true;
                return;
            }

            // The click hit empty tree space, so the tree's own repository becomes the selection
            // and a no-selection menu is set: the online one for memory and flash, the local one
            // for PC.
            this.SetDefaultProjectSource(sendingTreeView);
            // If we made it this far, the user did not right click on a tree view item
            if (sendingTreeView == this.MemoryProjectsTreeView || sendingTreeView == this.FlashProjectsTreeView)
            {
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_NoSelection_Online"] as ContextMenu;
            }
            else
            {
                sendingTreeView.ContextMenu = this.gridContainer.Resources["contextMenu_NoSelection_Local"] as ContextMenu;
            }
        }

        /// <summary>
        /// Starts a Copy drag for the selected project or file. DoDragDrop does not return until
        /// the drag ends. Any other selection starts no drag.
        /// </summary>
        private void OnProjectOrFileDragged(FrameworkElement source)
        {
            if (source is TreeView treeView)
            {
                if (treeView.SelectedItem is GplProject project)
                {
                    DataObject data = new DataObject("GplProjectDrag", project);
                    DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                }
                if (treeView.SelectedItem is GplFile file)
                {
                    DataObject data = new DataObject("GplFileDrag", file);
                    DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Project and file drags return with Effects left as they came in; only file-explorer
        /// drags are checked here, and an invalid one gets Effects None. Other formats are left
        /// untouched.
        /// </summary>
        private void OnProjectManagerDragOver(FrameworkElement element, DragEventArgs e)
        {
            if (element is not TreeView treeViewElement)
            {
                return;
            }
            if (e.Data.GetDataPresent("GplProjectDrag"))
            {
                return;
            }
            if (e.Data.GetDataPresent("GplFileDrag"))
            {
                return;
            }
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (IsFileExplorerDropValid(treeViewElement, e))
                {
                    // The drop is valid
                    return;
                }
                // Invalid drop
                e.Effects = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// The three checks are independent rather than else-if, so a data object carrying several
        /// of these formats triggers each matching action.
        /// </summary>
        private void OnProjectManagerDropped(FrameworkElement element, DragEventArgs e)
        {
            // Check for dragging of a GplProject (from one repository to another)
            var gplProject = e.Data.GetData("GplProjectDrag") as GplProject;
            if (gplProject is not null)
            {
                // The target repository depends on which tree received the drop and, for the PC
                // tree, on the item under the drop point.
                var projectRepository = GetProjectRepository(element, e);
                if (projectRepository is not null)
                {
                    this.viewModel.Commands.CopyProjectCommand.CopyProject(gplProject, projectRepository);
                }
            }
            // Check for dragging of a GplFile (from one repository to another)
            var gplFile = e.Data.GetData("GplFileDrag") as GplFile;
            if (gplFile is not null)
            {
                // A dropped file is copied into the project that owns the item under the drop
                // point, found by walking up the item's parents.
                var treeViewItem = TreeViewUtils.GetItemAtDragPoint(element, e);
                if (treeViewItem is not null)
                {
                    var project = this.GetProject(treeViewItem);
                    if (project is not null)
                    {
                        this.viewModel.Commands.CopyProjectCommand.CopyProjectFile(project, gplFile);
                    }
                }

            }
            // Check for dragging from file explorer
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                this.HandleFileExplorerDrop(element, e);
                return;
            }
        }

        /// <summary>
        /// A project directory or zip archive is valid anywhere on the tree. Any other path needs
        /// the drop point to be inside a project, because that project receives the file.
        /// Exceptions are swallowed, and the current value of valid is returned.
        /// </summary>
        private bool IsFileExplorerDropValid(TreeView treeView, DragEventArgs e)
        {
            bool valid = false;
            try
            {
                valid = DropManager.GetFileExplorerDropInfo(e, out var fileOrDirectoryName);
                if (valid)
                {
                    bool projectDirectory = this.IsProjectDirectory(fileOrDirectoryName);
                    bool projectArchiveFile = this.IsProjectZipFile(fileOrDirectoryName);
                    if (projectDirectory || projectArchiveFile)
                    {
                        valid = true;
                    }
                    else
                    {
                        var projectFile = this.IsProjectFile(fileOrDirectoryName);
                        var treeViewItem = TreeViewUtils.GetItemAtDragPoint(treeView, e);
                        if (treeViewItem is not null)
                        {
                            valid = this.GetProject(treeViewItem) is not null;
                        }
                    }
                }
            }
            catch
            {
                // eat
            }
            return valid;
        }

        private bool IsProjectDirectory(string fileOrDirectoryName)
        {
            bool isProjectDirectory = false;
            if (Directory.Exists(fileOrDirectoryName))
            {
                // Only the top level is searched, because GetFiles defaults to TopDirectoryOnly; a
                // folder with Project.gpr directly inside counts, but one with it only in a
                // subfolder does not.
                isProjectDirectory = Directory.GetFiles(fileOrDirectoryName, "Project.gpr").Length == 1;
            }
            return isProjectDirectory;
        }
        private bool IsProjectZipFile(string fileOrDirectoryName)
        {
            // Only the extension is checked, lower-cased, so "Backup.ZIP" passes; the contents are
            // not inspected.
            return Path.GetExtension(fileOrDirectoryName).ToLower() == ".zip";
        }
        private bool IsProjectFile(string fileOrDirectoryName)
        {
            string ext = Path.GetExtension(fileOrDirectoryName).ToLower();
            // Lower-casing makes "main.GPL" and "main.gpl" both count.
            return ext == ".gpl" || ext == ".gpo";
        }

        /// <summary>
        /// Routes a file-explorer drop to one of three import commands. Directories and archives go
        /// into a repository, and .gpl/.gpo files go into the project under the drop point.
        /// Anything else is ignored. Exceptions are swallowed.
        /// </summary>
        private void HandleFileExplorerDrop(FrameworkElement element, DragEventArgs e)
        {
            if (element is not TreeView treeView)
            {
                return;
            }
            try
            {
                if (DropManager.GetFileExplorerDropInfo(e, out var fileOrDirectoryName))
                {
                    bool projectDirectory = this.IsProjectDirectory(fileOrDirectoryName);
                    bool projectArchiveFile = this.IsProjectZipFile(fileOrDirectoryName);
                    bool projectFile = this.IsProjectFile(fileOrDirectoryName);
                    // If both flags are set, for example a directory named "demo.zip" that
                    // contains Project.gpr, the directory branch wins because it is tested first.
                    if (projectDirectory || projectArchiveFile)
                    {
                        var repo = this.GetProjectRepository(element, e);
                        if (repo is not null)
                        {
                            var importProjectArguments = new ImportProjectArguments(fileOrDirectoryName, repo);
                            if (projectDirectory)
                            {
                                this.viewModel.Commands.ImportProjectCommand.Execute(importProjectArguments);
                            }
                            else if (projectArchiveFile)
                            {
                                this.viewModel.Commands.ImportProjectArchiveCommand.Execute(importProjectArguments);
                            }
                        }
                    }
                    else if (projectFile)
                    {
                        var treeViewItem = TreeViewUtils.GetItemAtDragPoint(treeView, e);
                        if (treeViewItem is not null)
                        {
                            var project = this.GetProject(treeViewItem);
                            if (project is not null)
                            {
                                var importProjectFileArguments = new ImportProjectFileArguments(fileOrDirectoryName, project);
                                this.viewModel.Commands.ImportProjectFileCommand.Execute(importProjectFileArguments);
                            }
                        }
                    }
                }
            }
            catch
            {
                // eat
            }
        }

        /// <summary>
        /// Memory and flash drops map to the first repository with the matching remote source. A
        /// PC-tree drop on empty space maps to the first Local repository. A drop on an item maps
        /// to that item's repository.
        /// </summary>
        private ProjectRepository GetProjectRepository(FrameworkElement element, DragEventArgs e)
        {
            var viewModel = this.viewModel;
            if (viewModel is null)
            {
                return null;
            }

            if (element == this.MemoryProjectsTreeView)
            {
                // We are on the memory item - get the memory repository
                return viewModel.ProjectRepositories.FirstOrDefault(r => r.Source == ProjectSource.RemoteMemory);
            }
            if (element == this.FlashProjectsTreeView)
            {
                // We are on the flash item - get the flash repository
                return viewModel.ProjectRepositories.FirstOrDefault(r => r.Source == ProjectSource.RemoteFlash);
            }

            var projectManagerItem = TreeViewUtils.GetItemAtDragPoint(element, e);
            if (projectManagerItem is null)
            {
                // We are not on a Memory or Flash item, nor are we on a specific repository item - so target the PC directory
                return viewModel.ProjectRepositories.FirstOrDefault(r => r.Source == ProjectSource.Local);
            }
            // We are on a specific repository in the PC section (or one of its children) - so target the folder
            var treeViewItems = TreeViewUtils.GetTreeViewItem(PCProjectsTreeView, projectManagerItem.DataContext);
            if (treeViewItems is null || treeViewItems.Length == 0)
            {
                return null;
            }
            return treeViewItems.First().DataContext as ProjectRepository;

        }

        /// <summary>
        /// Walks up parent items until one is bound to a GplProject. A file item returns its
        /// project, and an item with no project above it returns null.
        /// </summary>
        private GplProject GetProject(TreeViewItem treeViewItem)
        {
            var project = treeViewItem.DataContext as GplProject;
            while (project is null && treeViewItem is not null)
            {
                treeViewItem = TreeViewUtils.FindParentTreeViewItem(treeViewItem);
                project = treeViewItem?.DataContext as GplProject;
            }
            return project;
        }

        /// <summary>
        /// Calls must alternate disable then enable; enabling twice would attach the handler twice,
        /// and each selection change would run twice.
        /// </summary>
        private void ChangeProjectEventMonitoring(bool enable)
        {
            if (enable)
            {
                this.MemoryProjectsTreeView.SelectedItemChanged += this.ProjectTreeView_SelectedItemChanged;
                this.FlashProjectsTreeView.SelectedItemChanged += this.ProjectTreeView_SelectedItemChanged;
                this.PCProjectsTreeView.SelectedItemChanged += this.ProjectTreeView_SelectedItemChanged;
            }
            else
            {
                this.MemoryProjectsTreeView.SelectedItemChanged -= this.ProjectTreeView_SelectedItemChanged;
                this.FlashProjectsTreeView.SelectedItemChanged -= this.ProjectTreeView_SelectedItemChanged;
                this.PCProjectsTreeView.SelectedItemChanged -= this.ProjectTreeView_SelectedItemChanged;
            }
        }

        /// <summary>
        /// Trees are tried in the order PC, memory, flash, and the search stops at the first tree
        /// that manages to select the file.
        /// </summary>
        public void FocusFileInProjectDisplay(GplFile file)
        {
            var result = TreeViewUtils.SelectTreeViewItem(this.PCProjectsTreeView, file);
            if (result)
            {
                return;
            }
            result = TreeViewUtils.SelectTreeViewItem(this.MemoryProjectsTreeView, file);
            if (result)
            {
                return;
            }
            TreeViewUtils.SelectTreeViewItem(this.FlashProjectsTreeView, file);
        }

        private void ProjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = this.viewModel;
            var treeView = sender as TreeView;
            if (treeView is null ||  viewModel is null)
            {
                return;
            }

            object objNode;
            IEnumerable<GplProject> nodeCollection;
            // Any tree other than PC or memory falls back to the flash collection.
            if (treeView == this.PCProjectsTreeView)
            {
                nodeCollection = viewModel.PCProjects;
            }
            else if (treeView == this.MemoryProjectsTreeView)
            {
                nodeCollection = viewModel.MemoryProjects;
            }
            else
            {
                nodeCollection = viewModel.FlashProjects;
            }

            var keyNodeHandler = new ProjectManagerKeyNodeHandler(nodeCollection, treeView);
            // When the handler reports a node for the key, that node is selected in the same tree,
            // which raises SelectedItemChanged and updates the view model.
            if (!keyNodeHandler.ProcessKey(e, out objNode))
            {
                return;
            }
            TreeViewUtils.SelectTreeViewItem(treeView, objNode);
        }

        /// <summary>
        /// Makes the clicked tree's repository the selected one when empty space is right-clicked.
        /// In the PC tree an already selected local repository is kept as it is.
        /// </summary>
        private void SetDefaultProjectSource(TreeView treeView)
        {
            if (this.viewModel is null)
            {
                return;
            }
            var projectSource = ProjectSource.Local;
            if (treeView == MemoryProjectsTreeView)
            {
                projectSource = ProjectSource.RemoteMemory;
            }
            else if (treeView == FlashProjectsTreeView)
            {
                projectSource = ProjectSource.RemoteFlash;
            }
            if ((projectSource == ProjectSource.Local) && (viewModel.SelectedRepository?.Source == ProjectSource.Local))
            {
                return;
            }
            var repo = this.viewModel.ProjectRepositories.FirstOrDefault(pr => pr.Source == projectSource);
            // Also returns when no repository with that source exists and none is selected, since
            // both sides are then null.
            if (repo == this.viewModel.SelectedRepository)
            {
                return;
            }
            TreeViewUtils.ClearTreeViewSelection(this.MemoryProjectsTreeView, this.FlashProjectsTreeView, this.PCProjectsTreeView);
            // A local repository is selected through the PC tree, so the view model is updated by
            // the selection handler; for remote sources the view model is set directly, after the
            // selections are cleared.
            if (projectSource == ProjectSource.Local)
            {
                TreeViewUtils.SelectTreeViewItem(this.PCProjectsTreeView, repo);
            }
            else
            {
                this.viewModel.SelectedProject = null;
                this.viewModel.SelectedFile = null;
                this.viewModel.SelectedRepository = repo;
            }
        }

        #endregion Project Selection
    }
}
