/*
 * Presents one scene file of a project as editable view-model state: a flat list of project-data
 * links, a tree of resource links grouped by relative configuration, and robot-descriptor
 * settings. The constructor subscribes to the display data manager, the connection manager and the
 * resource manager. Initialize must then be called to reference the file, load its cached lines
 * and fill the collections; Dispose undoes both. Commands do not edit the collections directly:
 * they ask the data manager to add or remove links, and its events come back through the handlers,
 * which update the lists on a deferred call. Every change to the file sets IsModified and saves
 * through the data manager straight away.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Visualization.UI.ViewModels.RobotConfiguration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes
{
  /// <summary>
  /// Editor state for one scene file, including links, selection, commands and robot configuration,
  /// kept in step with VisualDisplayDataManager through its events.
  /// </summary>
  public class GplSceneDocumentData : GplDocumentData
  {
    private readonly ILanguageService languageService;
    private readonly ILogService logService;
    private readonly IGDSPromptService calvoBexPromptService;
    private readonly INotificationService notificationService;
    private readonly IKinematicService kinematicService;
    private readonly VisualResourceManager visualResourceManager;
    private readonly ConnectionManager connectionManager;
    private readonly VisualDisplayDataManager visualDisplayDataManager;
    private readonly GpoDataManager gpoDataManager;
    private readonly IRobotDescriptorContext defaultRobotDescriptorContext;
    /// <summary>
    /// Callback supplied by the host that opens a project variable when the navigate command runs.
    /// </summary>
    private readonly Action<GplProject, GplFile, GplProjectData> navigateToProjectVariable;
    private VisualProjectDataLinkBase selectedProjectDataLink;
    private VisualResourceLinkItem selectedResourceLink;

    public bool IsConnected => connectionManager.IsConnected;
    public bool IsNotConnected => !IsConnected;
    /// <summary>
    /// Editing the stored descriptor context is allowed only while offline and when the file is set
    /// to use its own context.
    /// </summary>
    public bool CanEditRobotDescriptorContext => !IsConnected && UseRobotDescriptorContext;
    public bool UseRobotDescriptorContext
    {
      // The flag is stored per project and file in the data manager, not in this object.
      get => visualDisplayDataManager.GetUseDescriptorContext(Project, File);
      set
      {
        // An unchanged value returns early, so the file is not marked modified, saved or announced
        // again.
        if (value == UseRobotDescriptorContext)
          return;
        visualDisplayDataManager.SetUseDescriptorContext(Project, File, value);
        // Setting the flag marks the file modified and saves it at once.
        // CanEditRobotDescriptorContext depends on the flag, so it is raised as well.
        File.IsModified = true;
        visualDisplayDataManager.SaveFile(Project, File);
        OnPropertyChanged(nameof(UseRobotDescriptorContext));
        OnPropertyChanged(nameof(CanEditRobotDescriptorContext));
      }
    }
    public RobotConfigurationProperties RobotConfigurationProperties { get; private set; }
    public ExtendedObservableCollection<VisualProjectDataLinkBase> ProjectData { get; private set; }
    public VisualProjectDataLinkBase SelectedProjectDataLink
    {
      get => selectedProjectDataLink;
      set
      {
        // Command states are refreshed only when UpdateValue reports that the selection actually
        // changed.
        if (this.UpdateValue(value, ref selectedProjectDataLink))
        {
          UpdateCommandStates();
        }
      }
    }
    public ExtendedObservableCollection<VisualResourceLinkGroupItem> ResourceLinkGroups { get; private set; }
    public VisualResourceLinkItem SelectedResourceLink
    {
      get => selectedResourceLink;
      set
      {
        if (this.UpdateValue(value, ref selectedResourceLink))
        {
          UpdateCommandStates();
          // IsResourceLinkSelected is computed from the field, so it needs its own notification
          // whenever the selection changes.
          OnPropertyChanged(nameof(IsResourceLinkSelected));
        }
      }
    }
    public bool IsResourceLinkSelected => selectedResourceLink != null;

    public DelegateCommand DeleteAllProjectDataCommand { get; private set; }
    public DelegateCommand DeleteSelectedProjectDataCommand { get; private set; }
    public DelegateCommand SelectTrajectoryProfileCommand { get; private set; }
    public DelegateCommand NavigateToSelectedProjectDataCommand { get; private set; }
    public DelegateCommand DeleteAllResourceLinksCommand { get; private set; }
    public DelegateCommand DeleteSelectedResourceLinkCommand { get; private set; }
    public DelegateCommand UnParentSelectedResourceLinkCommand { get; private set; }
    public DelegateCommand UpdateRobotDescriptorCommand { get; private set; }
    public DelegateCommand UpdateRobotToCurrentDescriptorCommand { get; private set; }

    /// <summary>
    /// Only stores the services and creates empty collections and commands. The file's data is not
    /// read until Initialize is called.
    /// </summary>
    public GplSceneDocumentData(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService, INotificationService notificationService, IKinematicService kinematicService, VisualResourceManager visualResourceManager, ConnectionManager connectionManager, GplProject project, GplFile file, CurrentFindResults findResults, ExecutionState executionState, VisualDisplayDataManager visualDisplayDataManager, GpoDataManager gpoDataManager, IRobotDescriptorContext defaultRobotDescriptorContext, Action<GplProject, GplFile, GplProjectData> navigateToProjectVariable)
      : base(project, file, findResults, executionState)
    {
      this.languageService = languageService;
      this.logService = logService;
      this.calvoBexPromptService = calvoBexPromptService;
      this.notificationService = notificationService;
      this.kinematicService = kinematicService;
      this.visualResourceManager = visualResourceManager;
      this.connectionManager = connectionManager;
      this.visualDisplayDataManager = visualDisplayDataManager;
      this.gpoDataManager = gpoDataManager;
      this.defaultRobotDescriptorContext = defaultRobotDescriptorContext;
      this.navigateToProjectVariable = navigateToProjectVariable;

      ProjectData = new ExtendedObservableCollection<VisualProjectDataLinkBase>();
      ResourceLinkGroups = new ExtendedObservableCollection<VisualResourceLinkGroupItem>();

      // These handlers stay attached until Dispose. The subscriptions here and the unsubscriptions
      // there must be kept in step.
      visualDisplayDataManager.DataAdded += VisualDisplayDataManager_DataAdded;
      visualDisplayDataManager.DataRemoved += VisualDisplayDataManager_DataRemoved;
      visualDisplayDataManager.ResourcesAdded += VisualDisplayDataManager_ResourcesAdded;
      visualDisplayDataManager.ResourcesRemoved += VisualDisplayDataManager_ResourcesRemoved;
      visualDisplayDataManager.ResourceModified += VisualDisplayDataManager_ResourceModified;
      connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;
      visualResourceManager.PropertyChanged += VisualResourceManager_PropertyChanged;
      // Commands are created last, so UpdateCommandStates uses null checks for any selection
      // change raised earlier.
      InitializeCommands();
    }

    public void Initialize()
    {
      // Referencing the file with the data manager is paired with DereferenceFile in Dispose.
      visualDisplayDataManager.ReferenceFile(Project, File);

      // The working lines come from the project's cache folder, not from the source file.
      // File.ReadAllLines throws if the cached copy is missing.
      string cachedFile = Path.Combine(Project.CachePath, File.Name);
      File.WorkingLines = System.IO.File.ReadAllLines(cachedFile);

      // The order matters only in that all three need the file referenced above first.
      InitializeProjectData();
      InitializeResourceLinks();
      InitializeRobotConfiguration();
    }
    public void SaveToCache()
    {
      // Saves the file's scene data through the data manager. It does not touch IsModified.
      visualDisplayDataManager.SaveFile(Project, File);
    }
    /// <summary>
    /// Applies a find-and-replace hit to the selected project-data link. A link whose data is
    /// resolved is only refreshed. An unresolved link gets its stored name rewritten. Any link type
    /// other than frame, location or trajectory leaves the file untouched.
    /// </summary>
    public void ReplaceText(VisualDisplayFindResult result, string replaceText)
    {
      VisualProjectDataLinkBase link = SelectedProjectDataLink;
      if (link == null)
        return;
      bool isChanged = false;
      switch (link)
      {
        case VisualProjectDataLinkFrame frameLink:
          if (frameLink.FrameData == null)
            frameLink.ProjectDataName = replaceText;
          else
            frameLink.Refresh();
          isChanged = true;
          break;
        case VisualProjectDataLinkLocation locationLink:
          if (locationLink.LocationData == null)
            locationLink.ProjectDataName = replaceText;
          else
            locationLink.Refresh();
          isChanged = true; break;
        case VisualProjectDataLinkTrajectory trajLink:
          // A trajectory counts as resolved if its profile or any one of its locations is
          // resolved. Only a fully unresolved trajectory has its names rewritten.
          if ((trajLink.ProfileData != null) || trajLink.TrajectoryLocations.Any(l => l != null))
            trajLink.Refresh();
          else
          {
            // The profile name is checked before the location names. If the symbol matches the
            // profile, the location names are left alone even if they match too.
            bool isProfile = string.Compare(trajLink.ProfileDataName, result.OriginalSymbolName) == 0;
            bool isLocation = trajLink.ProjectDataNames.Any(pdn => string.Compare(pdn, result.OriginalSymbolName) == 0);
            if (isProfile)
              trajLink.ProfileDataName = replaceText;
            else if (isLocation)
            {
              var names = trajLink.ProjectDataNames;
              // Every matching entry is replaced. For example, names {"p1","p2","p1"} with
              // original "p1" and replacement "q" become {"q","p2","q"}.
              for (int i = 0; i < names.Length; ++i)
              {
                if (string.Compare(names[i], result.OriginalSymbolName) == 0)
                  names[i] = replaceText;
              }
              // The edited array is assigned back through the property setter.
              trajLink.ProjectDataNames = names;
            }
          }
          isChanged = true;
          break;
      }

      if (isChanged)
      {
        // Every handled link type sets isChanged, so the file is marked modified and saved.
        File.IsModified = true;
        visualDisplayDataManager.SaveFile(Project, File);
      }
    }
    /// <summary>
    /// Finds the tree item for a resource link. For a child link, it finds the parent item anywhere
    /// in any group's tree and then looks only among that parent's direct children. For a top-level
    /// link, it scans each group's direct children. It returns null when nothing matches.
    /// </summary>
    public VisualResourceLinkItem FindResourceLinkItem(VisualResourceLink resourceLink)
    {
      VisualResourceLinkItem visualResourceLinkItem = null;
      var parentLink = resourceLink.Parent;
      if (parentLink != null)
      {
        foreach (var group in ResourceLinkGroups)
        {
          if (group.FindChild(parentLink, out var parent))
          {
            visualResourceLinkItem = parent.Children.FirstOrDefault(c => c.ResourceLink == resourceLink);
            // The search stops at the first group that holds the parent, whether or not the child
            // is found under it.
            break;
          }
        }
      }
      else
      {
        foreach (var group in ResourceLinkGroups)
        {
          visualResourceLinkItem = group.Children.FirstOrDefault(c => c.ResourceLink == resourceLink);
          if (visualResourceLinkItem != null)
            break;
        }
      }

      return visualResourceLinkItem;
    }
    /// <summary>
    /// Moving is refused when the parent would not change, including null to null for a top-level
    /// link. It is also refused when the new parent is the item itself or lies below it.
    /// </summary>
    public bool CanChangeParentage(VisualResourceLinkItem newParent, VisualResourceLinkItem item)
    {
      if (item.ResourceLink.Parent == newParent?.ResourceLink)
        return false;
      if (newParent != null && item.FindChild(newParent.ResourceLink, out _))
      {
        return false;
      }

      return true;
    }
    /// <summary>
    /// Moves a link under a new parent, or to the top level when newParent is null, by removing its
    /// tree item and adding a new one. The link's position and relative configuration are rewritten
    /// to match.
    /// </summary>
    public void ChangeParentage(VisualResourceLinkItem newParent, VisualResourceLinkItem item)
    {
      if (!CanChangeParentage(newParent, item))
        return;
      // The item must be in a group, because its original position is read from that group before
      // it is removed.
      var group = ResourceLinkGroups.FirstOrDefault(g => g.Contains(item.ResourceLink));
      if (group == null)
        return;
      // The position is captured before removal, since removal can delete the group that reports
      // it.
      var orgPosition = group.GetPosition(item.ResourceLink);

      RemoveResourceLink(item.ResourceLink);

      if (newParent != null)
      {
        // The group is looked up again because removing the item may have removed its old group
        // when it became empty.
        group = ResourceLinkGroups.FirstOrDefault(g => g.Contains(newParent.ResourceLink));
        if (group != null)
        {
          var parentPosition = group.GetPosition(newParent.ResourceLink);
          item.ResourceLink.Parent = newParent.ResourceLink;
          // The stored Position is the new parent's position, negated, multiplied by the item's
          // original position. The link is then marked as relative to its parent.
          item.ResourceLink.Position = (-parentPosition) * orgPosition;
          item.ResourceLink.RelativeConfiguration = VisualResourceRelativeConfiguration.ResourceLink;
        }
      }
      else
      {
        // Parent still refers to the old parent here, so the link takes over that parent's
        // relative configuration before Parent is cleared. Its position reverts to the one
        // captured from the group.
        var configuration = item.ResourceLink?.Parent.RelativeConfiguration ?? VisualResourceRelativeConfiguration.World;
        item.ResourceLink.RelativeConfiguration = configuration;
        item.ResourceLink.Parent = null;
        item.ResourceLink.Position = orgPosition;
      }
      // AddResourceLink builds a new item from the link. The new item is selected, which also
      // refreshes command states.
      SelectedResourceLink = AddResourceLink(item.ResourceLink);
    }
    #region Base overrides

    /// <summary>
    /// Detaches every handler attached in the constructor and releases the file reference taken in
    /// Initialize, before the base class disposes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      visualDisplayDataManager.DataAdded -= VisualDisplayDataManager_DataAdded;
      visualDisplayDataManager.DataRemoved -= VisualDisplayDataManager_DataRemoved;
      visualDisplayDataManager.ResourcesAdded -= VisualDisplayDataManager_ResourcesAdded;
      visualDisplayDataManager.ResourcesRemoved -= VisualDisplayDataManager_ResourcesRemoved;
      visualDisplayDataManager.ResourceModified -= VisualDisplayDataManager_ResourceModified;
      connectionManager.ConnectionStateChanged -= ConnectionManager_ConnectionStateChanged;
      visualResourceManager.PropertyChanged -= VisualResourceManager_PropertyChanged;
      visualDisplayDataManager.DereferenceFile(Project, File);
      base.Dispose(disposing);
    }

    #endregion

    #region Private Methods - Initialization

    /// <summary>
    /// Each command sends its exceptions to DisplayError. The descriptor update is enabled only
    /// while disconnected. Copying the current descriptor has no can-execute check.
    /// </summary>
    private void InitializeCommands()
    {
      DeleteAllProjectDataCommand = new DelegateCommand(OnDeleteAllProjectData, CanDeleteAllProjectData);
      DeleteAllProjectDataCommand.ErrorDetected += (sender, e) => DisplayError(e);

      DeleteSelectedProjectDataCommand = new DelegateCommand(OnDeleteSelectedProjectData, CanDeleteSelectedProjectData);
      DeleteSelectedProjectDataCommand.ErrorDetected += (sender, e) => DisplayError(e);

      SelectTrajectoryProfileCommand = new DelegateCommand(OnSelectTrajectoryProfile, CanSelectTrajectoryProfile);
      SelectTrajectoryProfileCommand.ErrorDetected += (sender, e) => DisplayError(e);

      NavigateToSelectedProjectDataCommand = new DelegateCommand(OnNavigateToSelectedProjectData, CanNavigateToSelectedProjectData);
      NavigateToSelectedProjectDataCommand.ErrorDetected += (sender, e) => DisplayError(e);

      DeleteAllResourceLinksCommand = new DelegateCommand(OnDeleteAllResourceLinks, CanDeleteAllResourceLinks);
      DeleteAllResourceLinksCommand.ErrorDetected += (sender, e) => DisplayError(e);

      DeleteSelectedResourceLinkCommand = new DelegateCommand(OnDeleteSelectedResourceLink, CanDeleteSelectedResourceLink);
      DeleteSelectedResourceLinkCommand.ErrorDetected += (sender, e) => DisplayError(e);

      UnParentSelectedResourceLinkCommand = new DelegateCommand(OnUnParentSelectedResourceLink, CanUnParentSelectedResourceLink);
      UnParentSelectedResourceLinkCommand.ErrorDetected += (sender, e) => DisplayError(e);

      UpdateRobotDescriptorCommand = new DelegateCommand(OnUpdateRobotDescriptor, () => !IsConnected);
      UpdateRobotDescriptorCommand.ErrorDetected += (sender, e) => DisplayError(e);

      UpdateRobotToCurrentDescriptorCommand = new DelegateCommand(OnUpdateRobotToCurrentDescriptor);
      UpdateRobotToCurrentDescriptorCommand.ErrorDetected += (sender, e) => DisplayError(e);
    }
    private void InitializeProjectData()
    {
      // Fills the flat list with the links that the data manager already holds for this file.
      var links = visualDisplayDataManager.GetProjectLinks(Project, File);
      ProjectData.AddRange(links);
    }
    /// <summary>
    /// Builds the resource tree. Links not relative to another link become group entries first.
    /// Their descendants are then added breadth-first, so every parent item exists before its child
    /// is added. For example, with root A, B under A and C under B: A is added, B is queued and
    /// added, then C is queued and added under B.
    /// </summary>
    private void InitializeResourceLinks()
    {
      visualDisplayDataManager.GetResourceLinks(Project, File, out var links);
      var parentLinks = links.Where(rl => rl.RelativeConfiguration != VisualResourceRelativeConfiguration.ResourceLink);
      var childLinks = links.Where(rl => rl.RelativeConfiguration == VisualResourceRelativeConfiguration.ResourceLink);

      foreach (var link in parentLinks)
      {
        AddResourceLink(link);
        // Relative links whose parent chain never reaches a non-relative link are not added by
        // this loop.
        var children = childLinks.Where(r => r.Parent == link).ToArray();
        var queue = new Queue<VisualResourceLink>();
        foreach (var child in children)
          queue.Enqueue(child);
        while (queue.Count > 0)
        {
          var child = queue.Dequeue();
          AddResourceLink(child);
          foreach (var r in childLinks.Where(r => r.Parent == child).ToArray())
          {
            queue.Enqueue(r);
          }
        }
      }
    }
    /// <summary>
    /// Wraps a link in a new tree item, places it, and returns the item so callers can select it.
    /// </summary>
    private VisualResourceLinkItem AddResourceLink(VisualResourceLink item)
    {
      VisualResourceLinkItem visualResourceLinkItem = new VisualResourceLinkItem(item);
      AddResourceLink(visualResourceLinkItem);
      return visualResourceLinkItem;
    }
    private void AddResourceLink(VisualResourceLinkItem visualResourceLinkItem)
    {
      // The group key is the localized text for the link's relative configuration, so links with
      // the same configuration share a group.
      string group = languageService.GetLanguageText(visualResourceLinkItem.ResourceLink.RelativeConfiguration);
      bool isAdded = false;

      // A relative link goes under its parent item when that item is found anywhere in the
      // groups' trees. Otherwise it falls back to its configuration group.
      if (visualResourceLinkItem.ResourceLink.RelativeConfiguration == VisualResourceRelativeConfiguration.ResourceLink)
      {
        if (visualResourceLinkItem.ResourceLink.Parent != null)
        {
          var links = new List<VisualResourceLinkItem>();
          // Parent items that are direct children of a group are checked first. Only if none
          // matches are the groups' whole subtrees searched with FindChild.
          links.AddRange(ResourceLinkGroups.SelectMany(rg => rg.Children));
          var parent = links.FirstOrDefault(l => l.ResourceLink == visualResourceLinkItem.ResourceLink.Parent);
          if (parent == null)
          {
            foreach (var rg in ResourceLinkGroups)
            {
              if (rg.FindChild(visualResourceLinkItem.ResourceLink.Parent, out var found))
              {
                parent = found;
                break;
              }
            }
          }
          if (parent != null)
          {
            parent.Children.Add(visualResourceLinkItem);
            isAdded = true;
          }
        }
      }

      // A link that is not relative, has no parent, or whose parent item is not in the tree goes
      // into its configuration group. The group is created on first use.
      if (!isAdded)
      {
        VisualResourceLinkGroupItem visualResourceLinkGroupItem = ResourceLinkGroups.FirstOrDefault(rg => rg.Group == group);
        if (visualResourceLinkGroupItem == null)
        {
          visualResourceLinkGroupItem = new VisualResourceLinkGroupItem(group);
          ResourceLinkGroups.Add(visualResourceLinkGroupItem);
        }
        visualResourceLinkGroupItem.Children.Add(visualResourceLinkItem);
      }
    }
    /// <summary>
    /// Removes a link's tree item and returns it, or returns null if it was not found. It first
    /// looks under the parent item. Otherwise it looks among the groups' direct children and drops
    /// a group that the removal leaves empty.
    /// </summary>
    private VisualResourceLinkItem RemoveResourceLink(VisualResourceLink resourceLink)
    {
      VisualResourceLinkItem visualResourceLinkItem = null;
      var parent = resourceLink.Parent;
      if (parent != null)
      {
        foreach (var visualResourceLinkGroupItem in ResourceLinkGroups)
        {
          if (visualResourceLinkGroupItem.FindChild(parent, out var parentItem))
          {
            visualResourceLinkItem = parentItem.Children.FirstOrDefault(c => c.ResourceLink == resourceLink);
            // If the parent item is found but the link is not among its children, the top-level
            // search below still runs.
            if (visualResourceLinkItem == null)
              break;
            parentItem.Children.Remove(visualResourceLinkItem);
            break;
          }
        }
      }

      if (visualResourceLinkItem == null)
      {
        foreach (var visualResourceLinkGroupItem in ResourceLinkGroups)
        {
          visualResourceLinkItem = visualResourceLinkGroupItem.Children.FirstOrDefault(c => c.ResourceLink == resourceLink);
          if (visualResourceLinkItem != null)
          {
            visualResourceLinkGroupItem.Children.Remove(visualResourceLinkItem);
            if (visualResourceLinkGroupItem.Children.Count > 0)
              break;
            ResourceLinkGroups.Remove(visualResourceLinkGroupItem);
            break;
          }
        }
      }

      return visualResourceLinkItem;
    }
    /// <summary>
    /// Wraps the file's stored descriptor context in a properties object, which is where
    /// BuildDescriptor and DefaultTool are later read from.
    /// </summary>
    private void InitializeRobotConfiguration()
    {
      IRobotDescriptorContext robotDescriptorContext = visualDisplayDataManager.GetRobotDescriptorContext(Project, File);
      RobotConfigurationProperties = new RobotConfigurationProperties(languageService, logService, kinematicService, robotDescriptorContext, visualResourceManager);
      // The scene editor always allows the default robot configuration to be changed.
      RobotConfigurationProperties.CanChangeDefaultRobotConfiguration = true;
    }
    #endregion

    /// <summary>
    /// Called after any selection, data, connection or run-state change. It re-queries every
    /// command and raises the connection-derived properties, because the connection handler routes
    /// here.
    /// </summary>
    private void UpdateCommandStates()
    {
      DeleteAllProjectDataCommand?.RaiseCanExecuteChanged();
      DeleteSelectedProjectDataCommand?.RaiseCanExecuteChanged();
      SelectTrajectoryProfileCommand?.RaiseCanExecuteChanged();
      NavigateToSelectedProjectDataCommand?.RaiseCanExecuteChanged();
      DeleteAllResourceLinksCommand?.RaiseCanExecuteChanged();
      DeleteSelectedResourceLinkCommand?.RaiseCanExecuteChanged();
      UnParentSelectedResourceLinkCommand?.RaiseCanExecuteChanged();
      UpdateRobotDescriptorCommand?.RaiseCanExecuteChanged();
      UpdateRobotToCurrentDescriptorCommand?.RaiseCanExecuteChanged();

      OnPropertyChanged(nameof(IsConnected));
      OnPropertyChanged(nameof(IsNotConnected));
      OnPropertyChanged(nameof(CanEditRobotDescriptorContext));
    }

    #region Private Methods - Command Delegates

    private bool CanDeleteAllProjectData()
    {
      return ProjectData.Any();
    }
    private void OnDeleteAllProjectData()
    {
      // Only asks the manager to remove the links. ProjectData is emptied later, when DataRemoved
      // is handled.
      visualDisplayDataManager.RemoveAllProjectDataLinks(Project, File);
    }
    private bool CanDeleteSelectedProjectData()
    {
      return SelectedProjectDataLink != null;
    }
    private void OnDeleteSelectedProjectData()
    {
      var toRemove = SelectedProjectDataLink;
      if (toRemove == null)
        return;
      // As with deleting all, the list entry goes away only when the manager's DataRemoved event
      // comes back.
      visualDisplayDataManager.RemoveProjectDataLink(Project, File, toRemove);
    }
    private bool CanSelectTrajectoryProfile()
    {
      return SelectedProjectDataLink is VisualProjectDataLinkTrajectory;
    }
    private void OnSelectTrajectoryProfile()
    {
      var trajectoryDataLink = SelectedProjectDataLink as VisualProjectDataLinkTrajectory;
      if (trajectoryDataLink == null)
        return;

      // The profile prompt runs while the trajectory's file is referenced with gpoDataManager. The
      // finally block releases that reference even when the user cancels and the method returns
      // early.
      try
      {
        gpoDataManager.ReferenceFile(trajectoryDataLink.Project, trajectoryDataLink.File);

        ProfileData profileData;
        if (!calvoBexPromptService.ShowSelectProfileUI(trajectoryDataLink.Project, trajectoryDataLink.File, out profileData))
          return;

        // A null profile from the prompt leaves both the profile and its name null.
        trajectoryDataLink.ProfileData = profileData;
        trajectoryDataLink.ProfileDataName = profileData?.Name;

        File.IsModified = true;
        visualDisplayDataManager.SaveFile(Project, File);
      }
      finally
      {
        gpoDataManager.DereferenceFile(trajectoryDataLink.Project, trajectoryDataLink.File);
      }
    }
    private bool CanNavigateToSelectedProjectData()
    {
      VisualProjectDataLinkBase projectDataLink = SelectedProjectDataLink;
      if (projectDataLink == null)
        return false;
      // Navigation is possible only when the link resolves to project data. This is the same check
      // that OnNavigateToSelectedProjectData repeats.
      return VisualDisplayDataManager.GetLinkedProjectData(projectDataLink) != null;
    }
    private bool CanDeleteAllResourceLinks()
    {
      return ResourceLinkGroups.Any();
    }
    private void OnDeleteAllResourceLinks()
    {
      // Clearing the scene needs confirmation from the user. The tree empties through the
      // ResourcesRemoved event.
      if (!calvoBexPromptService.ConfirmClearVisualScene(Project.Name, false, true))
        return;
      visualDisplayDataManager.RemoveAllResourceLinks(Project, File);
    }
    private void OnNavigateToSelectedProjectData()
    {
      VisualProjectDataLinkBase projectDataLink = SelectedProjectDataLink;
      if (projectDataLink == null)
        return;
      GplProjectData gplProjectData = VisualDisplayDataManager.GetLinkedProjectData(projectDataLink);
      if (gplProjectData == null)
        return;
      // The link's own file is passed, not this document's file, because the linked data may live
      // in another file.
      navigateToProjectVariable.Invoke(Project, projectDataLink.File, gplProjectData);
    }
    private bool CanDeleteSelectedResourceLink()
    {
      return SelectedResourceLink != null;
    }
    private void OnDeleteSelectedResourceLink()
    {
      var toRemove = SelectedResourceLink?.ResourceLink;
      if (toRemove == null)
        return;
      // The tree item is removed when the manager raises ResourcesRemoved.
      visualDisplayDataManager.RemoveResourceLink(Project, File, toRemove, true);
    }
    private bool CanUnParentSelectedResourceLink()
    {
      // Only a link that currently has a parent can be unparented.
      return SelectedResourceLink?.ResourceLink.Parent != null;
    }
    private void OnUnParentSelectedResourceLink()
    {
      var toChange = SelectedResourceLink;
      if (toChange == null)
        return;
      // A null new parent moves the link to the top level and restores its captured position.
      ChangeParentage(null, toChange);
    }
    /// <summary>
    /// Stores the descriptor and tool edited in RobotConfigurationProperties as this file's
    /// context, then saves.
    /// </summary>
    private void OnUpdateRobotDescriptor()
    {
      var descriptor = RobotConfigurationProperties.BuildDescriptor();
      visualDisplayDataManager.SetRobotDescriptorContextTool(Project, File, RobotConfigurationProperties.DefaultTool);
      visualDisplayDataManager.SetRobotDescriptorContext(Project, File, descriptor);
      visualDisplayDataManager.SaveFile(Project, File);
    }
    private void OnUpdateRobotToCurrentDescriptor()
    {
      // The default context's descriptor and tool transformation are passed to new RobotDescriptor
      // and GplTransform objects before being stored in the file.
      var descriptor = new RobotDescriptor(defaultRobotDescriptorContext.RobotDescriptor);
      var tool = new GplTransform(defaultRobotDescriptorContext.ToolTransformation);
      visualDisplayDataManager.SetRobotDescriptorContext(Project, File, descriptor);
      visualDisplayDataManager.SetRobotDescriptorContextTool(Project, File, tool);
      // Turns on use of the stored context. The setter saves only if the flag changes, so the
      // explicit save below still writes the new descriptor. The properties are refreshed first so
      // the editor shows it.
      UseRobotDescriptorContext = true;
      RobotConfigurationProperties.Update();
      visualDisplayDataManager.SaveFile(Project, File);
    }
    #endregion
    /// <summary>
    /// These overloads apply the manager's add and remove events to the collections and then
    /// refresh command states, since "any" and "selected" checks depend on them.
    /// </summary>
    private void OnDataRemoved(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
    {
      ProjectData.RemoveRange(items);
      UpdateCommandStates();
    }

    private void OnDataAdded(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
    {
      ProjectData.AddRange(items);
      UpdateCommandStates();
    }

    private void OnDataRemoved(GplProject project, GplFile file, VisualResourceLink[] items)
    {
      foreach (var link in items)
      {
        RemoveResourceLink(link);
      }
      UpdateCommandStates();
    }
    private void OnDataAdded(GplProject project, GplFile file, VisualResourceLink[] items)
    {
      foreach (var link in items)
      {
        AddResourceLink(link);
      }
      UpdateCommandStates();
    }
    /// <summary>
    /// A link whose relative configuration changed must move to another group or parent. It is
    /// removed, loses its parent if it is no longer relative to a link, and is re-added and
    /// selected.
    /// </summary>
    private void OnRelativeConfigurtionChanged(GplProject project, GplFile file, VisualResourceLink item)
    {
      RemoveResourceLink(item);
      if (item.RelativeConfiguration != VisualResourceRelativeConfiguration.ResourceLink)
        item.Parent = null;
      SelectedResourceLink = AddResourceLink(item);
    }

    #region Event Handlers

    /// <summary>
    /// Events raised for another file return early. The rest defer the collection update through
    /// BeginInvoke.
    /// </summary>
    private void VisualDisplayDataManager_DataRemoved(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
    {
      if (Project != Project || file != File)
        return;
      BeginInvoke(() => OnDataRemoved(project, file, items), true);
    }
    private void VisualDisplayDataManager_DataAdded(GplProject project, GplFile file, VisualProjectDataLinkBase[] items)
    {
      if (Project != Project || file != File)
        return;
      BeginInvoke(() => OnDataAdded(project, file, items), true);
    }
    private void VisualDisplayDataManager_ResourcesRemoved(GplProject project, GplFile file, VisualResourceLink[] items)
    {
      if (Project != Project || file != File)
        return;
      BeginInvoke(() => OnDataRemoved(project, file, items), true);
    }
    private void VisualDisplayDataManager_ResourcesAdded(GplProject project, GplFile file, VisualResourceLink[] items)
    {
      if (Project != Project || file != File)
        return;
      BeginInvoke(() => OnDataAdded(project, file, items), true);
    }
    private void VisualDisplayDataManager_ResourceModified(GplProject project, GplFile file, VisualResourceLink item, string propertyName)
    {
      if (Project != Project || file != File)
        return;
      // Only a change to RelativeConfiguration affects where the link sits in the tree. Other
      // property changes are ignored here.
      switch (propertyName)
      {
        case nameof(item.RelativeConfiguration):
          BeginInvoke(() => OnRelativeConfigurtionChanged(project, file, item), true);
          break;
        default:
          break;
      }
    }
    private void ConnectionManager_ConnectionStateChanged(bool isConnected)
    {
      // A connection change affects the descriptor commands and the connection properties, so
      // everything is re-queried on the deferred call.
      BeginInvoke(() => UpdateCommandStates(), true);
    }
    private void VisualResourceManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Any property change on the resource manager reloads the CAD resources in the robot
      // configuration.
      BeginInvoke(() => RobotConfigurationProperties.InitializeCadResources(), true);
    }

    #endregion

    #region Private Methods - Error Display
    private void DisplayError(Exception ex)
    {
      notificationService.DisplayError(ex, true);
    }
    #endregion

    /// <summary>
    /// Command states are re-queried whenever the project's run state changes.
    /// </summary>
    protected override void OnProjectRunStateChange()
    {
      UpdateCommandStates();
    }
  }
}
