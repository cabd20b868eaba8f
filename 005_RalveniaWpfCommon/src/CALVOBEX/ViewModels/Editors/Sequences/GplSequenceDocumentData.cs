/*
 * Backs the editor for one sequence file by holding the state-machine view model, the validation
 * error list, the editor commands and an in-sync flag that tells whether the generated program
 * matches the sequence. The constructor takes a reference on the file in SequenceDataManager,
 * builds the States view model on that sequence, and starts a background loop that compares the
 * sequence with its program, polls execution state and resolves the running stack. Results from
 * the file monitor, the loop and the stack resolver are handed to BeginInvoke before they touch
 * view state. Dispose releases the file reference, stops the monitors and disposes States.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Ralvenia.Common.Code;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.StatementDefaults;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    public class GplSequenceDocumentData : GplDocumentData
    {
        #region Fields

        private readonly ILogSource logSource;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IStatementRegistry statementRegistry;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly Action<GplProject, GplFile, int> openLineNumberHandler;
        /// <summary>
        /// OnGenerate invokes this command with GenerateSequenceArguments; the command itself comes
        /// from the owner.
        /// </summary>
        private readonly ICommand generateSequenceCommand;
        private readonly ExecutionManager executionManager;

        private readonly BackgroundMonitor backgroundMonitor;
        private readonly SequenceGplFileMonitor sequenceGplFileMonitor;
        private readonly SequenceStackResolver sequenceStackResolver;

        private ValidationError selectedError;
        /// <summary>
        /// isInSync holds the last comparison result; checkProgramIsInSync is a request flag set by
        /// PerformDifferenceCheck and cleared by the next background pass.
        /// </summary>
        private bool isInSync;
        private bool checkProgramIsInSync;
        private bool showSequenceEditor;
        #endregion

        #region Properties

        public ILogSource LogSource => logSource;
        public Action PerformAutoLayout { get; set; }
        public Action PerformZoomToFit { get; set; }
        /// <summary>
        /// Looked up from SequenceDataManager on every read, after InitializeSequenceHandles has
        /// referenced the file.
        /// </summary>
        public GplSequence Sequence => sequenceDataManager.GetSequence(Project, File);

        public bool ShowSequenceEditor
        {
            get => showSequenceEditor;
            set
            {
                // ShowStateMachine is the inverse of the same flag, so its change is raised
                // together with this one to keep both bindings current.
                if (UpdateValue(value, ref showSequenceEditor, nameof(ShowSequenceEditor)))
                {
                    OnPropertyChanged(nameof(ShowStateMachine));
                }
            }
        }

        public bool ShowStateMachine
        {
            get => !ShowSequenceEditor;
            set => ShowSequenceEditor = !value;
        }

        public StateViewModel States { get; private set; }

        public ExtendedObservableCollection<ValidationError> Errors { get; set; }

        public ValidationError SelectedError
        {
            get => selectedError;
            set
            {
                // The selection enables or disables NavigateErrorCommand, so command states are
                // refreshed.
                if (UpdateValue(value, ref selectedError, nameof(SelectedError)))
                {
                    UpdateCommandStates();
                }
            }
        }

        public bool SequenceHasErrors => Errors.Count > 0;

        public bool IsInSync
        {
            get => isInSync;
            set
            {
                // Sync gates GenerateCommand (enabled only when out of sync) and
                // NavigateToStateCodeCommand (enabled only when in sync), so both are requeried.
                if (UpdateValue(value, ref isInSync, nameof(IsInSync)))
                {
                    UpdateCommandStates();
                }
            }
        }

        public DelegateCommand NavigateErrorCommand { get; private set; }
        public DelegateCommand GenerateCommand { get; private set; }
        public DelegateCommand AutoLayoutCommand { get; private set; }
        public DelegateCommand ZoomToFitCommand { get; private set; }
        public DelegateCommand NavigateToStateCodeCommand { get; private set; }
        public DelegateCommand ShowSequenceEditorCommand { get; private set; }
        public DelegateCommand ShowStateMachineCommand { get; private set; }

        public StatementDefinitionBase[] AvailableStatementTypes => statementRegistry.Statements;

        #endregion

        #region Construction
        
        public GplSequenceDocumentData(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IProjectCompilationHelper projectCompilationHelper, IGplNameService gplNameService, IStatementRegistry statementRegistry,
            IStatementDefaultService statementDefaultService, SequenceDataManager sequenceDataManager,
            IClipboardService clipboardService, ExecutionManager executionManager, GplProject project, GplFile file,
            CurrentFindResults findResults, ExecutionState executionState, Action<GplProject, GplFile, int> openLineNumberHandler,
            ICommand generateSequenceCommand, ControllerHelper controllerHelper)
            : base(project, file, findResults, executionState)
        {
            logSource = logService.GetLogSource(nameof(GplSequenceDocumentData));

            this.calvoBexPromptService = calvoBexPromptService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.statementRegistry = statementRegistry;
            this.sequenceDataManager = sequenceDataManager;

            this.openLineNumberHandler = openLineNumberHandler;
            this.generateSequenceCommand = generateSequenceCommand;
            this.executionManager = executionManager;

            Errors = new ExtendedObservableCollection<ValidationError>();

            // The file is referenced before the Sequence property is first read for States below;
            // Dispose releases it.
            InitializeSequenceHandles();

            States = new StateViewModel(languageService, logService, gplNameService, calvoBexPromptService, statementRegistry, statementDefaultService,
                clipboardService, controllerHelper, executionState, Project, Sequence,
                () => IsProjectRunning, () => IsInSync);

            // Commands are created before UpdateErrorListing, which raises their CanExecuteChanged
            // and would hit null commands otherwise.
            InitializeCommands();
            UpdateErrorListing();
            InitializeProjectLinks();

            sequenceGplFileMonitor = new SequenceGplFileMonitor(statementRegistry, sequenceDataManager, Project, File, Sequence);
            sequenceGplFileMonitor.PerformDifferenceCheck = PerformDifferenceCheck;
            sequenceGplFileMonitor.SequenceUpdated = SequenceUpdated;

            sequenceStackResolver = new SequenceStackResolver(executionManager, project, Sequence);
            // IsInSync starts true; the first difference check below flips it through BeginInvoke
            // if the comparison gives false.
            IsInSync = true;

            // The monitor runs the BackgroundMonitor method as its work; it must exist before
            // PerformDifferenceCheck, which calls its Refresh.
            backgroundMonitor = new BackgroundMonitor(logService, BackgroundMonitor);
            backgroundMonitor.Start();
            PerformDifferenceCheck();

            // Runs after the file monitor exists because it reads its GplFileName.
            InitializeRuntimeState();

            statementRegistry.PropertyChanged += StatementRegistry_PropertyChanged;
            sequenceStackResolver.PropertyChanged += SequenceStackResolver_PropertyChanged;
            States.PropertyChanged += States_PropertyChanged;
        }
        #endregion

        #region Public Methods
        
        public void SaveToCache()
        {
            sequenceDataManager.SaveFile(Project, File);
        }
        #endregion

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            // Pairs with the ReferenceFile call made during construction.
            sequenceDataManager.DereferenceFile(Project, File);

            statementRegistry.PropertyChanged -= StatementRegistry_PropertyChanged;

            sequenceGplFileMonitor.Dispose();
            backgroundMonitor.Stop();
            States.Dispose();

            base.Dispose(disposing);
        }
        #endregion
        
        #region Update Handlers

        protected override void OnProjectRunStateChange()
        {
            // RuntimeInformation is cleared only when the project is no longer running; a change
            // into the running state leaves it as is.
            if (IsProjectNotRunning)
            {
                States.RuntimeInformation.Clear();
            }
        }
        #endregion

        #region Private Methods

        private void InitializeSequenceHandles()
        {
            sequenceDataManager.ReferenceFile(Project, File);
        }

        private void InitializeProjectLinks()
        {
            projectCompilationHelper.Register(Project);
        }

        private void InitializeCommands()
        {
            NavigateErrorCommand = new DelegateCommand(OnNavigateError, CanNavigateError);
            GenerateCommand = new DelegateCommand(OnGenerate, CanGenerate);
            // Auto layout is enabled only while the project is not running; both layout commands
            // call the delegates the view assigns to PerformAutoLayout and PerformZoomToFit.
            AutoLayoutCommand = new DelegateCommand(() => PerformAutoLayout(), () => IsProjectNotRunning);
            ZoomToFitCommand = new DelegateCommand(() => PerformZoomToFit());
            NavigateToStateCodeCommand = new DelegateCommand(OnNavigateToStateCode, CanNavigateToStateCode);

            ShowSequenceEditorCommand = new DelegateCommand(() =>
            {
                ShowSequenceEditor = true;
            },
                () => States.IsStateSelected);
            
            ShowStateMachineCommand = new DelegateCommand(() =>
            {
                ShowStateMachine = true;
            });
        }

        /// <summary>
        /// Refreshes every command and passes the generated GPL file name to States; it is also
        /// rerun on each execution-state change.
        /// </summary>
        private void InitializeRuntimeState()
        {
            UpdateCommandStates();
            States.ExecutionStateChanged(sequenceGplFileMonitor.GplFileName);
        }

        private void UpdateCommandStates()
        {
            NavigateErrorCommand.RaiseCanExecuteChanged();
            GenerateCommand.RaiseCanExecuteChanged();
            AutoLayoutCommand.RaiseCanExecuteChanged();
            ZoomToFitCommand.RaiseCanExecuteChanged();
            NavigateToStateCodeCommand.RaiseCanExecuteChanged();
            ShowSequenceEditorCommand.RaiseCanExecuteChanged();
            ShowStateMachineCommand.RaiseCanExecuteChanged();

            // States keeps its own commands, refreshed in the same pass.
            States.UpdateCommandStates();
        }

        private void UpdateErrorListing()
        {
            // The old error state is read before clearing so a change can be detected: going from
            // 0 to 3 errors raises SequenceHasErrors, going from 2 to 3 does not.
            var hasErrors = SequenceHasErrors;

            Errors.Clear();

            try
            {
                var newErrors = sequenceDataManager.Validate(Project, File);

                Errors.AddRange(newErrors);

                if (hasErrors != SequenceHasErrors)
                {
                    OnPropertyChanged(nameof(SequenceHasErrors));
                }

                UpdateCommandStates();
                States.UpdateErrorDisplay(newErrors);
            }
            catch (Exception ex)
            {
                // If Validate throws, the list stays empty and the exception is only logged;
                // command states and the States error display are not refreshed.
                logSource.Log(ex, "");
            }
        }

        /// <summary>
        /// Returns false with no generated GPL file, when validation reports errors, when
        /// project-level resources are missing or when an exception occurs; otherwise it returns
        /// the CheckForDifferences result, which becomes the new IsInSync value.
        /// </summary>
        private bool UpdateGplRepresentation()
        {
            if (sequenceGplFileMonitor.GplFile == null)
            {
                return false;
            }

            var isEqual = false;
            
            try
            {
                var error = sequenceDataManager.Validate(Project, File);

                if (error.Any() == false && sequenceDataManager.AreProjectLevelResourcesMissing(Project, File) == false)
                {
                    isEqual = sequenceDataManager.CheckForDifferences(Project, File);
                }
            }
            catch (Exception ex)
            {
                logSource.Log(ex, "");
            }

            return isEqual;
        }

        /// <summary>
        /// Raised by the file monitor when the sequence changes; the queued work marks the file
        /// modified, lets States react to the change and rebuilds the error list.
        /// </summary>
        private void SequenceUpdated(PropertyChangedEventArgs e)
        {
            Action action = () =>
            {
                File.IsModified = true;

                States.OnSequenceModified(e);
                
                UpdateErrorListing();
            };

            BeginInvoke(action, true);
        }

        #region Errors

        private bool CanNavigateError()
        {
            return SelectedError != null;
        }

        private void OnNavigateError()
        {
            if (!(SelectedError is StatementValidationError stateError))
            {
                return;
            }

            States.SelectErrorContext(stateError);

            ShowSequenceEditorCommand.Execute();
        }
        #endregion

        #region Generate

        private bool CanGenerate()
        {
            // Generation is offered only for an error-free sequence, with the project stopped and
            // the program out of sync.
            return SequenceHasErrors == false && IsProjectNotRunning && IsInSync == false;
        }

        private void OnGenerate()
        {
            // Checked again here in case the handler runs while errors exist.
            if (SequenceHasErrors)
            {
                return;
            }


            // Breakpoints are copied before generation and restored in AfterGeneration through
            // BeginInvoke, so the set in place at the time of the command is put back on the new
            // code.
            var breakpointInstructions = States.RuntimeInformation.InstructionsWithBreakpoints.ToArray();

            try
            {
                var arguments = new GenerateSequenceArguments(Project, File, Sequence);

                arguments.AfterGeneration = () =>
                {
                    Action action = () =>
                    {
                        States.RuntimeInformation.SetInstructionsBreakpoint(breakpointInstructions);
                    };

                    BeginInvoke(action, true);
                };

                generateSequenceCommand.Execute(arguments);
            }
            catch (Exception ex)
            {
                logSource.Log(ex, "");
            }
        }
        #endregion

        #region State Actions

        private bool CanNavigateToStateCode()
        {
            return isInSync && States.SelectedState != null;
        }

        private void OnNavigateToStateCode()
        {
            if (!isInSync)
            {
                return;
            }

            var seqState = States.SelectedState?.Handle;
            // The program file is matched by base name against the sequence name, ignoring case,
            // and must be of code kind: the generated <name>.gpl.
            var controlFile = Project.ProjectFiles.FirstOrDefault(p => string.Compare(p.BaseName, Sequence.Name, true) == 0 && p.Kind == GplFileType.Code);

            if (seqState == null || controlFile == null)
            {
                return;
            }

            // A sequence without a segment map yields an empty array, so the lookup below finds
            // nothing and the method returns.
            var item = Sequence?.SegmentMap?.SegmentStates ?? new GplSegmentState[0];
            // The selected state is matched to a segment state by exact, case-sensitive name, and
            // that segment's StartLineNumber is the line opened in the code file.
            var state = item.FirstOrDefault(s => s.Name == seqState.Name);

            if (state == null)
            {
                return;
            }

            var lineStart = state.StartLineNumber;
            
            openLineNumberHandler(Project, controlFile, lineStart);
        }
        #endregion

        #region Difference and Background

        /// <summary>
        /// Only sets a request flag and wakes the background loop; the comparison runs there, so
        /// several requests before one pass result in a single check.
        /// </summary>
        private void PerformDifferenceCheck()
        {
            checkProgramIsInSync = true;
            backgroundMonitor.Refresh();
        }
        
        /// <summary>
        /// Work done by backgroundMonitor on each pass: the pending difference check, polling
        /// execution state for this file's GPL name, then resolving the sequence stack while the
        /// project runs or clearing it when stopped.
        /// </summary>
        private void BackgroundMonitor()
        {
            MonitorForDifferences();
            States.RuntimeInformation.PollExecutionState(IsProjectRunning, sequenceGplFileMonitor.GplFileName, executionManager.ExecutionState);
            
            if (IsProjectRunning)
            {
                sequenceStackResolver.Resolve();
            }
            else
            {
                sequenceStackResolver.Clear();
            }
        }

        private void MonitorForDifferences()
        {
            if (checkProgramIsInSync == false)
            {
                return;
            }

            // The flag is cleared before the comparison, so a request made during it triggers
            // another check on the next pass.
            checkProgramIsInSync = false;

            var isEqual = UpdateGplRepresentation();

            // IsInSync is written through BeginInvoke only when the result differs, so unchanged
            // passes queue nothing.
            if (IsInSync != isEqual)
            {
                Action action = () => IsInSync = isEqual;
                BeginInvoke(action, true);
            }
        }
        #endregion
        
        private void UpdateActiveStatementLines(StatementInstance[] statements)
        {
            States.UpdateActiveStatementLines(statements);
        }
        
        #endregion

        #region Event Handlers

        private void StatementRegistry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AvailableStatementTypes));
        }
        
        private void SequenceStackResolver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SequenceStackResolver.ActiveStatementInstances))
            {
                // Instances are copied before queuing so the queued update uses the values from
                // this event.
                var statements = sequenceStackResolver.ActiveStatementInstances.ToArray();

                Action action = () => UpdateActiveStatementLines(statements);

                BeginInvoke(action, true);
            }
        }

        private void States_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(States.SelectedStatementInstance) || e.PropertyName == nameof(States.SelectedState))
            {
                // IndexOf returns -1 for a null or unlisted selection; both indices go to
                // SetDocumentPosition, and the view-switch commands are requeried since one
                // depends on a selected state.
                var instanceIndex = States.AvailableStates.IndexOf(States.SelectedState);
                var statementIndex = States.StatementInstances.IndexOf(States.SelectedStatementInstance);
                
                SetDocumentPosition(instanceIndex, statementIndex);

                ShowSequenceEditorCommand.RaiseCanExecuteChanged();
                ShowStateMachineCommand.RaiseCanExecuteChanged();
            }
        }

        protected override void OnExecutionStatePropertyChanged(PropertyChangedEventArgs e)
        {
            // Any execution-state property change reruns the runtime initialization, refreshing
            // command states and the States execution view.
            InitializeRuntimeState();
        }

        #endregion
    }
}
