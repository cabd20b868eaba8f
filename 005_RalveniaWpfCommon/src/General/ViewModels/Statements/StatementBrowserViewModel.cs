/*
 * Shows the statement registry's definitions grouped by category for a browser view, and tracks
 * which definition is selected. The constructor builds one group per distinct category, in sorted
 * order, each filled with its statements sorted by display name, and then subscribes to the
 * registry. Each later registry change runs UpdateStatements, which compares the registry with
 * what the groups hold, removes missing definitions and any emptied group, and inserts new ones at
 * the positions FindInsertIndex finds, keeping the existing order.
 */
using System.Linq;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.ComponentModel;


namespace Ralvenia.Wpf.Common.General.ViewModels.Statements {
  /// <summary>
  /// A named, expandable category node whose definitions list starts empty and is filled by the
  /// browser.
  /// </summary>
  public class StatementItemGroup : NotifierBase {

    public string Name { get; private set; }

    private bool isExpanded;
    public bool IsExpanded {
      get { return isExpanded; }
      set { UpdateValue(value, ref isExpanded, nameof(IsExpanded)); }
    }

    public ExtendedObservableCollection<StatementDefinitionBase> StatementDefinitions { get; private set; }

    public StatementItemGroup(string name) {
      Name = name;
      StatementDefinitions = new ExtendedObservableCollection<StatementDefinitionBase>();
    }
  }

  /// <summary>
  /// ViewModel for statement browser
  /// </summary>
  public class StatementBrowserViewModel : ViewModelBase {
    private readonly IStatementRegistry statementRegistry;

    private StatementDefinitionBase selectedStatementType;

    /// <summary>
    /// Flattens every group's definitions into one array, in group order, as the currently
    /// displayed set to diff against the registry.
    /// </summary>
    private StatementDefinitionBase[] DisplayedStatements {
      get {
        var result = new System.Collections.Generic.List<StatementDefinitionBase>();
        foreach (StatementItemGroup group in Groups)
          result.AddRange(group.StatementDefinitions);
        return result.ToArray();
      }
    }

    #region Public Properties

    /// <summary>
    /// Statement groups and their definitions.
    /// </summary>
    public ExtendedObservableCollection<StatementItemGroup> Groups { get; private set; }

    /// <summary>
    /// Currently selected statement node on the treeview.
    /// </summary>
    public StatementDefinitionBase SelectedStatementType {
      get { return selectedStatementType; }
      set {
        // IsSelectedStatementTypeSelected is raised only when UpdateValue returns true for the new
        // selection.
        if (UpdateValue(value, ref selectedStatementType, nameof(SelectedStatementType))) {
          OnPropertyChanged(nameof(IsSelectedStatementTypeSelected));
        }
      }
    }

    /// <summary>
    /// Value indicate if a statement type is selected for insertion.
    /// </summary>
    public bool IsSelectedStatementTypeSelected => SelectedStatementType != null;

    #endregion

    #region Constructors

    public StatementBrowserViewModel(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry) : base(languageService, logService) {
      this.statementRegistry = statementRegistry;
      InitializeStatements();
    }

    private void InitializeStatements() {
      Groups = new ExtendedObservableCollection<StatementItemGroup>();
      string[] categories = statementRegistry.Statements.Select(s => s.Category).Distinct().OrderBy(s => s).ToArray();
      StatementItemGroup[] groups = categories.Select(s => new StatementItemGroup(s)).ToArray();
      Groups.AddRange(groups);
      foreach (var category in groups) {
        StatementDefinitionBase[] statements = statementRegistry.Statements.Where(s => s.Category == category.Name).OrderBy(s => s.DisplayName).ToArray();
        category.StatementDefinitions.AddRange(statements);
      }

      // Subscribes only after the initial fill; any property change, whatever its name, leads to a
      // full resync.
      statementRegistry.PropertyChanged += StatementRegistry_PropertyChanged;
    }

    private void UpdateStatements() {
      StatementDefinitionBase[] registry = statementRegistry.Statements;
      StatementDefinitionBase[] statements = DisplayedStatements;

      // Membership is decided by Contains on the definition objects, not by name; a definition
      // present in both sets stays where it is.
      StatementDefinitionBase[] removedStatements = statements.Where(s => !registry.Contains(s)).ToArray();
      StatementDefinitionBase[] newStatements = registry.Where(s => !statements.Contains(s)).ToArray();
      foreach (var item in removedStatements) {
        var group = Groups.FirstOrDefault(g => g.Name == item.Category);
        if (group != null) {
          group.StatementDefinitions.Remove(item);
          // A group emptied by removal is dropped; a removed item whose category has no group is
          // ignored.
          if (group.StatementDefinitions.Count == 0)
            Groups.Remove(group);
        }
      }

      foreach (var item in newStatements) {
        var group = Groups.FirstOrDefault(g => g.Name == item.Category);
        // A new category gets its group inserted at the index FindInsertIndex picks among the
        // existing group names.
        if (group == null) {
          group = new StatementItemGroup(item.Category);
          var names = Groups.Select(g => g.Name).ToArray();
          int groupIndex = FindInsertIndex(names, group.Name);
          Groups.Insert(groupIndex, group);
        }
        var statementNames = group.StatementDefinitions.Select(s => s.DisplayName).ToArray();
        // Within the group the definition is placed by display name, e.g. names [Break, If] and
        // new 'For' give index 1.
        int statementIndex = FindInsertIndex(statementNames, item.DisplayName);
        group.StatementDefinitions.Insert(statementIndex, item);
      }
    }

    #endregion

    #region Events

    private void StatementRegistry_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Runs the resync through BeginInvoke instead of directly inside the handler.
      BeginInvoke(() => {
        UpdateStatements();
      });
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Binary search for the first index whose name is not ordinally less than newName: for [A, C,
    /// D] and B, mid 1 (C) sets high to 0, then mid 0 (A) sets low to 1, so the result is 1. An
    /// empty array returns 0, and an equal name places the new entry before the existing ones.
    /// </summary>
    private int FindInsertIndex(string[] names, string newName) {
      int low = 0, high = names.Length - 1;

      while (low <= high) {
        int mid = (low + high) / 2;
        if (string.Compare(names[mid], newName, System.StringComparison.Ordinal) < 0)
          low = mid + 1;
        else
          high = mid - 1;
      }

      return low;
    }

    #endregion
  }

}
