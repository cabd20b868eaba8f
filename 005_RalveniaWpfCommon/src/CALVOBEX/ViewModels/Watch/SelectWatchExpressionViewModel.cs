/*
 * Backs a dialog for choosing a watch expression: on construction it compiles the execution
 * project on a background executor, collects the public static fields declared at module level in
 * each file, and offers them as ExpressionItem entries. Choosing an entry copies its resolved name
 * into Expression, which is then evaluated through EvaluateExpressionCommand. The evaluated text
 * comes back through a callback and is queued with BeginInvoke before it lands in
 * ResolvedExpression. Accept and Cancel report the outcome through the SelectionMode callback, and
 * Dispose waits for the background build before base disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch
{
        internal class SelectWatchExpressionViewModel : ViewModelBase
        {
                private readonly ILogService logService;
                private readonly ControllerHelper controllerHelper;
                private readonly IProjectManagerCompilationHelper projectManagerCompilationHelper;
                private readonly IProjectCompilationHelper projectCompilationHelper;
                private readonly ExecutionState executionState;

                /// <summary>
                /// Runs BuildProjectVariableReferences once at construction and is joined in
                /// Dispose.
                /// </summary>
                private readonly BackgroundExecutor backgroundExecutor;

                private ExpressionItem selectedReference;
                private string expression;
                private string resolvedExpression;

                /// <summary>
                /// Invoked with true on accept and false on cancel; when it is left unset, both
                /// commands do nothing.
                /// </summary>
                public Action<bool> SelectionMode { get; set; }

                public string Expression
                {
                        get
                        {
                                return expression;
                        }

                        set
                        {
                                // When UpdateValue reports a change, command availability is
                                // re-checked, so Accept turns on as soon as the text becomes
                                // non-empty.
                                if (UpdateValue(value, ref expression, nameof(Expression)))
                                {
                                        AcceptCommand.RaiseCanExecuteChanged();
                                        EvaluateExpressionCommand.RaiseCanExecuteChanged();
                                }
                        }
                }

                public string ResolvedExpression
                {
                        get
                        {
                                return resolvedExpression;
                        }

                        set
                        {
                                UpdateValue(value, ref resolvedExpression, nameof(ResolvedExpression));
                        }
                }

                /// <summary>
                /// Filled once from the background build through UpdateAvailableReferences.
                /// </summary>
                public ObservableCollection<ExpressionItem> AvailableReferences { get; private set; }

                public ExpressionItem SelectedReference
                {
                        get
                        {
                                return selectedReference;
                        }

                        set
                        {
                                // A new selection replaces whatever was typed with the item's
                                // resolved name and evaluates it at once, so the resolved value
                                // appears without a separate evaluate request.
                                if (UpdateValue(value, ref selectedReference, nameof(SelectedReference)))
                                {
                                        Expression = SelectedReference.ResolvedName;
                                        EvaluateExpressionCommand.Execute(null);
                                }
                        }

                }

                public DelegateCommand AcceptCommand { get; private set; }

                public DelegateCommand CancelCommand { get; private set; }

                public EvaluateExpressionCommand EvaluateExpressionCommand { get; private set; }

                public SelectWatchExpressionViewModel(ILanguageService languageService, ILogService logService, IProjectManagerCompilationHelper projectManagerCompilationHelper, IProjectCompilationHelper projectCompilationHelper, ControllerHelper controllerHelper, ExecutionState executionState)
                        : base(languageService, logService)
                {
                        this.logService = logService;
                        this.controllerHelper = controllerHelper;
                        this.projectManagerCompilationHelper = projectManagerCompilationHelper;
                        this.projectCompilationHelper = projectCompilationHelper;
                        this.executionState = executionState;

                        // Created before the background build starts, because that build appends
                        // to it.
                        AvailableReferences = new ObservableCollection<ExpressionItem>();

                        // Commands must exist before the build runs: selecting the first item sets
                        // Expression, which raises CanExecuteChanged on both commands and executes
                        // EvaluateExpressionCommand.
                        InitializeCommands();

                        backgroundExecutor = new BackgroundExecutor(logService);
                        // Compiling and walking the syntax trees happen away from the
                        // constructor's path; the results reach AvailableReferences only through
                        // BeginInvoke.
                        backgroundExecutor.BeginInvoke(BuildProjectVariableReferences);
                }

                private void InitializeCommands()
                {
                        AcceptCommand = new DelegateCommand(OnAccept, CanAccept);
                        CancelCommand = new DelegateCommand(OnCancel);

                        // The lambda reads Expression at evaluation time, so each evaluation uses
                        // the current text rather than the text present at construction.
                        EvaluateExpressionCommand = new EvaluateExpressionCommand(logService, controllerHelper, executionState, () => Expression, OnExpressionResolved);
                }

                private void OnExpressionResolvedInternal(string[] text)
                {
                        // A null result clears the display; otherwise the fragments are joined
                        // with no separator, so ["12", "34"] becomes "1234".
                        if (text == null)
                        {
                                ResolvedExpression = string.Empty;
                        }
                        else
                        {
                                ResolvedExpression = string.Join(string.Empty, text);
                        }
                }

                private void OnExpressionResolved(string[] text)
                {
                        // Results from the command are queued through the base BeginInvoke rather
                        // than assigned directly.
                        BeginInvoke(() => OnExpressionResolvedInternal(text));
                }

                private void BuildProjectVariableReferences()
                {
                        // Without an execution project the list simply stays empty.
                        var project = executionState.ExecutionProject;
                        if (project == null)
                        {
                                return;
                        }

                        // Compilation runs first, and parse data is read afterwards; a null result
                        // at that point ends the build with no references.
                        projectManagerCompilationHelper.CompileProject(project);
                        var projectCompilationInformation = projectCompilationHelper.GetParseData(project);
                        if (projectCompilationInformation == null)
                        {
                                return;
                        }

                        // Maps each compilation unit to its module field declarations;
                        // GetVariableReferences later turns each pair into items tagged with that
                        // unit's module name.
                        var filesFieldDeclarationList = new Dictionary<CompilationUnit, List<IAstNode>>();

                        // Files without parse data are skipped, and files with no matching fields
                        // are left out of the map, so every map entry holds at least one field.
                        foreach (var gplFile in project.Files)
                        {
                                var parseInformation = projectCompilationInformation.GetParseData(gplFile);
                                if (parseInformation == null)
                                {
                                        continue;
                                }

                                var compilationUnit = parseInformation.Output as CompilationUnit;
                                var fieldDeclarationList = new List<IAstNode>();
                                // The filter captures this file's compilation unit, so the depth
                                // check in IsModuleFieldDeclaration compares against the correct
                                // tree.
                                ProjectCompilationHelper.FindNodes(compilationUnit, (n) => IsModuleFieldDeclaration(compilationUnit, n), fieldDeclarationList);

                                if (fieldDeclarationList.Any())
                                {
                                        filesFieldDeclarationList.Add(compilationUnit, fieldDeclarationList);
                                }
                        }

                        var references = GetVariableReferences(filesFieldDeclarationList);
                        // An empty result posts nothing, so SelectedReference is never touched in
                        // that case.
                        if (references.Any())
                        {
                                BeginInvoke(() => UpdateAvailableReferences(references));
                        }
                }

                private void UpdateAvailableReferences(IEnumerable<ExpressionItem> list)
                {
                        AvailableReferences.AddRange(list);

                        // The first entry is chosen only when nothing has been typed, so text
                        // entered while the build ran is kept; choosing it also triggers
                        // evaluation through the SelectedReference setter.
                        if (string.IsNullOrEmpty(Expression))
                        {
                                SelectedReference = AvailableReferences.FirstOrDefault();
                        }
                }

                private bool IsModuleFieldDeclaration(CompilationUnit compilationUnit, IAstNode node)
                {
                        var fieldDeclaration = node as FieldDeclaration;
                        if (fieldDeclaration == null)
                        {
                                return false;
                        }

                        // Accepted fields sit exactly three parent links below the compilation
                        // unit and carry both Static and Public, so a public instance field or a
                        // static field nested deeper is rejected. The null-conditional chain
                        // yields null for shallower nodes, and null never equals the unit.
                        if (fieldDeclaration.Parent?.Parent?.Parent != compilationUnit
                                || !IsModifierSet(fieldDeclaration.Modifiers, Modifiers.Static)
                                || !IsModifierSet(fieldDeclaration.Modifiers, Modifiers.Public))
                        {
                                return false;
                        }

                        return true;
                }

                private bool IsModifierSet(Modifiers modifier, Modifiers check)
                {
                        // Flag test: with Public | Static set and Static checked, the AND leaves
                        // Static and the result is true; with only Static set and Public checked,
                        // the AND is zero and the result is false.
                        return (modifier & check) == check;
                }

                private ExpressionItem[] GetVariableReferences(Dictionary<CompilationUnit, List<IAstNode>> fieldDeclarationMap)
                {
                        var list = new List<ExpressionItem>();

                        foreach (var kvp in fieldDeclarationMap)
                        {
                                string moduleName;
                                // A unit whose module name cannot be read contributes nothing,
                                // even when it has matching fields.
                                if (!GetModuleName(kvp.Key, out moduleName))
                                {
                                        continue;
                                }

                                foreach (var node in kvp.Value)
                                {
                                        // Only the first declarator of each field declaration
                                        // becomes an item.
                                        var variableDeclarator = node.Children.FirstOrDefault((c) => c is VariableDeclarator) as VariableDeclarator;
                                        string typeName;
                                        string variableName;

                                        // Fields whose type or name cannot be read are dropped
                                        // silently.
                                        if (variableDeclarator == null || !GetVariableDetails(variableDeclarator, out typeName, out variableName))
                                        {
                                                continue;
                                        }

                                        var item = new ExpressionItem(moduleName, variableName, typeName);
                                        list.Add(item);
                                }
                        }

                        foreach (var item in list)
                        {
                                // Names are compared ignoring case, and each item counts itself,
                                // so a count above 1 means another variable shares the name:
                                // counter in Main and Counter in Io both get IsDuplicated and show
                                // as Main.counter and Io.Counter.
                                var count = list.Count((i) => string.Compare(i.VariableName, item.VariableName, true) == 0);

                                item.IsDuplicated = (count > 1);
                        }

                        return list.ToArray();
                }

                private bool GetVariableDetails(VariableDeclarator variableDeclarator, out string typeName, out string variableName)
                {
                        variableName = string.Empty;
                        typeName = string.Empty;

                        // The type name comes from the last child of the type node when that child
                        // is a simple name; any other last child leaves typeName empty, and the
                        // field is rejected.
                        var typeNameNode = variableDeclarator.Type.Children.LastOrDefault() as ISimpleName;
                        if (typeNameNode != null)
                        {
                                typeName = typeNameNode.Text;
                        }

                        variableName = variableDeclarator.Name.Text;

                        // Both parts must be non-empty for the field to be listed.
                        return (!string.IsNullOrEmpty(variableName) && !string.IsNullOrEmpty(typeName));
                }

                private bool GetModuleName(CompilationUnit compilationUnit, out string moduleName)
                {
                        moduleName = string.Empty;

                        // The module name is the first ISimpleName child of the unit's first
                        // child; a missing child or empty text returns false.
                        var namespaceDeclaration = compilationUnit.Children.FirstOrDefault();
                        if (namespaceDeclaration == null)
                        {
                                return false;
                        }

                        var moduleDeclaration = namespaceDeclaration.Children.FirstOrDefault((c) => c is ISimpleName) as ISimpleName;
                        if (moduleDeclaration == null)
                        {
                                return false;
                        }

                        moduleName = moduleDeclaration.Text;

                        return !string.IsNullOrEmpty(moduleName);
                }

                /// <summary>
                /// Any non-empty text can be accepted, whether or not it has been evaluated.
                /// </summary>
                private bool CanAccept()
                {
                        return !string.IsNullOrEmpty(Expression);
                }

                private void OnAccept()
                {
                        SelectionMode?.Invoke(true);
                }

                private void OnCancel()
                {
                        SelectionMode?.Invoke(false);
                }

                protected override void Dispose(bool disposing)
                {
                        // Waits for the background build, with a bound of 5000, before the base
                        // class disposes.
                        backgroundExecutor.Join(5000);

                        base.Dispose(disposing);
                }
        }
}
