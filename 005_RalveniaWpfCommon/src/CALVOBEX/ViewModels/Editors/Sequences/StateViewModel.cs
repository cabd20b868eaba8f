/*
 * Drives the editor for one sequence: it lists the sequence's states and shows the statement lines
 * and user transitions of the selected state, with commands to edit them. Selecting a state
 * rebuilds the line and transition collections from that state's handle, then reapplies error
 * flags and command availability. Statement and transition edits are applied both to the model
 * handle and to the matching observable collection at the same index, so the two stay aligned.
 * Add, copy and delete of states change only the sequence; the state list catches up in
 * InitializeStates when OnSequenceModified reports a States change. Runtime changes are deferred
 * through BeginInvoke to refresh the running or paused markers and the breakpoints, and most
 * editing commands are disabled while execution is running.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using Ralvenia.Common.Code;
	using Ralvenia.Common.Code.DataTypes.Interpreter;
	using Ralvenia.Common.Code.DataTypes.Sequence;
	using Ralvenia.Common.Code.DataTypes.Sequence.States;
	using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
	using Ralvenia.Common.Code.Statements.Definition;
	using Ralvenia.Common.Code.Statements.Definition.Inputs;
	using Ralvenia.Common.Code.Statements.Instances;
	using Ralvenia.Common.Code.Statements.Registry;
	using Ralvenia.Common.Code.Statements.Standard.Conditionals;
	using Ralvenia.Common.Communication.Controllers;
	using Ralvenia.Common.Communication.Managers.Projects;
	using Ralvenia.Common.Core;
	using Ralvenia.Common.Core.Language;
	using Ralvenia.Common.Core.Logging;
	using Ralvenia.Common.Core.Naming;
	using Ralvenia.Common.Core.Serialization;
	using Ralvenia.Common.Core.Util;
	using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
	using Ralvenia.Wpf.Common.Resources.Helpers;
	using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
	using Ralvenia.Wpf.Common.Resources.Services.Prompt;
	using Ralvenia.Wpf.Common.Resources.Services.StatementDefaults;
	using SortDescription = System.ComponentModel.SortDescription;

	public class StateViewModel : ViewModelBase
	{
		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly IGplNameService gplNameService;
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly IStatementRegistry statementRegistry;
		private readonly IStatementDefaultService statementDefaultService;
		private readonly IClipboardService clipboardService;
		private readonly GplProject project;
		private readonly GplSequence sequence;
		/// <summary>
		/// Reports whether execution is running; IsRunning treats a null reader as not running.
		/// </summary>
		private readonly Func<bool> executionStateReader;
		/// <summary>
		/// Statement errors from the last UpdateErrorDisplay call, covering every state; they are
		/// filtered down to the selected state whenever the display is refreshed.
		/// </summary>
		private readonly List<StatementValidationError> validationErrors;
		private readonly SequenceRuntimeInformation runtimeInformation;
		private SequenceStateItem selectedState;
		private StatementInstanceItem selectedStatementInstance;
		private UserTransitionItem selectedUserTransition;
		private bool showTransitions;

		public StateViewModel(
			ILanguageService languageService,
			ILogService logService,
			IGplNameService gplNameService,
			IGDSPromptService calvoBexPromptService,
			IStatementRegistry statementRegistry,
			IStatementDefaultService statementDefaultService,
			IClipboardService clipboardService,
			ControllerHelper controllerHelper,
			ExecutionState executionState,
			GplProject project,
			GplSequence sequence,
			Func<bool> executionStateReader,
			Func<bool> isInSyncChecker)
			: base(languageService, logService)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.gplNameService = gplNameService;
			this.calvoBexPromptService = calvoBexPromptService;
			this.statementRegistry = statementRegistry;
			this.statementDefaultService = statementDefaultService;
			this.clipboardService = clipboardService;
			this.project = project;
			this.sequence = sequence;
			this.executionStateReader = executionStateReader;

			// The collections are created before InitializeCommands, because the move commands are
			// handed these collection instances.
			this.AvailableStates = new ExtendedObservableCollection<SequenceStateItem>();
			this.StatementInstances = new ExtendedObservableCollection<StatementInstanceItem>();
			this.SelectedStatementInstances = new ExtendedObservableCollection<StatementInstanceItem>();
			this.UserTransitions = new ExtendedObservableCollection<UserTransitionItem>();
			this.validationErrors = new List<StatementValidationError>();

			this.runtimeInformation = new SequenceRuntimeInformation(
				this.languageService,
				this.logService,
				gplNameService,
				this.project,
				this.sequence,
				controllerHelper,
				executionState,
				isInSyncChecker);

			// Changes in the multi-selection refresh the error flags and command availability.
			this.SelectedStatementInstances.CollectionChanged += this.SelectedStatementInstances_CollectionChanged;
			this.RuntimeInformation.PropertyChanged += this.RuntimeInformation_PropertyChanged;

			// The clipboard service is injected, unlike the collections and the runtime
			// information created here; its handler is detached in Dispose.
			this.clipboardService.PropertyChanged += this.ClipboardService_PropertyChanged;

			this.InitializeStates();
			// Commands must exist before SelectedState is assigned, because its setter calls
			// UpdateCommandStates, which touches each command.
			this.InitializeCommands();

			// Initialize the selected state.
			this.SelectedState = this.AvailableStates.FirstOrDefault();
		}

		public ExtendedObservableCollection<SequenceStateItem> AvailableStates { get; private set; }
		public SequenceStateItem SelectedState
		{
			get => this.selectedState;
			set
			{
				// Runs only on a real change; the lines are rebuilt before the error display
				// because that display walks StatementInstances.
				if (this.UpdateValue(value, ref this.selectedState, nameof(this.SelectedState)))
				{
					this.OnPropertyChanged(nameof(this.IsStateSelected));
					this.InitializeStatementLines();
					this.InitializeUserTransitions();
					this.UpdateCurrentStateErrorDisplay();
					this.UpdateCommandStates();
				}
			}
		}

		public SequenceRuntimeInformation RuntimeInformation => this.runtimeInformation;

		public bool IsStateSelected => (this.SelectedState != null);
		/// <summary>
		/// Mirrors SelectedState.Handle.Instructions item by item, so a list index is also an index
		/// into the model's instructions.
		/// </summary>
		public ExtendedObservableCollection<StatementInstanceItem> StatementInstances { get; set; }
		public StatementInstanceItem SelectedStatementInstance
		{
			get => this.selectedStatementInstance;
			set
			{
				// A single current line, kept apart from the multi-selection; the move commands
				// and paste position use it.
				if (this.UpdateValue(value, ref this.selectedStatementInstance, nameof(this.SelectedStatementInstance)))
				{
					this.UpdateCurrentStateErrorDisplay();
					this.UpdateCommandStates();
				}
			}
		}
		public ExtendedObservableCollection<StatementInstanceItem> SelectedStatementInstances { get; private set; }
		public ExtendedObservableCollection<UserTransitionItem> UserTransitions { get; set; }
		public UserTransitionItem SelectedUserTransition
		{
			get => this.selectedUserTransition;
			set
			{
				if (this.UpdateValue(value, ref this.selectedUserTransition, nameof(this.SelectedUserTransition)))
				{
					this.OnPropertyChanged(nameof(this.IsUserTransitionSelected));
					this.UpdateCommandStates();
				}
			}
		}
		public bool IsUserTransitionSelected => (this.SelectedUserTransition != null);

		public DelegateCommand AddStateCommand { get; private set; }
		public DelegateCommand DeleteStateCommand { get; private set; }
		public DelegateCommand CopyStateCommand { get; private set; }
		public DelegateCommand RenameStateCommand { get; private set; }
		public SplitStateCommand SplitStateCommand { get; private set; }
		public DelegateCommand SetInitialStateCommand { get; private set; }
		public DelegateCommand DeleteSelectedStatementCommand { get; private set; }
		public DelegateCommand CopySelectedStatementCommand { get; private set; }
		public DelegateCommand PasteSelectedStatementCommand { get; private set; }
		public CollectionMoveItemUpCommand<StatementInstanceItem> MoveUpSelectedStatementCommand { get; private set; }
		public CollectionMoveItemDownCommand<StatementInstanceItem> MoveDownSelectedStatementCommand { get; private set; }
		public DelegateCommand EnableSelectedStatementCommand { get; private set; }
		public DelegateCommand DisableSelectedStatementCommand { get; private set; }
		public DelegateCommand SetBreakpointSelectedStatementCommand { get; private set; }
		public DelegateCommand ClearBreakpointSelectedStatementCommand { get; private set; }

		public bool ShowTransitions
		{
			get => this.showTransitions;
			set
			{
				if (this.UpdateValue(value, ref this.showTransitions, nameof(this.ShowTransitions)))
				{
					// Refreshes the toggle command each time the flag changes.
					this.ToggleTransitionDisplay?.RaiseCanExecuteChanged();
				}
			}
		}
		public DelegateCommand ToggleTransitionDisplay { get; private set; }

		public DelegateCommand AddUserTransitionCommand { get; private set; }
		public DelegateCommand DeleteUserTransitionCommand { get; private set; }
		public DelegateCommand CopyUserTransitionCommand { get; private set; }

		public CollectionMoveItemUpCommand<UserTransitionItem> MoveUpUserTransitionCommand { get; private set; }
		public CollectionMoveItemDownCommand<UserTransitionItem> MoveDownUserTransitionCommand { get; private set; }
		public DelegateCommand EditUserTransitionCommand { get; private set; }

		/// <summary>
		/// Gates most Can... predicates.
		/// </summary>
		private bool IsRunning => this.executionStateReader?.Invoke() ?? false;

		public void ExecutionStateChanged(string destinationGplFile)
		{
			this.UpdateCommandStates();
		}

		public void UpdateActiveStatementLines(StatementInstance[] activeInstances)
		{
			// Sets IsSelected on the lines being executed and clears it on all others; this does
			// not change SelectedStatementInstances.
			foreach (var instance in this.StatementInstances)
			{
				var isRunning = activeInstances.Contains(instance.Instance);
				instance.IsSelected = isRunning;
			}
		}

		public void OnSequenceModified(PropertyChangedEventArgs e)
		{
			// Only a change of the States property triggers a resync of the state list.
			if (e.PropertyName == nameof(GplSequence.States))
			{
				this.InitializeStates();
			}
		}

		public void MoveStatementInstance(int index, string statementInstanceIdentifier)
		{
			var selectedState = this.SelectedState;

			var instance = this.StatementInstances.FirstOrDefault(s => s.Instance.Identifier == statementInstanceIdentifier);
			if (instance == null || selectedState == null)
			{
				return;
			}

			var fromIndex = this.StatementInstances.IndexOf(instance);
			if (fromIndex < index)
			{
				index--;
			}

			if (index == -1)
			{
				index = this.StatementInstances.Count - 1;
			}

			if (fromIndex == index)
			{
				return;
			}

			// The model and the collection are moved with the same indices to keep them aligned.
			selectedState.Handle.MoveStatement(fromIndex, index);
			this.StatementInstances.Move(fromIndex, index);
			this.SelectedStatementInstance = instance;

			this.MoveUpSelectedStatementCommand.RaiseCanExecuteChanged();
			this.MoveDownSelectedStatementCommand.RaiseCanExecuteChanged();
			this.UpdateFormatting();
		}

		public void CreateStatement(int index, string statementIdentifier)
		{
			// Builds the requested statement and, for block-opening statements, the companion
			// statements after it. For example, an If inserted at 2 puts an End at 3, and a Value
			// at 2 gives Case at 3 and End at 4.
			var si = this.CreateStatementInternal(index, statementIdentifier);
			if (si == null)
			{
				/// Something failed, just return.
				return;
			}

			/// When creating certain statements, we automatically create another opening or closing statement
			/// to help the user along.
			if (statementIdentifier == "GPL_If"
				|| statementIdentifier == "GPL_While"
				|| statementIdentifier == "GPL_For")
			{
				// Insert the matching end immediately after.
				var nextIndex = this.StatementInstances.IndexOf(si);
				if (nextIndex >= 0)
				{
					CreateStatementInternal(nextIndex + 1, "GPL_End");
				}
			}

			if (statementIdentifier == "GPL_Value")
			{
				// Insert the Case and End immediately after.
				var nextIndex = this.StatementInstances.IndexOf(si);
				if (nextIndex >= 0)
				{
					// si now points at the Case line so that the End is placed after it. If the
					// Case cannot be created si becomes null, IndexOf returns -1, and no End is
					// added.
					si = CreateStatementInternal(nextIndex + 1, "GPL_Case");
				}

				nextIndex = this.StatementInstances.IndexOf(si);
				if (nextIndex >= 0)
				{
					CreateStatementInternal(nextIndex + 1, "GPL_End");
				}
			}

			this.UpdateFormatting();
		}

		public void SelectErrorContext(StatementValidationError error)
		{
			// States are matched by reference to the error's model state.
			var state = this.AvailableStates.FirstOrDefault(s => s.Handle == error.State);
			if (state == null)
			{
				return;
			}

			// Switching state rebuilds StatementInstances inside the setter, so the lookup below
			// searches the new lines. If the state is already selected, the current lines are
			// searched.
			this.SelectedState = state;

			var instruction = this.StatementInstances.FirstOrDefault(si => si.Instance == error.Instance);
			if (instruction != null)
			{
				this.SelectedStatementInstance = instruction;

				if (error is InputArgumentValidationError argumentError && instruction != null)
				{
					// Picks the argument whose definition is the one the error names; if none
					// matches, the selection becomes null.
					instruction.SelectedInputArgument = instruction.InputArguments.FirstOrDefault(ia => ia.InputArgumentDefinition == argumentError.Argument);
				}
			}
		}

		public void UpdateErrorDisplay(ValidationError[] errors)
		{
			// Replaces the stored errors completely; errors that are not statement errors are
			// ignored.
			this.validationErrors.Clear();

			var relatedErrors = errors.Where(e => e is StatementValidationError).Cast<StatementValidationError>();
			this.validationErrors.AddRange(relatedErrors);

			this.UpdateCurrentStateErrorDisplay();
		}

		public void UpdateCommandStates()
		{
			// Re-queries every command, including the split command, and then the runtime
			// information's own commands.
			this.AddStateCommand.RaiseCanExecuteChanged();
			this.DeleteStateCommand.RaiseCanExecuteChanged();
			this.CopyStateCommand.RaiseCanExecuteChanged();
			this.RenameStateCommand.RaiseCanExecuteChanged();
			this.SplitStateCommand.RaiseCanExecuteChanged();
			this.SetInitialStateCommand.RaiseCanExecuteChanged();

			this.DeleteSelectedStatementCommand.RaiseCanExecuteChanged();
			this.CopySelectedStatementCommand.RaiseCanExecuteChanged();
			this.PasteSelectedStatementCommand.RaiseCanExecuteChanged();
			this.MoveUpSelectedStatementCommand.RaiseCanExecuteChanged();
			this.MoveDownSelectedStatementCommand.RaiseCanExecuteChanged();
			this.EnableSelectedStatementCommand.RaiseCanExecuteChanged();
			this.DisableSelectedStatementCommand.RaiseCanExecuteChanged();
			this.SetBreakpointSelectedStatementCommand.RaiseCanExecuteChanged();
			this.ClearBreakpointSelectedStatementCommand.RaiseCanExecuteChanged();

			this.ToggleTransitionDisplay.RaiseCanExecuteChanged();
			this.AddUserTransitionCommand.RaiseCanExecuteChanged();
			this.DeleteUserTransitionCommand.RaiseCanExecuteChanged();
			this.CopyUserTransitionCommand.RaiseCanExecuteChanged();
			this.MoveUpUserTransitionCommand.RaiseCanExecuteChanged();
			this.MoveDownUserTransitionCommand.RaiseCanExecuteChanged();
			this.EditUserTransitionCommand.RaiseCanExecuteChanged();

			this.RuntimeInformation.UpdateCommandStates();
		}

		protected override void Dispose(bool disposing)
		{
			// Only the injected clipboard service's handler is detached here.
			this.clipboardService.PropertyChanged -= this.ClipboardService_PropertyChanged;

			base.Dispose(disposing);
		}

		private StatementInstanceItem CreateStatementInternal(int index, string statementIdentifier)
		{
			// Returns null when the identifier is not in the registry or no state is selected. A
			// negative index appends; otherwise the line and the model instruction are inserted at
			// the same index.
			var selectedState = this.SelectedState;
			var statement = this.statementRegistry.Statements.FirstOrDefault(s => s.Identifier == statementIdentifier);
			if (statement == null || selectedState == null)
			{
				return null;
			}

			var newInstance = this.statementRegistry.CreateStatement(statement.Identifier);
			// Fills the new instance's project links with defaults before it is wrapped.
			this.statementDefaultService.InitializeProjectLinks(this.project, newInstance);

			var si = new StatementInstanceItem(
				this.languageService,
				this.logService,
				this.calvoBexPromptService,
				this.statementRegistry,
				this.project,
				this.sequence,
				selectedState.Handle,
				() => this.StatementInstances.ToArray(),
				newInstance);

			if (index < 0)
			{
				this.StatementInstances.Add(si);
				selectedState.Handle.AddStatement(newInstance);
			}
			else
			{
				this.StatementInstances.Insert(index, si);
				selectedState.Handle.InsertStatement(index, newInstance);
			}
			return si;
		}

		/// <summary>
		/// While paused, only the running state is marked IsActivePaused and it becomes the
		/// selected state. Otherwise only the running state is marked IsActiveRunning. A state
		/// never has both flags set.
		/// </summary>
		private void UpdateRuntimeState()
		{
			var availableStates = this.AvailableStates.ToArray();

			foreach (var state in availableStates)
			{
				if (this.RuntimeInformation.IsPaused)
				{
					state.IsActivePaused = (state.Handle == this.RuntimeInformation.RunningState);
					state.IsActiveRunning = false;

					if (state.IsActivePaused)
					{
						// Selecting the paused state rebuilds its lines, so the paused position is
						// shown.
						this.SelectedState = state;
					}
				}
				else
				{
					state.IsActiveRunning = (state.Handle == this.RuntimeInformation.RunningState);
					state.IsActivePaused = false;
				}
			}
		}

		private void UpdateDisplayedBreakpoints()
		{
			// Each line is flagged by whether its model instance is in the runtime's breakpoint
			// list; the set and clear commands are then re-queried.
			var bpInstructions = this.RuntimeInformation.InstructionsWithBreakpoints;
			foreach (var si in this.StatementInstances)
			{
				si.IsBreakpoint = bpInstructions.Contains(si.Instance);
			}

			this.ClearBreakpointSelectedStatementCommand.RaiseCanExecuteChanged();
			this.SetBreakpointSelectedStatementCommand.RaiseCanExecuteChanged();
		}

		private void UpdateCurrentStateErrorDisplay()
		{
			var state = this.SelectedState;
			// When no state is selected this set is empty, so every flag below is cleared.
			var currentStateErrors = this.validationErrors.Where(e => state != null && e.State == state.Handle).ToArray();
			foreach (var instruction in this.StatementInstances)
			{
				var sie = currentStateErrors.Where(e => e.Instance == instruction.Instance);
				instruction.IsInError = sie.Any();

				// Argument Errors
				var argumentErrors = sie.Where(e => e is InputArgumentValidationError).Cast<InputArgumentValidationError>().ToArray();
				foreach (var inputArg in instruction.AllInputInstanceArguments)
				{
					// An argument is flagged when an argument error on its line names the same
					// definition.
					inputArg.IsInError = argumentErrors.Any(ae => ae.Argument == inputArg.InputArgumentDefinition);
				}
			}

			foreach (var userTransition in this.UserTransitions)
			{
				// Only conditional transition errors that refer to this exact transition flag it.
				userTransition.IsInError = currentStateErrors.Where(e => e is ConditionalTransitionError).Cast<ConditionalTransitionError>().Any(e => e.Transition == userTransition.UserTransition);
			}
		}

		/// <summary>
		/// Diffs by handle reference. Items whose state left the sequence are removed, and new
		/// states are appended at the end. Only when something changed are all items' transitions
		/// re-linked against the full list.
		/// </summary>
		private void InitializeStates()
		{
			// Al states deleted that we currently have.
			var deletedStates = this.AvailableStates.Where(s => !this.sequence.States.Contains(s.Handle)).ToArray();

			// All states in the sequence that we don't yet have.
			var newStates = this.sequence.States.Where(s => !this.AvailableStates.Any(si => si.Handle == s)).Select(s => new SequenceStateItem(s)).ToArray();
			// There are new or deleted states.
			if (newStates.Any() || deletedStates.Any())
			{
				this.AvailableStates.RemoveRange(deletedStates);
				this.AvailableStates.AddRange(newStates);

				foreach (var state in this.AvailableStates)
				{
					state.InitializeTransitions(this.AvailableStates);
				}

				this.OnPropertyChanged(nameof(this.AvailableStates));
			}
		}

		private void InitializeCommands()
		{
			this.AddStateCommand = new DelegateCommand(this.OnAddState, this.CanAddState);
			this.DeleteStateCommand = new DelegateCommand(this.OnDeleteState, this.CanDeleteState);
			this.CopyStateCommand = new DelegateCommand(this.OnCopyState, this.CanCopyState);
			this.RenameStateCommand = new DelegateCommand(this.OnRenameState, this.CanRenameState);
			this.SplitStateCommand = new SplitStateCommand(this.logService, this.languageService, this.calvoBexPromptService, () => this.IsRunning, this.sequence, this);
			this.SetInitialStateCommand = new DelegateCommand(this.OnSetInitialState, this.CanSetInitialState);

			this.DeleteSelectedStatementCommand = new DelegateCommand(this.OnDeleteSelectedStatement, this.CanDeleteSelectedStatement);
			this.CopySelectedStatementCommand = new DelegateCommand(this.OnCopySelectedStatement, this.CanCopySelectedStatement);
			this.PasteSelectedStatementCommand = new DelegateCommand(this.OnPasteSelectedStatement, this.CanPasteSelectedStatement);
			// Move commands receive the collection and a getter for the single current line; the
			// move itself is done by OnMoveSelectedStatement.
			this.MoveUpSelectedStatementCommand = new CollectionMoveItemUpCommand<StatementInstanceItem>(this.StatementInstances, () => this.selectedStatementInstance, this.OnMoveSelectedStatement, this.CanMoveSelectedStatement);
			this.MoveDownSelectedStatementCommand = new CollectionMoveItemDownCommand<StatementInstanceItem>(this.StatementInstances, () => this.selectedStatementInstance, this.OnMoveSelectedStatement, this.CanMoveSelectedStatement);
			this.EnableSelectedStatementCommand = new DelegateCommand(this.OnEnableSelectedStatement, this.CanEnableSelectedStatement);
			this.DisableSelectedStatementCommand = new DelegateCommand(this.OnDisableSelectedStatement, this.CanDisableSelectedStatement);
			this.SetBreakpointSelectedStatementCommand = new DelegateCommand(this.OnSetBreakpointSelectedStatement, this.CanSetBreakpointSelectedStatement);
			this.ClearBreakpointSelectedStatementCommand = new DelegateCommand(this.OnClearBreakpointSelectedStatement, this.CanClearBreakpointSelectedStatement);

			// Has no can-execute predicate, so it stays available while running.
			this.ToggleTransitionDisplay = new DelegateCommand(() => this.ShowTransitions = !this.ShowTransitions);
			this.AddUserTransitionCommand = new DelegateCommand(this.OnAddUserTransition, this.CanAddUserTransition);
			this.DeleteUserTransitionCommand = new DelegateCommand(this.OnDeleteUserTransition, this.CanDeleteUserTransition);
			this.CopyUserTransitionCommand = new DelegateCommand(this.OnCopyUserTransition, this.CanCopyUserTransition);
			// User transition moves are gated only on not running.
			this.MoveUpUserTransitionCommand = new CollectionMoveItemUpCommand<UserTransitionItem>(this.UserTransitions, () => this.SelectedUserTransition, this.OnMoveUserTransition, () => !this.IsRunning);
			this.MoveDownUserTransitionCommand = new CollectionMoveItemDownCommand<UserTransitionItem>(this.UserTransitions, () => this.SelectedUserTransition, this.OnMoveUserTransition, () => !this.IsRunning);
			this.EditUserTransitionCommand = new DelegateCommand(this.OnEditUserTransition, this.CanEditUserTransition);
		}

		private void InitializeStatementLines()
		{
			// Cleared first, so no state leaves an empty list.
			this.StatementInstances.Clear();

			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			// One item per instruction in model order; the retriever lambda reads the live
			// collection at call time.
			foreach (var instruction in selectedState.Handle.Instructions)
			{
				var si = new StatementInstanceItem(
					this.languageService,
					this.logService,
					this.calvoBexPromptService,
					this.statementRegistry,
					this.project,
					this.sequence,
					selectedState.Handle,
					() => this.StatementInstances.ToArray(),
					instruction);

				this.StatementInstances.Add(si);
			}

			// Numbering, indentation and breakpoint flags are set only after all lines exist.
			this.UpdateFormatting();
			this.UpdateDisplayedBreakpoints();
		}

		private void InitializeUserTransitions()
		{
			// Cleared first, so no state leaves an empty list.
			this.UserTransitions.Clear();

			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			foreach (var transition in selectedState.Handle.UserTransitions)
			{
				var uti = new UserTransitionItem(this.languageService, this.logService, transition);
				this.UserTransitions.Add(uti);
			}
		}

		private bool CanAddState() => !this.IsRunning;

		private void OnAddState()
		{
			// Cancel or a duplicate name ends the command with no change.
			if (!this.calvoBexPromptService.ShowCreateStateNameUI(out var stateName))
			{
				/// User canceled.
				return;
			}

			if (!ValidateUniqueStateName(this.calvoBexPromptService, this.sequence, stateName))
			{
				return;
			}

			var newState = new SequenceState(this.languageService, this.logService)
			{
				Name = stateName
			};

			// Only the sequence changes here; the list gains the item when InitializeStates runs
			// through OnSequenceModified.
			this.sequence.AddState(newState);
		}

		private bool CanDeleteState() => !this.IsRunning && this.IsStateSelected;

		private void OnDeleteState()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				/// Never should happen.
				return;
			}

			if (!this.calvoBexPromptService.ConfirmStateDelete(selectedState.Handle))
			{
				/// User canceled.
				return;
			}

			// As with adding, the list drops the item when InitializeStates runs.
			this.sequence.RemoveState(selectedState.Handle);
		}

		private bool CanCopyState() => !this.IsRunning && this.IsStateSelected;

		private void OnCopyState()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				/// Never should happen.
				return;
			}

			if (!this.calvoBexPromptService.ShowCopyStateNameUI(out var stateName))
			{
				/// User canceled.
				return;
			}

			if (!ValidateUniqueStateName(this.calvoBexPromptService, this.sequence, stateName))
			{
				return;
			}

			// Copies by saving the selected state into a container and loading that into a new
			// state.
			var sc = new SerializationContainer("SequenceState");
			selectedState.Handle.OnSave(sc, string.Empty);

			var newState = new SequenceState(this.languageService, this.logService);
			newState.OnLoad(sc, string.Empty);
			// Renamed before being added, so the sequence receives the copy under its new,
			// validated name.
			newState.Name = stateName;
			this.sequence.AddState(newState);
		}

		private bool CanRenameState() => !this.IsRunning && this.IsStateSelected;

		private void OnRenameState()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				/// Never should happen.
				return;
			}

			if (!this.calvoBexPromptService.ShowEditStateNameUI(out var stateName))
			{
				/// User canceled.
				return;
			}

			if (!ValidateUniqueStateName(this.calvoBexPromptService, this.sequence, stateName))
			{
				return;
			}

			selectedState.Handle.Name = stateName;
		}

		private bool CanSetInitialState()
		{
			var state = this.SelectedState;
			// Position 0 is the initial state, so the command is disabled for it.
			return !this.IsRunning && state != null && this.AvailableStates.IndexOf(state) != 0;
		}

		private void OnSetInitialState()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				/// Never should happen.
				return;
			}

			if (!this.calvoBexPromptService.ConfirmSetInitialState(selectedState.Handle))
			{
				/// User canceled.
				return;
			}

			var index = this.AvailableStates.IndexOf(selectedState);
			// The same move is applied to the model and to the list so their order matches.
			this.sequence.MoveState(index, 0);
			this.AvailableStates.Move(index, 0);
		}

		private bool CanDeleteSelectedStatement() => this.SelectedStatementInstances.Any() && !this.IsRunning;

		private void OnDeleteSelectedStatement()
		{
			// A snapshot is taken so the loop does not depend on later changes to the selection.
			var selectedInstructions = this.SelectedStatementInstances.ToArray();
			var selectedState = this.SelectedState;

			if (!selectedInstructions.Any() || selectedState == null)
			{
				return;
			}

			foreach (var si in selectedInstructions)
			{
				// Make it possible to delete statements quickly
				// by re-assigning the selected statement after delete.
				var oldIndex = this.StatementInstances.IndexOf(si);

				this.StatementInstances.Remove(si);
				selectedState.Handle.RemoveStatement(si.Instance);
				if (oldIndex >= this.StatementInstances.Count)
				{
					oldIndex--;
				}

				if (oldIndex >= 0 && oldIndex <= this.StatementInstances.Count - 1)
				{
					this.SelectedStatementInstance = this.StatementInstances[oldIndex];
				}
			}

			this.UpdateFormatting();
		}

		private bool CanCopySelectedStatement() => this.SelectedStatementInstances.Any() && !this.IsRunning;

		private void OnCopySelectedStatement()
		{
			var selectedInstructions = this.SelectedStatementInstances.Select(i => i.Instance);
			this.clipboardService.CopyToClipboard(selectedInstructions);
		}

		private bool CanPasteSelectedStatement() => this.clipboardService.AnyStatements && !this.IsRunning;

		private void OnPasteSelectedStatement()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			// -1 means the pasted statements are appended.
			var index = -1;
			var current = this.SelectedStatementInstance;
			if (current != null)
			{
				// Inserting, otherwise paste is added to the end.
				index = this.StatementInstances.IndexOf(current);
			}

			// Each clipboard statement is added to the list and to the model, at the same
			// position.
			foreach (var instruction in this.clipboardService.GetClipboardStatements())
			{
				var si = new StatementInstanceItem(
					this.languageService,
					this.logService,
					this.calvoBexPromptService,
					this.statementRegistry,
					this.project,
					this.sequence,
					selectedState.Handle,
					() => this.StatementInstances.ToArray(),
					instruction);

				if (index < 0)
				{
					this.StatementInstances.Add(si);
					selectedState.Handle.AddStatement(instruction);
				}
				else
				{
					this.StatementInstances.Insert(index, si);
					selectedState.Handle.InsertStatement(index, instruction);
					index++; // Increment index so the pasted commands are in the same order as they were with the original clipboard order.
				}
			}

			this.UpdateFormatting();
		}

		/// <summary>
		/// Moves need exactly one selected line.
		/// </summary>
		private bool CanMoveSelectedStatement() => this.SelectedStatementInstances.Count == 1 && !this.IsRunning;

		private void OnMoveSelectedStatement(int fromIndex, int toIndex, StatementInstanceItem selection)
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			// The model is moved first, then the list, with the same indices.
			selectedState.Handle.MoveStatement(fromIndex, toIndex);
			this.StatementInstances.Move(fromIndex, toIndex);

			this.MoveUpSelectedStatementCommand.RaiseCanExecuteChanged();
			this.MoveDownSelectedStatementCommand.RaiseCanExecuteChanged();
			this.UpdateFormatting();
		}

		private bool CanEnableSelectedStatement() => this.SelectedStatementInstances.Any(i => i.Disabled) && !this.IsRunning;

		private void OnEnableSelectedStatement()
		{
			var selectedInstructions = this.SelectedStatementInstances;
			if (!selectedInstructions.Any())
			{
				return;
			}

			// Sets the flag on every selected line, then re-queries both toggles, since either may
			// now be available.
			foreach (var instruction in selectedInstructions)
			{
				instruction.Disabled = false;
			}

			this.EnableSelectedStatementCommand?.RaiseCanExecuteChanged();
			this.DisableSelectedStatementCommand?.RaiseCanExecuteChanged();
		}

		private bool CanDisableSelectedStatement() => this.SelectedStatementInstances.Any(i => !i.Disabled) && !this.IsRunning;

		private void OnDisableSelectedStatement()
		{
			var selectedInstructions = this.SelectedStatementInstances;
			if (!selectedInstructions.Any())
			{
				return;
			}

			foreach (var instruction in selectedInstructions)
			{
				instruction.Disabled = true;
			}

			this.EnableSelectedStatementCommand?.RaiseCanExecuteChanged();
			this.DisableSelectedStatementCommand?.RaiseCanExecuteChanged();
		}

		private bool CanSetBreakpointSelectedStatement()
		{
			// Unlike the editing commands, the breakpoint commands are not gated on IsRunning.
			return this.SelectedStatementInstances.Any(i => !i.IsBreakpoint);
		}

		private void OnSetBreakpointSelectedStatement()
		{
			// Builds the full breakpoint list, existing plus selected, with duplicates removed,
			// and hands it to the runtime information. The line flags are updated when it raises
			// InstructionsWithBreakpoints.
			var instancesWithBp = this.SelectedStatementInstances.Select(si => si.Instance).ToList();
			var breakpointInstructions = this.RuntimeInformation.InstructionsWithBreakpoints.ToList();
			foreach (var instance in instancesWithBp)
			{
				breakpointInstructions.Add(instance);
			}

			this.RuntimeInformation.SetInstructionsBreakpoint(breakpointInstructions.Distinct());
		}

		private bool CanClearBreakpointSelectedStatement()
		{
			return this.SelectedStatementInstances.Any(i => i.IsBreakpoint);
		}

		private void OnClearBreakpointSelectedStatement()
		{
			var instancesWithBp = this.SelectedStatementInstances.Select(si => si.Instance).ToList();
			var breakpointInstructions = this.RuntimeInformation.InstructionsWithBreakpoints.ToList();
			foreach (var instance in instancesWithBp)
			{
				// List.Remove drops the first match, and a missing instance is ignored.
				breakpointInstructions.Remove(instance);
			}

			this.RuntimeInformation.SetInstructionsBreakpoint(breakpointInstructions);
		}

		private bool CanAddUserTransition() => this.IsStateSelected && !this.IsRunning;

		private void OnAddUserTransition()
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			// The new transition targets the first (initial) state by default. It is added only
			// when the dialog returns true.
			var newTransition = new UserTransition(this.languageService, this.logService)
			{
				Target = this.AvailableStates.FirstOrDefault()?.Handle,
			};

			if (!this.EditUserTransition(selectedState, newTransition))
			{
				return;
			}

			selectedState.Handle.AddUserTransition(newTransition);
			var uti = new UserTransitionItem(this.languageService, this.logService, newTransition);
			this.UserTransitions.Add(uti);
		}

		private bool CanDeleteUserTransition() => !this.IsRunning && this.IsUserTransitionSelected;

		private void OnDeleteUserTransition()
		{
			var selectedState = this.SelectedState;
			var selectedTransition = this.SelectedUserTransition;
			if (selectedState == null || selectedTransition == null)
			{
				return;
			}

			if (!this.calvoBexPromptService.ConfirmUserTransitionDelete(selectedState.Handle, selectedTransition.UserTransition))
			{
				/// User canceled.
				return;
			}

			selectedState.Handle.RemoveUserTransition(selectedTransition.UserTransition);
			this.UserTransitions.Remove(selectedTransition);
		}

		private bool CanCopyUserTransition() => !this.IsRunning && this.IsUserTransitionSelected;

		private void OnCopyUserTransition()
		{
			var selectedState = this.SelectedState;
			var selectedTransition = this.SelectedUserTransition;
			if (selectedState == null || selectedTransition == null)
			{
				return;
			}

			// Starts from a copy of the selected transition, which the user then edits before it
			// is added.
			var newTransition = new UserTransition(this.languageService, this.logService, selectedTransition.UserTransition);
			if (!this.EditUserTransition(selectedState, newTransition))
			{
				return;
			}

			selectedState.Handle.AddUserTransition(newTransition);
			var uti = new UserTransitionItem(this.languageService, this.logService, newTransition);
			this.UserTransitions.Add(uti);
		}

		private void OnMoveUserTransition(int fromIndex, int toIndex, UserTransitionItem selection)
		{
			var selectedState = this.SelectedState;
			if (selectedState == null)
			{
				return;
			}

			// The model and the list are moved with the same indices.
			selectedState.Handle.MoveUserTransition(fromIndex, toIndex);
			this.UserTransitions.Move(fromIndex, toIndex);

			this.MoveUpUserTransitionCommand.RaiseCanExecuteChanged();
			this.MoveDownUserTransitionCommand.RaiseCanExecuteChanged();
		}

		private bool CanEditUserTransition() => !this.IsRunning && this.IsUserTransitionSelected;

		private void OnEditUserTransition()
		{
			var selectedState = this.SelectedState;
			var selectedTransition = this.SelectedUserTransition;
			if (selectedState == null || selectedTransition == null)
			{
				return;
			}

			// The dialog's result is not used here.
			this.EditUserTransition(selectedState, selectedTransition.UserTransition);
		}

		private void UpdateFormatting()
		{
			// Line numbers start at 1. IndentBefore adjusts the level before the line is placed
			// and IndentAfter after it, and the shown level is clamped at 0. For example, a line
			// with IndentAfter 1 leaves the next line at level 1, shown as 4 spaces, until a line
			// with IndentBefore -1 brings it back to 0.
			var indentLevel = 0;
			for (var i = 0; i < this.StatementInstances.Count; i++)
			{
				var instance = this.StatementInstances[i];
				instance.LineNumber = i + 1;

				// Indent before.
				indentLevel += instance.StatementDefinition?.IndentBefore ?? 0;

				// Set formatted indentation.
				var formatLevel = Math.Max(0, indentLevel);
				// PadLeft does not shorten a string, so level 0 yields a single space, level 1
				// yields 4 spaces and level 2 yields 8.
				instance.Indentation = " ".PadLeft(formatLevel * 4);
				// The split command refuses to split at a line whose IsIndented is true.
				instance.IsIndented = formatLevel != 0;
                
				// Increment the index by Indent After.
				indentLevel += instance.StatementDefinition?.IndentAfter ?? 0;
            }
		}

		private bool EditUserTransition(SequenceStateItem state, IUserTransition transition)
		{
			// A delegate, so the dialog reads the lines as they are at call time.
			Func<StatementInstanceItem[]> statementInstanceRetriever = () => this.StatementInstances.ToArray();
			return this.calvoBexPromptService.ShowCreateOrEditUserTransition(state.Handle, this.AvailableStates.Select(s => s.Handle).ToArray(), statementInstanceRetriever, transition);
		}

		private void SelectedStatementInstances_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.UpdateCurrentStateErrorDisplay();
			this.UpdateCommandStates();
		}

		private void RuntimeInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(this.RuntimeInformation.RunningState) || e.PropertyName == nameof(this.RuntimeInformation.IsPaused))
			{
				// The update is deferred through BeginInvoke rather than run inside the handler.
				this.BeginInvoke(() => this.UpdateRuntimeState());
			}

			if (e.PropertyName == nameof(this.RuntimeInformation.InstructionsWithBreakpoints))
			{
				this.BeginInvoke(() => this.UpdateDisplayedBreakpoints());
			}
		}

		private void ClipboardService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The clipboard's content decides whether paste is available.
			if (e.PropertyName == nameof(this.clipboardService.AnyStatements))
			{
				this.UpdateCommandStates();
			}
		}

		public static bool ValidateUniqueStateName(IGDSPromptService calvoBexPromptService, GplSequence sequence, string stateName)
		{
			// Can't create a state with a label that already exists in this sequence.
			if (sequence.States.Any(s => string.Compare(s.Name, stateName, true) == 0))
			{
				calvoBexPromptService.NotifyDuplicateStateName(stateName);
				return false;
			}

			return true;
		}
	}
}
