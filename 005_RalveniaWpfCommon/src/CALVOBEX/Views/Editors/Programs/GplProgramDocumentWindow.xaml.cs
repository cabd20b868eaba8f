using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs;

/// <summary>
/// Interaction logic for GplProgramDocumentWindow.xaml
/// </summary>
public partial class GplProgramDocumentWindow : DocumentWindow, IGplDocumentWindow, IDisposable
{
    // Constants
    private const string GplEditorDefaultZoom = "GplEditorDefaultZoom";

    // Services
    private readonly ILanguageService languageService;
    private readonly ISettingsService settingsService;
    private readonly IProjectCompilationHelper projectCompilationHelper;
    private readonly IHelpService helpService;
    private readonly GplProgramFileManager gplProgramFileManager;

    // Control resources
    private readonly Brush defaultBrush;
    private readonly Brush readOnlyBrush;

    // Events handling state
    private bool hasPendingParseData;
    /// <summary>
    /// Holds Data.File.IsModified as captured when the document text is loaded, before any edit in
    /// this window. It is ORed into every later modified-state update.
    /// </summary>
    private bool initialCacheModificationStatus;

    // Document zoom fields
    private double lastZoomLevel;

    // Properties
    private GplProgramDocumentData Data
    {
        get => (GplProgramDocumentData)DataContext;
        set
        {
            DataContext = value;
            // FileName and Title follow the data object's properties.
            this.BindToProperty(FileNameProperty, value, nameof(GplProgramDocumentData.FileName));
            this.BindToProperty(TitleProperty, value, nameof(GplProgramDocumentData.Title));
        }
    }

    /// <summary>
    /// Order matters here. Data must be set first because every later step reads it. The text is
    /// loaded before breakpoints and the active line, because those index into the current
    /// snapshot.
    /// </summary>
    public GplProgramDocumentWindow(ILanguageService languageService, ISettingsService settingsService, IProjectCompilationHelper projectCompilationHelper, IHelpService helpService, GplProgramFileManager gplProgramFileManager, NavigationHelper navigationHelper, GplProgramDocumentData data)
        : this()
    {
        // Initialize services
        this.languageService = languageService;
        this.settingsService = settingsService;
        this.projectCompilationHelper = projectCompilationHelper;
        this.helpService = helpService;
        this.gplProgramFileManager = gplProgramFileManager;

        // Set data
        Data = data;

        // Register for usage
        readOnlyBrush = Brushes.LightGray;
        // Captured before InitializeRunStatus can gray the editor, so it holds the editor's own
        // background for restoring after a run.
        defaultBrush = editor.Background;

        // Paired with DereferenceFile in Dispose.
        this.gplProgramFileManager.ReferenceFile(Data.Project, Data.File);

        // Initialize document properties
        InitializeDocumentText();

        // Initialize all syntax points
        InitializeSyntaxLanguage();

        // Initialize all breakpoint points
        InitializeBreakpoints();

        // Initialize for new active line to be displayed
        InitializeActiveLine();

        // Initialize for a project run or pause
        InitializeRunStatus();

        // Register project links for binding data up
        InitializeProjectLinks();

        // Register input bindings
        InitializeGestures();

        // Initialize editor zoom level
        InitializeEditorZoom();

        // Update data dispatchers since we are active for events.
        data.BreakpointsUpdated = UpdateBreakpoints;
        // Assigned only after the initial state has been applied, so later changes reach an editor
        // that already shows the loaded state.
        data.ActiveLineUpdated = UpdateActiveLine;
        data.ProjectRunningUpdated = UpdateProjectRunning;
        data.FileRenamed = UpdateFileName;

        // Initialize the editor control's navigation service
        navigationHelper.Initialize(editor);

        // Indicate that we are now editing our program
        projectCompilationHelper.ChangeEditMode(Data.Project, Data.File, true);

        // Listen for file updates
        this.gplProgramFileManager.FileUpdated += GplProgramFileManager_FileUpdated;
    }

    /// <summary>
    /// Called through this() by the main constructor. Used alone, it leaves the services and Data
    /// unset.
    /// </summary>
    public GplProgramDocumentWindow()
    {
        InitializeComponent();
    }

    public void SaveToCache()
    {
        // Mark the working code as persistent
        if (editor.Document.IsModified)
        {
            // Save the document in the cache area
            var fileName = gplProgramFileManager.GetCacheFileName(Data.Project, Data.File);
            // Only a modified document is written, to the cache file with LF line ends. The
            // working lines are then updated and marked modified.
            editor.Document.SaveFile(fileName, LineTerminator.Newline);
            var snapshot = editor.Document.CurrentSnapshot;
            var lines = new List<string>();

            // Iterate over the lines in the document.
            foreach (var line in snapshot.Lines)
            {
                // Add the line to the list of lines to save
                lines.Add(line.Text);
            }

            // Update in memory state and write it to the working file
            gplProgramFileManager.UpdateWorkingLines(Data.Project, Data.File, lines.ToArray(), true);
        }
    }

    public void SelectResult(GplFindResult result)
    {
        editor.ActiveView.Selection.StartOffset = result.StartOffset;
        editor.ActiveView.Selection.EndOffset = result.StartOffset + result.Length;
        editor.ActiveView.Scroller.ScrollLineToVisibleMiddle();
    }

    public void ReplaceText(GplFindResult result, string replaceText)
    {
        // Replaces whatever is currently selected, so SelectResult must have selected the match
        // first. The working lines are then cached and the file is marked modified.
        editor.ActiveView.ReplaceSelectedText(TextChangeTypes.Replace, replaceText);
        CacheDocumentLines(true);
    }

    public void SelectError(CompilationErrorBase error)
    {
        // Use line information if we are a compilation error.
        if (error is CompilationError && error.LineNumber - 1 >= 0)
        {
            // LineNumber is 1-based; zero or negative values skip this block.
            editor.ActiveView.Selection.StartPosition = new TextPosition(error.LineNumber - 1, 0);

#pragma warning disable CA1416 // Validate platform compatibility
            var scrollState = new TextViewScrollState(new TextPosition(error.LineNumber - 1, 0), TextViewVerticalAnchorPlacement.Center, 0, 0);
#pragma warning restore CA1416 // Validate platform compatibility
            editor.ActiveView.Scroller.ScrollTo(scrollState);
        }

        // Use ralvenia height and location when we are isolating a parsing error.
        if (error is SyntaxError syntaxError)
        {
            // The selection starts at the parse error's exact position, but scrolling still
            // centers on the error's LineNumber.
            editor.ActiveView.Selection.StartPosition = syntaxError.Error.PositionRange.StartPosition;

#pragma warning disable CA1416 // Validate platform compatibility
            var scrollState = new TextViewScrollState(new TextPosition(error.LineNumber - 1, 0), TextViewVerticalAnchorPlacement.Center, 0, 0);
#pragma warning restore CA1416 // Validate platform compatibility
            editor.ActiveView.Scroller.ScrollTo(scrollState);
        }
    }

    public void SelectLine(int lineNumber, bool alwaysScrollToCenter = true)
    {
        // Do nothing if not worth mentioning.
        if (lineNumber < 0)
            return;

        // lineNumber is 1-based, and negative values mean there is no line to select.
        editor.ActiveView.Selection.StartPosition = new TextPosition(lineNumber - 1, 0);

        // Check for non null lines and always center when providing a target.
        var visibleLines = editor.ActiveView.VisibleViewLines;
        // The early return applies only when more than two lines are visible and centering is not
        // forced. Otherwise the line is always scrolled to the middle.
        if (visibleLines != null && visibleLines.Count > 2 && !alwaysScrollToCenter)
        {
            var fromLine = visibleLines.First().PositionRange.FirstPosition.Line;
            var toLine = visibleLines.Last().PositionRange.FirstPosition.Line;
            if (lineNumber >= fromLine && lineNumber <= toLine - 1)
            {
                return;
            }
        }

        editor.ActiveView.Scroller.ScrollLineToVisibleMiddle();
    }

    public void Dispose()
    {
        // Undoes, in turn, the constructor's edit mode, project update subscription, file
        // reference and file update subscription.
        projectCompilationHelper.ChangeEditMode(Data.Project, Data.File, false);
        projectCompilationHelper.ProjectUpdated -= ProjectCompilationHelper_ProjectUpdated;
        gplProgramFileManager.DereferenceFile(Data.Project, Data.File);
        this.gplProgramFileManager.FileUpdated -= GplProgramFileManager_FileUpdated;
    }

    private void InitializeDocumentText()
    {
        // Load prior changes when the working document has been changed
        var fileName = gplProgramFileManager.GetCacheFileName(Data.Project, Data.File);
        if (File.Exists(fileName))
        {
            editor.Document.LoadFile(fileName);
            // Cached content is pushed to the working lines without marking the file modified. The
            // modified state comes from the flag captured below instead.
            CacheDocumentLines(false);
        }

        // Load prior modifications so that we can check for a dirty file state (and save) once we start editing (before overriding it)
        initialCacheModificationStatus = Data.File.IsModified;
    }

    private void InitializeEditorZoom()
    {
        // Falls back to a zoom of 1.0 when no setting exists, and each button click moves the
        // level by 0.1.
        lastZoomLevel = settingsService.GetSetting(GplEditorDefaultZoom, 1d);
        editor.ZoomLevel = lastZoomLevel;
        editor.ZoomLevelIncrement = 0.1;
        editor.ActiveView.TextAreaLayout += ActiveView_TextAreaLayout;
    }

    private void InitializeSyntaxLanguage()
    {
        var gplLanguage = new GplSyntaxLanguage(languageService)
        {
            VariableHover = Data.VariableHover
        };

        gplLanguage.RegisterService(new DebuggingPointerInputEventSink());

        editor.Document.Language = gplLanguage;
        // The symbol bar, including the zoom buttons inside it, is hidden when the language offers
        // no navigable symbol provider.
        symbolSelectorBorder.Visibility = editor.Document.Language.GetNavigableSymbolProvider() != null
            ? Visibility.Visible
            : Visibility.Collapsed;
        symbolSelector.AreMemberSymbolsSupported = true;
    }

    private void InitializeProjectLinks()
    {
        // The handler is attached before Register, so any ProjectUpdated raised during
        // registration reaches this window.
        projectCompilationHelper.ProjectUpdated += ProjectCompilationHelper_ProjectUpdated;
        projectCompilationHelper.Register(Data.Project);
    }

    private void UpdateBreakpoints(Breakpoint[] breakpoints)
    {
        // Do not update if no breakpoints are going into a breakpoint configuration
        var document = editor.Document;
        // When both the editor and the update have no breakpoints, the clear and rebuild are
        // skipped.
        if (document.IndicatorManager.Breakpoints.Count == 0 && breakpoints.Length == 0)
            return;

        // Remove existing breakpoint indicators
        document.IndicatorManager.Breakpoints.Clear();

        // Add every breakpoint from the data context
        foreach (var breakpoint in breakpoints)
        {
            // Add the breakpoint
            SetBreakpoint(breakpoint.FileLine - 1);
        }
    }

    private void ReIndexBreakpoints()
    {
        var snapshot = editor.ActiveView.CurrentSnapshot;
        var breakpoints = editor.Document.IndicatorManager.Breakpoints.GetInstances();
        var lines = new List<int>();

        foreach (var breakpointPair in breakpoints)
        {
            var range = breakpointPair.VersionRange.Translate(snapshot);
            lines.Add(range.StartLine.Index + 1);
        }

        Data.ReIndexBreakpoints(lines.ToArray());
    }

    private void UpdateActiveLine(int lineNumber)
    {
        // Clearing comes before the negative check, so a negative line number removes the marker
        // without placing a new one.
        var document = editor.Document;

        // Remove the active line indicator
        document.IndicatorManager.CurrentStatement.Clear();

        // Discard further update activity, no active line
        if (lineNumber < 1 || lineNumber > editor.ActiveView.CurrentSnapshot.Lines.Count)
            return;

        // Show the active line in this document, but only if we are positive.
        var statementRange = new TextSnapshotRange(editor.ActiveView.CurrentSnapshot, editor.ActiveView.CurrentSnapshot.Lines[lineNumber - 1].StartOffset);
        // The marker is a zero-length range at the start of the 1-based lineNumber, taken from the
        // current snapshot.
        document.IndicatorManager.CurrentStatement.SetInstance(statementRange);

        // Scroll to the current line, do not scroll to the selection, but keep it
        SelectLine(lineNumber, false);
    }

    /// <summary>
    /// Updates the document coloring to now be more "readonly" oriented when the project is actively running.
    /// </summary>
    /// <remarks>
    /// Longer term if we can do live updating (Compile indicates errors and recompiles to the running process), maybe
    /// for debuggable projects we should allow the changes? Or maybe we one day compile in the IDE while editing and
    /// build/run only through that project in hand thereafter? We don't know yet.
    /// </remarks>
    private void UpdateProjectRunning(bool isRunning)
    {
        // While a project runs, the editor and its margins turn light gray. When it stops, the
        // background captured at construction is restored.
        if (isRunning)
        {
            editor.Background = readOnlyBrush;
            editor.LineNumberMarginBackground = readOnlyBrush;
            editor.SelectionMarginBackground = readOnlyBrush;
            editor.OutliningMarginBackground = readOnlyBrush;
        }
        else
        {
            editor.Background = defaultBrush;
            editor.LineNumberMarginBackground = defaultBrush;
            editor.SelectionMarginBackground = defaultBrush;
            editor.OutliningMarginBackground = defaultBrush;
        }
    }

    /// <summary>
    /// Called when the filename has been changed on the backend and we need to swap files to the appropriate source
    /// </summary>
    private void UpdateFileName()
    {
        // Update the document file name
        var fileName = gplProgramFileManager.GetCacheFileName(Data.Project, Data.File);
        // The document now points at the cache file for the renamed file. Setting the pending flag
        // as well as queueing the parse makes the next user interface update refresh errors and
        // project data, even if the parse data event does not fire.
        editor.Document.FileName = fileName;

        // Queue a reparse
        hasPendingParseData = true;
        editor.Document.QueueParseRequest();
    }

    private void InitializeBreakpoints()
    {
        UpdateBreakpoints(Data.Breakpoints);
    }

    private void InitializeActiveLine()
    {
        UpdateActiveLine(Data.ActiveLineNumber);
    }

    private void InitializeRunStatus()
    {
        UpdateProjectRunning(Data.IsProjectRunning);
    }

    private void SetBreakpoint(int lineNumber)
    {
        var snapshot = editor.ActiveView.CurrentSnapshot;
        if (lineNumber < 0 || lineNumber >= snapshot.Lines.Count)
            return;

        var range = new TextSnapshotRange(snapshot, snapshot.Lines[lineNumber].StartOffset);
        var document = editor.Document;
        // Toggle adds a breakpoint on a line without one and removes it from a line that has one.
        // Callers must clear first, and a line listed twice ends up without a breakpoint.
        document.IndicatorManager.Breakpoints.Toggle(range, new BreakpointIndicatorTag() { IsEnabled = true });
    }

    /// <summary>
    /// The file stays modified while the editor reports changes, or while it was already modified
    /// when this window loaded its text. Undoing every edit therefore does not hide a save that was
    /// pending before.
    /// </summary>
    private void OnEditorDocumentIsModifiedChanged(object sender, RoutedEventArgs e)
    {
        // Modifications of file means that it is modified, or its initial state was awaiting save before we touched it.
        Data.File.IsModified = editor.Document.IsModified || initialCacheModificationStatus;
    }

    private void OnEditorDocumentParseDataChanged(object sender, RoutedEventArgs e)
    {
        // Indicate that we need to update syntax errors
        hasPendingParseData = true;
    }

    private void OnEditorUserInterfaceUpdate(object sender, RoutedEventArgs e)
    {
        // Check for completion errors when we are marked for some.
        if (hasPendingParseData)
        {
            // Cleared before the work so that the next parse sets it again. When parse data is
            // absent or is not LL parse data, an empty list is sent, which clears the previous
            // errors.
            hasPendingParseData = false;

            // Update our error list
            var parseData = editor.Document.ParseData as ILLParseData;
            var parseErrors = parseData?.Errors ?? Array.Empty<ActiproSoftware.Text.Parsing.IParseError>();
            Data.UpdateCompilationErrors(parseErrors);

            // Update the project file parsing data for a snapshot of this file (update any in-memory projects)
            if (parseData?.Ast is CompilationUnit unit)
            {
                projectCompilationHelper.Update(Data.Project, Data.File, unit, parseData.Snapshot);
            }

            // When we are working on an in memory project, we need to monitor breakpoint changes
            // by including them when we reparse things; the line number mapping may have changed.
            if (Data.IsInMemory && !Data.IsProjectRunning)
            {
                // Breakpoint lines are re-read from their tracked ranges only for in-memory
                // projects that are not running. While a project runs, Data keeps its breakpoint
                // lines unchanged.
                ReIndexBreakpoints();
            }
        }

        // Runs on every user interface update, not only after a parse. It copies the whole
        // snapshot each time without marking the file modified.
        CacheDocumentLines(false);
    }

    private void OnViewSelectionChanged(object sender, EditorViewSelectionEventArgs e)
    {
        var selection = editor.ActiveView.Selection;
        var offset = selection.StartOffset;
        var line = selection.StartPosition.Line;

        // Change the data context to tell others of our position (can be used for caret positions)
        Data.SetDocumentPosition(offset, line);
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Figure out if we are shift pressed
        var isShiftPressed = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        var isControlPressed = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

        // Step over (F10)
        if (e.KeyboardDevice.IsKeyDown(Key.F10))
        {
            Data.StepOver();
            e.Handled = true;
        }
        // Step into (F11)
        if (e.KeyboardDevice.IsKeyDown(Key.F11) && !isShiftPressed)
        {
            Data.StepInto();
            e.Handled = true;
        }
        // Step out (Shift + F11)
        if (e.KeyboardDevice.IsKeyDown(Key.F11) && isShiftPressed)
        {
            Data.StepOut();
            e.Handled = true;
        }
        // Resume executions (F5)
        if (e.KeyboardDevice.IsKeyDown(Key.F5))
        {
            Data.ResumeExecution();
            e.Handled = true;
        }
        // Breakpoints (F9)
        if (e.KeyboardDevice.IsKeyDown(Key.F9))
        {
            var selection = editor.ActiveView.Selection;
            var lineNumber = selection.StartPosition.Line;
            // The selection line is zero-based, while ToggleBreakpoint takes a 1-based line.
            Data.ToggleBreakpoint(lineNumber + 1);
            e.Handled = true;
        }
        // Go to definition (Control + G)
        if (e.KeyboardDevice.IsKeyDown(Key.G) && isControlPressed && !isShiftPressed)
        {
            // Context is first set at the caret, as for a context menu, so ReferenceGotoCommand
            // acts on the symbol there.
            Data.ContextMenuOpening(editor.ActiveView, editor.ActiveView.Selection.StartOffset);
            if (Data.ReferenceGotoCommand.CanExecute(null))
            {
                Data.ReferenceGotoCommand.Execute(null);
            }

            e.Handled = true;
        }
        // Search for (Control + Shift + F)
        if (isControlPressed && isShiftPressed && e.KeyboardDevice.IsKeyDown(Key.F))
        {
            // Handled is left false, so after the find text is set the key still reaches other
            // handlers.
            string selectedText = editor.ActiveView.SelectedText;
            if (!string.IsNullOrEmpty(selectedText))
            {
                Data.UpdateFindText(selectedText);
            }
        }
        // Syntax help (F1)
        if (e.KeyboardDevice.IsKeyDown(Key.F1))
        {
            // Show help for the position.
            var snapshot = editor.Document.CurrentSnapshot;
            var offset = editor.ActiveView.Selection.StartOffset;
            var snapshotOffset = new TextSnapshotOffset(snapshot, offset);

            // Attempt to resolve the help keyword and display the help page is possible.
            var helpResolver = editor.Document.Language.GetService<GplHelpResolverService>();
            if (helpResolver != null &&
                helpResolver.ResolveToHelp(editor.ActiveView, snapshotOffset, out var target))
            {
                // Marked handled only when a help target resolves; otherwise F1 passes on.
                helpService.ShowKeywordHelp(target);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Caches the document to the working copy when modified to keep syntax colorization up to date as we type.
    /// </summary>
    private void CacheDocumentLines(bool markModified)
    {
        // Build a set of lines to update in the file manager
        var lines = new List<string>();

        // Obtain the working viewing content snapshot when it exists
        var snapshot = editor.Document.CurrentSnapshot;
        var count = snapshot.Lines.Count;

        // Capture all valid lines into the set of lines for the working version of the file
        for (var i = 0; i < count; i++)
        {
            var line = snapshot.Lines[i];
            lines.Add(line.Text);
        }

        // Update the working lines of the file to the cache so we can perform intellisense help references to them
        // and allow for syntax coloring and recognition as we type.
        gplProgramFileManager.UpdateWorkingLines(Data.Project, Data.File, lines.ToArray(), markModified);
    }

    private void OnProjectCompilationHelperUpdated(GplProject project)
    {
        // Updates for other projects are ignored.
        if (project != Data.Project)
            return;

        // Update the assembly for the new types we got during this process
        var language = editor.Document.Language;
        var assembly = language?.GetProjectAssembly();
        if (assembly != null)
        {
            // Update all the other sources that are not this file (which is authoritative and reflects working data)
            var parseData = projectCompilationHelper.GetParseData(Data.Project);
            if (parseData != null)
            {
                // Every source entry whose key does not contain this window's file name is
                // dropped. The other project files are then re-added under their cache file names,
                // so this file's own entry from the working document is kept.
                foreach (var sourceFileToRemove in assembly.SourceFiles.Where(sf => !sf.Key.Contains(Data.FileName)).ToArray())
                {
                    assembly.SourceFiles.Remove(sourceFileToRemove.Key);
                }

                foreach (var file in Data.Project.Files)
                {
                    if (file != Data.File)
                    {
                        var information = parseData.GetParseData(file);
                        // Files without parse output are left out of the assembly.
                        if (information?.Output != null)
                        {
                            var fileName = gplProgramFileManager.GetCacheFileName(Data.Project, information.File);
                            assembly.SourceFiles.Add(fileName, information.Output);
                        }
                    }
                }
            }
        }
    }

    private void ProjectCompilationHelper_ProjectUpdated(GplProject project)
    {
        // Pass the completion event to the window main dispatcher to be handled in a safe and predictable manner
        Action action = () => OnProjectCompilationHelperUpdated(project);
        // The handler runs later on this window's dispatcher, which owns the editor.
        Dispatcher.SafeBeginInvoke(action);
    }

    private void GplProgramFileManager_FileUpdated(GplProject project, GplFile file)
    {
        // Pass the completion event to the UI thread and allow it to go to completion so we finish expected actions
        // this is most useful when the file is behind on edits while it is being asynchronously loaded on another
        // thread.
        Action action = () =>
        {
            // Updates for other files are ignored. A matching update reloads the cache file into
            // the editor if that file exists.
            if (Data.Project != project || Data.File != file)
                return;

            // Handle the needed load events to bring back the new values
            InitializeDocumentText();
        };
        Dispatcher.SafeBeginInvoke(action, true);
    }

    private void OnViewContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
    {
        Data.ContextMenuOpening(editor.ActiveView, editor.ActiveView.Selection.StartOffset);
    }

    /// <summary>
    /// Allows the insertion of text from "Statement Tree" via Drag and Drop to generate code snippets with the targeted data
    /// </summary>
    private void OnPasteDragDrop(object sender, PasteDragDropEventArgs e)
    {
        // Drags without the "StatementDefinitionDrag" format are left to the editor's default
        // handling.
        if (e.DragEventArgs == null || !e.DragEventArgs.Data.GetDataPresent("StatementDefinitionDrag")) return;

        // Set for both drag-over and drop, so the drop is shown as allowed.
        e.DragEventArgs.Effects = e.DragEventArgs.AllowedEffects;
        if (e.Action == PasteDragDropAction.DragDrop)
        {
            // Receive the data from the drag handler (statement name only)
            var statementIdentifier = e.DragEventArgs.Data.GetData("StatementDefinitionDrag")?.ToString();
            if (!string.IsNullOrEmpty(statementIdentifier))
            {
                var editorPoint = e.DragEventArgs.GetPosition(editor);
                // The insertion offset is fixed at drop time. It is used when the generated text
                // arrives through AfterOperationCompleted, which is dispatched to the
                // application's UI thread.
                var result = editor.HitTest(editorPoint);
                if (result != null)
                {
                    // Update method
                    Action<string> updateAction = text =>
                    {
                        PasteLines(result.Offset, text);
                    };

                    // Build our defaults for the insertion context with our callback in case we want to do this asynchronously
                    var args = new GenerateCodeFromStatementArguments()
                    {
                        StatementIdentifier = statementIdentifier,
                        Project = Data.Project,
                        File = Data.File,
                        AfterOperationCompleted = text =>
                            Application.Current.Dispatcher.SafeBeginInvoke(() => updateAction(text))
                    };

                    // Handle the command for the generation
                    Data.GenerateCodeFromStatementCommand.Execute(args);
                }
            }
        }
    }

    /// <summary>
    /// Inserts the specified text and formats it to the document at the desired text offset
    /// </summary>
    private void PasteLines(int offset, string text)
    {
        // Allow the insertion at the desired offset
        editor.Document.InsertText(TextChangeTypes.Paste, offset, text);

        // Enact a formatting on the text body to make it look good
        editor.ActiveView.Selection.StartOffset = offset;
        // The selection covers exactly the inserted text, so FormatSelection formats only that
        // text. Text of 35 characters at offset 120 selects 120 to 155.
        editor.ActiveView.Selection.EndOffset = offset + text.Length;
        EditorCommands.FormatSelection.Execute(editor.ActiveView);
    }

    /// <summary>
    /// Handles updates after any re-layout pass completed
    /// </summary>
    private void ActiveView_TextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e)
    {
        // Fires on every layout pass, including zoom changes from the buttons or other editor
        // input. The setting is written only when the level has actually changed.
        if (lastZoomLevel != editor.ZoomLevel)
        {
            lastZoomLevel = editor.ZoomLevel;
            settingsService.UpdateSetting(GplEditorDefaultZoom, lastZoomLevel);
        }
    }

    private void ZoomLevelGrowButton_Click(object sender, RoutedEventArgs e)
    {
        editor.ZoomLevel += editor.ZoomLevelIncrement;
    }

    private void ZoomLevelShrinkButton_Click(object sender, RoutedEventArgs e)
    {
        editor.ZoomLevel -= editor.ZoomLevelIncrement;
    }

    /// <summary>
    /// Binds the keyboard/mouse shortcuts which enable context actions within the Gpl Editor, these are just like the Visual Studio actions in many circumstances.
    /// </summary>
    private void InitializeGestures()
    {
        // Map the editor commands for comment and uncomment.
        editor.InputBindings.Add(new KeyBinding(EditorCommands.CommentLines, new KeyChordGesture(ModifierKeys.Control, Key.K, Key.C)));
        editor.InputBindings.Add(new KeyBinding(EditorCommands.UncommentLines, new KeyChordGesture(ModifierKeys.Control, Key.K, Key.U)));

        // Ctrl+Alt+S formats the selection and Ctrl+Alt+P the whole document, alongside the Ctrl+K
        // chords for commenting above.
        editor.InputBindings.Add(new KeyBinding(EditorCommands.FormatSelection, new KeyGesture(Key.S, ModifierKeys.Alt | ModifierKeys.Control)));
        editor.InputBindings.Add(new KeyBinding(EditorCommands.FormatDocument, new KeyGesture(Key.P, ModifierKeys.Alt | ModifierKeys.Control)));
    }

    private void OnResetOutlining_Click(object sender, RoutedEventArgs e)
    {
        editor.Document.OutliningManager.ApplyDefaultOutliningExpansion();
    }
}
