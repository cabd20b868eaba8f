/*
 * Lets the user manage custom statement definitions and statement resources: add, edit, delete,
 * import from files and export to files. The constructor copies the current contents of the
 * definition manager and the resource manager into two observable lists. After that, every add or
 * remove is applied by hand to both the list and its manager so the two keep matching. Each kind
 * has a single selected item, which decides whether commands can run, and a multi-selection
 * collection, which delete and export act on. Changing either single selection re-evaluates
 * command availability through UpdateUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Ralvenia.Wpf.Common.General.ViewModels.Statements
{
  internal class CustomStatementsViewModel : ViewModelBase
  {
    #region Fields
    private readonly ILanguageService languageService;
    private readonly ILogService logService;
    private readonly INotificationService notificationService;
    private readonly IGeneralPromptService generalPromptService;
    private readonly IStatementRegistry statementRegistry;
    private readonly IStatementResourceManager statementResourceManager;
    private readonly ICustomStatementDefinitionManager customStatementDefinitionManager;

    /// <summary>
    /// Backing fields for the single selections. Commands check these for null to decide whether
    /// they can run, while delete and multi-file export read the separate multi-selection
    /// collections.
    /// </summary>
    private CustomStatementDefinition selectedStatement;
    private StatementResource selectedResource;
    #endregion

    #region Properties
    /// <summary>
    /// Invoked by the close command; if it is left null, closing does nothing.
    /// </summary>
    public Action Close { get; set; }

    public ExtendedObservableCollection<CustomStatementDefinition> CustomStatements { get; private set; }
    public CustomStatementDefinition SelectedStatement
    {
      get { return selectedStatement; }
      set
      {
        // Command availability is re-evaluated only when UpdateValue returns true, so assigning
        // the same item again triggers nothing extra.
        if (UpdateValue(value, ref selectedStatement, nameof(SelectedStatement)))
          UpdateUI();
      }
    }
    /// <summary>
    /// Multi-selection for statements. This class only reads it, in delete and export; it is never
    /// written after being created in the constructor.
    /// </summary>
    public ExtendedObservableCollection<CustomStatementDefinition> SelectedStatements { get; private set; }

    public ExtendedObservableCollection<StatementResource> CustomResources { get; private set; }
    public StatementResource SelectedResource
    {
      get { return selectedResource; }
      set
      {
        if (UpdateValue(value, ref selectedResource, nameof(SelectedResource)))
          UpdateUI();
      }
    }
    public ExtendedObservableCollection<StatementResource> SelectedResources { get; private set; }
    #endregion

    #region Commands
    public DelegateCommand CloseCommand { get; set; }
    public DelegateCommand AddCustomStatementCommand { get; set; }
    public DelegateCommand EditCustomStatementCommand { get; set; }
    public DelegateCommand DeleteCustomStatementCommand { get; set; }
    public DelegateCommand AddCustomResourceCommand { get; set; }
    public DelegateCommand EditCustomResourceCommand { get; set; }
    public DelegateCommand DeleteCustomResourceCommand { get; set; }
    public DelegateCommand ImportCustomStatementCommand { get; set; }
    public DelegateCommand ExportCustomStatementCommand { get; set; }
    public DelegateCommand ImportCustomResourceCommand { get; set; }
    public DelegateCommand ExportCustomResourceCommand { get; set; }
    #endregion

    #region Constructors
    public CustomStatementsViewModel(ILanguageService languageService, ILogService logService,
      INotificationService notificationService, IGeneralPromptService generalPromptService,
      IStatementRegistry statementRegistry, IStatementResourceManager statementResourceManager,
      ICustomStatementDefinitionManager customStatementDefinitionManager)
      : base(languageService, logService)
    {
      this.languageService = languageService;
      this.logService = logService;
      this.notificationService = notificationService;
      this.generalPromptService = generalPromptService;
      this.statementRegistry = statementRegistry;
      this.statementResourceManager = statementResourceManager;
      this.customStatementDefinitionManager = customStatementDefinitionManager;

      CustomStatements = new ExtendedObservableCollection<CustomStatementDefinition>();
      SelectedStatements = new ExtendedObservableCollection<CustomStatementDefinition>();
      CustomResources = new ExtendedObservableCollection<StatementResource>();
      SelectedResources = new ExtendedObservableCollection<StatementResource>();
      // The lists are filled once from the managers. Later changes made through this view model
      // are mirrored into both places by the command handlers.
      CustomStatements.AddRange(customStatementDefinitionManager.Definitions);
      CustomResources.AddRange(statementResourceManager.StatementResources);

      InitializeCommands();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Called after either single selection changes, so bound controls re-query each command's
    /// CanExecute; the close and import commands are not included.
    /// </summary>
    private void UpdateUI()
    {
      AddCustomStatementCommand.RaiseCanExecuteChanged();
      DeleteCustomStatementCommand.RaiseCanExecuteChanged();
      AddCustomResourceCommand.RaiseCanExecuteChanged();
      DeleteCustomResourceCommand.RaiseCanExecuteChanged();
      EditCustomStatementCommand.RaiseCanExecuteChanged();
      EditCustomResourceCommand.RaiseCanExecuteChanged();
      ExportCustomStatementCommand.RaiseCanExecuteChanged();
      ExportCustomResourceCommand.RaiseCanExecuteChanged();
    }

    private void InitializeCommands()
    {
      // General
      CloseCommand = new DelegateCommand(OnClose);

      // Custom statements and resources
      AddCustomStatementCommand = new DelegateCommand(OnAddCustomStatement);
      DeleteCustomStatementCommand = new DelegateCommand(OnDeleteCustomStatement, CanDeleteCustomStatement);
      AddCustomResourceCommand = new DelegateCommand(OnAddCustomResource);
      DeleteCustomResourceCommand = new DelegateCommand(OnDeleteCustomResource, CanDeleteCustomResource);
      EditCustomStatementCommand = new DelegateCommand(OnEditCustomStatement, CanEditCustomStatement);
      EditCustomResourceCommand = new DelegateCommand(OnEditCustomResource, CanEditCustomResource);
      ImportCustomStatementCommand = new DelegateCommand(OnImportCustomStatement);
      // Only the four import and export commands subscribe to ErrorDetected, and each routes the
      // reported exception to the notification service through DisplayError.
      ImportCustomStatementCommand.ErrorDetected += (sender, ex) => DisplayError(ex);
      ExportCustomStatementCommand = new DelegateCommand(OnExportCustomStatement, CanExportCustomStatement);
      ExportCustomStatementCommand.ErrorDetected += (sender, ex) => DisplayError(ex);
      ImportCustomResourceCommand = new DelegateCommand(OnImportCustomResource);
      ImportCustomResourceCommand.ErrorDetected += (sender, ex) => DisplayError(ex);
      ExportCustomResourceCommand = new DelegateCommand(OnExportCustomResource, CanExportCustomResource);
      ExportCustomResourceCommand.ErrorDetected += (sender, ex) => DisplayError(ex);
    }

    private bool CanDeleteCustomStatement()
    {
      return SelectedStatement != null;
    }

    private void OnDeleteCustomStatement()
    {
      // Determine whether multiple custom statements must be deleted
      CustomStatementDefinition[] definitions = SelectedStatements.ToArray();
      // CanDeleteCustomStatement checks only SelectedStatement, so the command can be enabled
      // while the multi-selection is empty; this check ends that case before any prompt is shown.
      if (definitions.Length == 0)
        return;
      bool confirm;
      // One item gets a prompt that names it, while several items get a general prompt.
      if (definitions.Length == 1)
      {
        CustomStatementDefinition definition = definitions.First();
        confirm = generalPromptService.ConfirmDeleteCustomStatement(definition.Name);
      }
      else
      {
        confirm = generalPromptService.ConfirmDeleteCustomStatements();
      }
      if (!confirm)
        return;

      // Delete the selected statements
      foreach (CustomStatementDefinition definition in definitions)
      {
        customStatementDefinitionManager.RemoveCustomStatementDefinition(definition);
        CustomStatements.Remove(definition);
      }
    }

    private void OnAddCustomStatement()
    {
      // Create a new custom statement
      CustomStatementDefinition definition = new CustomStatementDefinition(languageService, logService);
      // The dialog is shown with true here and with false in OnEditCustomStatement. Only when it
      // returns true is the new definition added to the list and the manager; otherwise the object
      // is dropped.
      if (generalPromptService.ShowCustomStatementDefinitionUI(true, definition))
      {
        CustomStatements.Add(definition);
        customStatementDefinitionManager.AddCustomStatementDefinition(definition);
      }
    }

    private bool CanEditCustomStatement()
    {
      return SelectedStatement != null;
    }

    private void OnEditCustomStatement()
    {
      CustomStatementDefinition definition = SelectedStatement;
      if (definition == null)
        return;

      // Edit the existing custom statement
      if (generalPromptService.ShowCustomStatementDefinitionUI(false, definition))
      {
        // The edited instance is already in CustomStatements, so only the manager is updated, by
        // removing and re-adding the same object.
        customStatementDefinitionManager.RemoveCustomStatementDefinition(definition);
        customStatementDefinitionManager.AddCustomStatementDefinition(definition);
      }
    }

    private bool CanDeleteCustomResource()
    {
      return SelectedResource != null;
    }

    private void OnDeleteCustomResource()
    {
      // Determine whether multiple custom resources must be deleted
      StatementResource[] resources = SelectedResources.ToArray();
      // The rules match statement deletion: an empty multi-selection ends here, one resource gets
      // a named prompt, and several get a general one.
      if (resources.Length == 0)
        return;
      bool confirm;
      if (resources.Length == 1)
      {
        StatementResource resource = resources.First();
        confirm = generalPromptService.ConfirmDeleteCustomStatementResource(resource.Name);
      }
      else
      {
        confirm = generalPromptService.ConfirmDeleteCustomStatementResources();
      }
      if (!confirm)
        return;

      // Delete the selected resources
      foreach (StatementResource resource in resources)
      {
        // Resources leave the visible list before the manager, the reverse of the order used for
        // statements.
        CustomResources.Remove(resource);
        statementResourceManager.RemoveResource(resource);
      }
    }

    private void OnAddCustomResource()
    {
      // Create a new custom resource
      StatementResource resource = new StatementResource(languageService, logService);
      // The new resource reaches the list and the manager only if the dialog returns true.
      if (generalPromptService.ShowCustomResourceUI(true, resource))
      {
        CustomResources.Add(resource);
        statementResourceManager.AddResource(resource);
      }
    }

    private bool CanEditCustomResource()
    {
      return SelectedResource != null;
    }

    private void OnEditCustomResource()
    {
      StatementResource resource = SelectedResource;
      if (resource == null)
        return;

      // Edit the existing custom resource
      if (generalPromptService.ShowCustomResourceUI(false, resource))
      {
        // The resource object stays in CustomResources unchanged, so only the manager is refreshed
        // by removing and re-adding it.
        statementResourceManager.RemoveResource(resource);
        statementResourceManager.AddResource(resource);
      }
    }

    private bool CanExportCustomResource()
    {
      return SelectedResource != null;
    }

    private void OnExportCustomResource()
    {
      // Verify whether a custom resource is selected
      StatementResource resource = SelectedResource;
      // SelectedResource must be set even for multi-export. More than one item in
      // SelectedResources switches to directory export; otherwise only SelectedResource is
      // written, to a file the user picks.
      if (resource == null)
        return;

      // Determine whether multiple resources must be exported
      if (SelectedResources.Count > 1)
      {
        // Select an output directory
        bool confirmDirectory = generalPromptService.SelectDirectory("CALVOBEX_CustomStatementsViewModel_CustomResource_ExportDirectory",
          out string directory);
        if (!confirmDirectory)
          return;

        // Determine output files
        Dictionary<StatementResource, string> outputFiles = new Dictionary<StatementResource, string>();
        foreach (StatementResource selectedResource in SelectedResources)
        {
          // The target is the valid file name plus .resources inside the chosen directory. For
          // example, directory Out and a valid name Rates give Out\Rates.resources.
          string fileName = FileUtils.GetValidFileName(selectedResource.Name) + ".resources";
          fileName = Path.Combine(directory, fileName);
          outputFiles.Add(selectedResource, fileName);
        }

        // Confirm file overwrite
        if (outputFiles.Values.Any(f => File.Exists(f)))
        {
          bool confirmOverwrite = generalPromptService.ConfirmOverwriteCustomStatementResources();
          if (!confirmOverwrite)
            return;
        }

        // Write output files
        foreach (KeyValuePair<StatementResource, string> kvp in outputFiles)
        {
          StatementResource selectedResource = kvp.Key;
          string fileName = kvp.Value;

          // Deleting first makes AppendAllText produce a complete new file instead of adding to an
          // old one.
          FileUtils.DeleteFile(fileName);
          string resourceString = StatementResource.Serialize(selectedResource);
          File.AppendAllText(fileName, resourceString);
        }
      }
      // Only one resource must be exported
      else
      {
        // Determine output file
        string fileName = FileUtils.GetValidFileName(resource.Name) + ".resources";
        // The suggested name is passed in, and the variable is then replaced by the path the user
        // confirms.
        bool confirm = generalPromptService.SelectOutputFile("CALVOBEX_CustomStatementsViewModel_CustomResource_Title",
          new string[] { "CALVOBEX_CustomStatementsViewModel_CustomResourceFile" }, new string[] { ".resources" },
          ".resources", fileName, out fileName);
        if (!confirm)
          return;

        // Export custom resource
        FileUtils.DeleteFile(fileName);
        string resourceString = StatementResource.Serialize(resource);
        File.AppendAllText(fileName, resourceString);
      }
    }

    private void OnImportCustomResource()
    {
      // The chosen files come back as an array, so several can be imported in one run.
      bool confirm = generalPromptService.SelectFile("CALVOBEX_CustomStatementsViewModel_CustomResource_Title",
        new string[] { "CALVOBEX_CustomStatementsViewModel_CustomResourceFile" }, new string[] { ".resources" }, ".resources",
        true, out string[] fileNames);
      if (!confirm)
        return;

      // Load and import selected files
      foreach (string fileName in fileNames)
      {
        // Load the resource
        string resourceString = File.ReadAllText(fileName, Encoding.UTF8);
        StatementResource resource = StatementResource.Deserialize(languageService, logService, resourceString);
        // Matching is by Identifier against the visible list, not by name. Declining the overwrite
        // skips only this file, and the loop goes on with the next one.
        StatementResource existingResource = CustomResources.FirstOrDefault(cr => cr.Identifier == resource.Identifier);
        if (existingResource != null)
        {
          bool confirmOverwrite = generalPromptService.ConfirmOverwriteCustomStatementResource(existingResource.Name);
          if (!confirmOverwrite)
            continue;
          // The old resource is removed from both places before the new object is added, so the
          // list does not hold both.
          CustomResources.Remove(existingResource);
          statementResourceManager.RemoveResource(existingResource);
        }

        // Import the resource
        CustomResources.Add(resource);
        statementResourceManager.AddResource(resource);
      }
    }

    private bool CanExportCustomStatement()
    {
      return SelectedStatement != null;
    }

    private void OnExportCustomStatement()
    {
      // Verify whether a custom statement is selected
      CustomStatementDefinition definition = SelectedStatement;
      // Follows the same flow as resource export, but with .statement files and the statement
      // prompts.
      if (definition == null)
        return;

      // Determine whether multiple statements must be exported
      if (SelectedStatements.Count > 1)
      {
        // Select an output directory
        bool confirmDirectory = generalPromptService.SelectDirectory("CALVOBEX_CustomStatementsViewModel_CustomStatement_ExportDirectory",
          out string directory);
        if (!confirmDirectory)
          return;

        // Determine output files
        Dictionary<CustomStatementDefinition, string> outputFiles = new Dictionary<CustomStatementDefinition, string>();
        foreach (CustomStatementDefinition selectedDefinition in SelectedStatements)
        {
          string fileName = FileUtils.GetValidFileName(selectedDefinition.Name) + ".statement";
          fileName = Path.Combine(directory, fileName);
          outputFiles.Add(selectedDefinition, fileName);
        }

        // Confirm file overwrite
        if (outputFiles.Values.Any(f => File.Exists(f)))
        {
          bool confirmOverwrite = generalPromptService.ConfirmOverwriteCustomStatements();
          if (!confirmOverwrite)
            return;
        }

        // Write output files
        foreach (var kvp in outputFiles)
        {
          CustomStatementDefinition selectedDefinition = kvp.Key;
          string fileName = kvp.Value;

          // Deleting before appending writes each definition into a fresh file.
          FileUtils.DeleteFile(fileName);
          string definitionString = CustomStatementDefinition.Serialize(selectedDefinition);
          File.AppendAllText(fileName, definitionString);
        }
      }
      // Only one statement must be exported
      else
      {
        // Determine output file
        string fileName = FileUtils.GetValidFileName(definition.Name) + ".statement";
        bool confirm = generalPromptService.SelectOutputFile("CALVOBEX_CustomStatementsViewModel_CustomStatement_Title",
          new string[] { "CALVOBEX_CustomStatementsViewModel_CustomStatementFile" }, new string[] { ".statement" },
          ".statement", fileName, out fileName);
        if (!confirm)
          return;

        // Export custom statement
        FileUtils.DeleteFile(fileName);
        string definitionString = CustomStatementDefinition.Serialize(definition);
        File.AppendAllText(fileName, definitionString);
      }
    }

    private void OnImportCustomStatement()
    {
      // Follows the same flow as resource import, matching definitions by Identifier.
      bool confirm = generalPromptService.SelectFile("CALVOBEX_CustomStatementsViewModel_CustomStatement_Title",
        new string[] { "CALVOBEX_CustomStatementsViewModel_CustomStatementFile" }, new string[] { ".statement" }, ".statement",
        true, out string[] fileNames);
      if (!confirm)
        return;

      // Load and import selected files
      foreach (string fileName in fileNames)
      {
        // Load the definition
        string definitionString = File.ReadAllText(fileName, Encoding.UTF8);
        CustomStatementDefinition definition = CustomStatementDefinition.Deserialize(languageService, logService, definitionString);
        // Because CustomStatements is updated inside the loop, a later file whose identifier
        // matches one imported earlier in the same batch also gets an overwrite prompt.
        CustomStatementDefinition existingDefinition = CustomStatements.FirstOrDefault(cs => cs.Identifier == definition.Identifier);
        if (existingDefinition != null)
        {
          bool confirmOverwrite = generalPromptService.ConfirmOverwriteCustomStatement(existingDefinition.Name);
          if (!confirmOverwrite)
            continue;
          CustomStatements.Remove(existingDefinition);
          customStatementDefinitionManager.RemoveCustomStatementDefinition(existingDefinition);
        }

        // Import the statement
        CustomStatements.Add(definition);
        customStatementDefinitionManager.AddCustomStatementDefinition(definition);
      }
    }

    private void OnClose()
    {
      Close?.Invoke();
    }

    private void DisplayError(Exception ex)
    {
      notificationService.DisplayError(ex, true);
    }
    #endregion
  }
}
