/*
 * Edits a custom statement definition in a dialog, working on a serialized-and-deserialized copy
 * so the caller's definition is only touched when the user accepts. The constructor builds the
 * copy, hooks one change handler to the copy, its inputs, its outputs and the registry resource
 * items, and then creates the commands; that handler re-evaluates whether Accept is enabled.
 * CanAccept compares the copy with the original field by field and also requires the text fields
 * to be filled. OnAccept writes the header fields back, and the segment code, resources, inputs
 * and outputs only where they differ. It may then raise the version number before invoking Close
 * with true, while Cancel invokes Close with false.
 */
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Statements
{
    internal class CustomStatementDefinitionViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Source of every resource the user can tick; only read once, while the resource list is
        /// built.
        /// </summary>
        private readonly IStatementRegistry statementRegistry;
        /// <summary>
        /// The caller's definition; it is compared against during editing and only written to in
        /// OnAccept.
        /// </summary>
        private readonly CustomStatementDefinition statementDefinition;
        /// <summary>
        /// Working copy that the view binds to and the commands change; a new object made by the
        /// serialization round trip, so the original keeps its values until Accept.
        /// </summary>
        private readonly CustomStatementDefinition editDefinition;
        /// <summary>
        /// When true, accepting never raises the version number, so a brand new definition keeps
        /// whatever version it was created with.
        /// </summary>
        private readonly bool isNew;
        /// <summary>
        /// Backing field for the input row selected in the view; null when nothing is selected,
        /// which disables delete.
        /// </summary>
        private CustomStatementInputDefinition selectedInputArgument;
        /// <summary>
        /// Backing field for the selected output row; null disables the output delete command.
        /// </summary>
        private CustomStatementOutputDefinition selectedOutputArgument;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the close action.
        /// </summary>
        public Action<bool> Close
        {
            // Get.
            get;
            // Set.
            set;
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        public CustomStatementDefinition Definition
        {
            // Get.
            get
            {
                // Returns the working copy, not the original, so bindings edit values that can
                // still be discarded by Cancel.
                return editDefinition;
            }
        }

        /// <summary>
        /// Gets or sets the segment text.
        /// </summary>
        public string SegmentText
        {
            // Get.
            get
            {
                // Joins the lines with the platform newline; for example the lines "a" and "b"
                // become "a", newline, "b".
                return string.Join(Environment.NewLine, editDefinition.SegmentCode);
            }
            // Set.
            set
            {
                // Splitting on the same separator the getter joins with keeps a round trip stable;
                // StringSplitOptions.None keeps blank lines, so an empty box becomes one empty
                // line rather than no lines.
                editDefinition.SegmentCode = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                // Raised by hand because the text is derived from SegmentCode and has no backing
                // field of its own.
                OnPropertyChanged(nameof(SegmentText));
            }
        }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        public ExtendedObservableCollection<ResourceItem> Resources
        {
            // Get.
            get;
            // Filled once in the constructor; the private setter keeps the same collection
            // instance for the life of the view model.
            private set;
        }

        /// <summary>
        /// Gets or sets the selected input argument.
        /// </summary>
        public CustomStatementInputDefinition SelectedInputArgument
        {
            // Get.
            get
            {
                // Plain read of the backing field; all notification work happens in the setter.
                return selectedInputArgument;
            }
            // Set.
            set
            {
                // The follow-up notifications only run when UpdateValue reports a change, so
                // re-assigning the same item does nothing further.
                if (UpdateValue(value, ref selectedInputArgument, nameof(SelectedInputArgument)) == true)
                {
                    // Delete is enabled only when a selection exists, so it must be re-queried
                    // whenever the selection changes.
                    DeleteInputArgumentCommand.RaiseCanExecuteChanged();
                    // The move commands read the current selection through a delegate, so their
                    // enabled state depends on it and is refreshed here.
                    MoveInputArgumentUpCommand.RaiseCanExecuteChanged();
                    // Refreshed together with the up command because a new selection can change
                    // both ends, for example moving from the first row to the last.
                    MoveInputArgumentDownCommand.RaiseCanExecuteChanged();

                    // The derived flag reads SelectedInputArgument, so it has to be announced
                    // whenever the selection changes.
                    OnPropertyChanged(nameof(IsSelectedInputSelectionList));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether selected input is a selection list.
        /// </summary>
        public bool IsSelectedInputSelectionList
        {
            // Get.
            get
            {
                // With no selection the null-conditional gives null, which never equals the enum
                // value, so the result is false rather than an exception.
                return SelectedInputArgument?.ArgumentType == CustomInputArgumentType.SelectionList;
            }
        }

        /// <summary>
        /// Gets or sets the selected output argument.
        /// </summary>
        public CustomStatementOutputDefinition SelectedOutputArgument
        {
            // Get.
            get
            {
                // Plain read of the backing field for the selected output.
                return selectedOutputArgument;
            }
            // Set.
            set
            {
                // Notifications only follow an actual change of selection, as with the input
                // selection.
                if (UpdateValue(value, ref selectedOutputArgument, nameof(SelectedOutputArgument)) == true)
                {
                    // Delete output depends solely on a selection being present.
                    DeleteOutputArgumentCommand.RaiseCanExecuteChanged();
                    // The up and down commands read the selection through delegates, so they need
                    // a re-query.
                    MoveOutputArgumentUpCommand.RaiseCanExecuteChanged();
                    // Both move commands are refreshed, matching the input selection handling.
                    MoveOutputArgumentDownCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the add input argument command.
        /// </summary>
        public DelegateCommand AddInputArgumentCommand
        {
            // Get.
            get;
            // Assigned once in InitializeCommands; the private setter keeps the view from
            // replacing it.
            private set;
        }

        /// <summary>
        /// Gets the delete input argument command.
        /// </summary>
        public DelegateCommand DeleteInputArgumentCommand
        {
            // Get.
            get;
            // Its enabled state follows CanDeleteInputArgument and is refreshed by the selection
            // setter.
            private set;
        }

        /// <summary>
        /// Gets the move input argument up command.
        /// </summary>
        public CollectionMoveItemUpCommand<CustomStatementInputDefinition> MoveInputArgumentUpCommand
        {
            // Get.
            get;
            // Built with delegates for the input array and the selection, so it always works on
            // the current values.
            private set;
        }

        /// <summary>
        /// Gets the move input argument down command.
        /// </summary>
        public CollectionMoveItemDownCommand<CustomStatementInputDefinition> MoveInputArgumentDownCommand
        {
            // Get.
            get;
            // Counterpart of the up command for the input list, using the same callback.
            private set;
        }

        /// <summary>
        /// Gets the add output argument command.
        /// </summary>
        public DelegateCommand AddOutputArgumentCommand
        {
            // Get.
            get;
            // Creates outputs with fixed default values.
            private set;
        }

        /// <summary>
        /// Gets the delete output argument command.
        /// </summary>
        public DelegateCommand DeleteOutputArgumentCommand
        {
            // Get.
            get;
            // Enabled state follows CanDeleteOutputArgument and is refreshed by the output
            // selection setter.
            private set;
        }

        /// <summary>
        /// Gets the move output argument up command.
        /// </summary>
        public CollectionMoveItemUpCommand<CustomStatementOutputDefinition> MoveOutputArgumentUpCommand
        {
            // Get.
            get;
            // Reads the output array and output selection through delegates.
            private set;
        }

        /// <summary>
        /// Gets the move output argument down command.
        /// </summary>
        public CollectionMoveItemDownCommand<CustomStatementOutputDefinition> MoveOutputArgumentDownCommand
        {
            // Get.
            get;
            // Counterpart of the up command for the output list.
            private set;
        }

        /// <summary>
        /// Gets the accept command.
        /// </summary>
        public DelegateCommand AcceptCommand
        {
            // Get.
            get;
            // Enabled only when CanAccept finds both a change and all required fields; re-queried
            // by Component_PropertyChanged.
            private set;
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            // Get.
            get;
            // Always enabled; it only closes the dialog.
            private set;
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="CustomStatementDefinitionViewModel"/> instance.
        /// </summary>
        public CustomStatementDefinitionViewModel(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, CustomStatementDefinition statementDefinition, bool isNew)
            : base(languageService, logService)
        {
            // Kept so InitializeResources can list every known resource.
            this.statementRegistry = statementRegistry;
            // The reference is kept rather than copied, because OnAccept writes straight into it.
            this.statementDefinition = statementDefinition;
            // Decides in OnAccept whether the version number is raised.
            this.isNew = isNew;

            // Create a copy of the supplied definition.
            string definitionSerialized = CustomStatementDefinition.Serialize(statementDefinition);

            // A serialize and deserialize round trip gives a detached copy including nested inputs
            // and outputs, so edits cannot leak into the original.
            editDefinition = CustomStatementDefinition.Deserialize(languageService, logService, definitionSerialized);
            // Header edits such as name or category must re-evaluate Accept, so the copy itself is
            // watched.
            editDefinition.PropertyChanged += Component_PropertyChanged;

            foreach (var input in editDefinition.Inputs)
            {
                // Inputs that already exist are watched here; inputs added later are hooked in
                // OnAddInputArgument instead.
                input.PropertyChanged += Component_PropertyChanged;
            }

            foreach (var output in editDefinition.Outputs)
            {
                // Existing outputs are watched here; new ones are hooked in OnAddOutputArgument.
                output.PropertyChanged += Component_PropertyChanged;
            }

            // Initialize the resources.
            Resources = new ExtendedObservableCollection<ResourceItem>();

            // Must run before InitializeCommands only in the sense that resource items raise
            // Component_PropertyChanged, which calls AcceptCommand; ticking an item afterwards
            // then finds the command in place.
            InitializeResources();
            // Creates the commands last, after the copy, the subscriptions and the resource list
            // all exist for their delegates to read.
            InitializeCommands();
        }

        /// <summary>
        /// Initializes the resources.
        /// </summary>
        private void InitializeResources()
        {
            // Get definition resource ids.
            List<Guid> definitionResources = statementDefinition.Resources.ToList();

            // Add resources.
            foreach (var resource in statementRegistry.Resources)
            {
                // One item per registry entry, so the list order follows the registry order.
                var resourceItem = new ResourceItem(resource.Identifier, resource.Name, resource.Description, resource.Category);

                // Check for selection.
                resourceItem.IsSelected = definitionResources.Contains(resource.Identifier);

                // Add events.
                resourceItem.PropertyChanged += Component_PropertyChanged;

                // Added before the leftover check so each known resource appears exactly once in
                // registry order.
                Resources.Add(resourceItem);

                // Remove identifier from definition.
                if (resourceItem.IsSelected == true)
                {
                    // Removing matched identifiers leaves only the ones the registry does not
                    // know; List.Remove drops only the first match, so an identifier listed twice
                    // in the definition also shows up once as unknown.
                    definitionResources.Remove(resource.Identifier);
                }
            }

            // Add missing resources.
            foreach (Guid resource in definitionResources)
            {
                // The same translated label serves as both the name prefix and the category of
                // unknown entries.
                string unknownTranslated = Translate("CALVOBEX_CustomStatementDefinitionViewModel_UnknownResource");

                // Example: an unregistered identifier G gives the name "<label> [G]", an empty
                // description and the label as category.
                var resourceItem = new ResourceItem(resource, $"{unknownTranslated} [{resource}]", "", unknownTranslated);

                // Check for selection (should always be true).
                resourceItem.IsSelected = true;

                // Unknown items are appended after all registry items and are not hooked to
                // Component_PropertyChanged, so unticking one does not by itself re-query Accept.
                Resources.Add(resourceItem);
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Adding is always allowed.
            AddInputArgumentCommand = new DelegateCommand(() => OnAddInputArgument());
            // The second delegate supplies the enabled state from the current selection.
            DeleteInputArgumentCommand = new DelegateCommand(() => OnDeleteInputArgument(), () => CanDeleteInputArgument());
            // The first delegate reads editDefinition.Inputs at each call, so it sees the array as
            // it is after any add, remove or move.
            MoveInputArgumentUpCommand = new CollectionMoveItemUpCommand<CustomStatementInputDefinition>(() => editDefinition.Inputs, () => SelectedInputArgument, OnMoveInputArgument);
            // Shares OnMoveInputArgument with the up command; only the target index differs.
            MoveInputArgumentDownCommand = new CollectionMoveItemDownCommand<CustomStatementInputDefinition>(() => editDefinition.Inputs, () => SelectedInputArgument, OnMoveInputArgument);

            // Adding outputs is always allowed.
            AddOutputArgumentCommand = new DelegateCommand(() => OnAddOutputArgument());
            // Enabled only while an output is selected.
            DeleteOutputArgumentCommand = new DelegateCommand(() => OnDeleteOutputArgument(), () => CanDeleteOutputArgument());
            // Reads the current outputs array and selection at each call, like the input commands.
            MoveOutputArgumentUpCommand = new CollectionMoveItemUpCommand<CustomStatementOutputDefinition>(() => editDefinition.Outputs, () => SelectedOutputArgument, OnMoveOutputArgument);
            // Shares OnMoveOutputArgument with the up command.
            MoveOutputArgumentDownCommand = new CollectionMoveItemDownCommand<CustomStatementOutputDefinition>(() => editDefinition.Outputs, () => SelectedOutputArgument, OnMoveOutputArgument);

            // CanAccept is re-run whenever RaiseCanExecuteChanged is called on this command.
            AcceptCommand = new DelegateCommand(() => OnAccept(), () => CanAccept());
            // Cancel has no condition and is always enabled.
            CancelCommand = new DelegateCommand(() => OnCancel());
        }

        /// <summary>
        /// Determines whether the output argument can be deleted.
        /// </summary>
        /// <returns>Whether the output argument can be deleted.</returns>
        private bool CanDeleteOutputArgument()
        {
            // A null selection disables the delete output command.
            return (SelectedOutputArgument != null);
        }

        /// <summary>
        /// Handles the delete output argument event.
        /// </summary>
        private void OnDeleteOutputArgument()
        {
            // Read once into a local so the null check and the removal act on the same item.
            var selected = SelectedOutputArgument;

            // Guards against running with no selection even though the command is disabled then.
            if (selected == null)
            {
                // Nothing to remove.
                return;
            }

            // The removal happens on the working copy only; the original changes in OnAccept.
            editDefinition.RemoveOutput(selected);
        }

        /// <summary>
        /// Handles the add output argument event.
        /// </summary>
        private void OnAddOutputArgument()
        {
            // New outputs start with fixed defaults; several new outputs all share these names
            // until the user edits them.
            var newOutput = new CustomStatementOutputDefinition();
            // Double is the starting type for every added output.
            newOutput.ArgumentType = CustomOutputArgumentType.Double;
            // Token name, default variable name and display name are set to match each other.
            newOutput.VariableTokenName = "@var_output@";
            newOutput.DefaultVariableName = "var_output";
            // A name is given so the new row is not blank in the view.
            newOutput.Name = "var_output";

            // Hooked before adding so later edits of this output also re-query Accept.
            newOutput.PropertyChanged += Component_PropertyChanged;

            // Adding to the copy changes its output count, which alone makes
            // AreOutputArgumentsEqual false.
            editDefinition.AddOutput(newOutput);
        }

        /// <summary>
        /// Handles the move output argument event.
        /// </summary>
        private void OnMoveOutputArgument(int fromIndex, int toIndex, CustomStatementOutputDefinition selection)
        {
            // Only the target index and the item are passed on; the source index is not needed by
            // MoveOutput.
            editDefinition.MoveOutput(toIndex, selection);

            // Update execution.
            MoveOutputArgumentUpCommand.RaiseCanExecuteChanged();
            // The moved item may now be first or last, so both move commands re-check their
            // enabled state.
            MoveOutputArgumentDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether the input argument can be deleted.
        /// </summary>
        /// <returns>Whether the input argument can be deleted.</returns>
        private bool CanDeleteInputArgument()
        {
            // A null selection disables the delete input command.
            return (SelectedInputArgument != null);
        }

        /// <summary>
        /// Handles the delete input argument event.
        /// </summary>
        private void OnDeleteInputArgument()
        {
            // Read once so the null check and the removal use the same item.
            var selected = SelectedInputArgument;

            // Guards against running with no selection even though the command is disabled then.
            if (selected == null)
            {
                // Nothing to remove.
                return;
            }

            // Removal affects the working copy only.
            editDefinition.RemoveInput(selected);
        }

        /// <summary>
        /// Handles the add input argument event.
        /// </summary>
        private void OnAddInputArgument()
        {
            // New inputs start as required doubles that appear in the argument text.
            var newInput = new CustomStatementInputDefinition();
            // Double is the starting type for every added input.
            newInput.ArgumentType = CustomInputArgumentType.Double;
            newInput.VariableTokenName = "@var_input@";
            // New inputs are marked required by default.
            newInput.IsRequired = true;
            // New inputs are included in the argument text by default.
            newInput.IncludeInArgumentText = true;
            // A name is given so the new row is not blank in the view.
            newInput.Name = "var_input";

            // Hooked before adding so edits to this input, including type changes, reach
            // Component_PropertyChanged.
            newInput.PropertyChanged += Component_PropertyChanged;

            // Adding changes the input count, so AreInputArgumentsEqual returns false from then
            // on.
            editDefinition.AddInput(newInput);
        }

        /// <summary>
        /// Handles the move input argument event.
        /// </summary>
        private void OnMoveInputArgument(int fromIndex, int toIndex, CustomStatementInputDefinition selection)
        {
            // Only the target index is used; the source index is ignored.
            editDefinition.MoveInput(toIndex, selection);

            // Re-assigns the moved item as the selection so the view keeps highlighting it after
            // the move.
            SelectedInputArgument = selection;

            // Update execution.
            MoveInputArgumentUpCommand.RaiseCanExecuteChanged();
            // Both directions are re-checked, for example after moving the second item up to the
            // first position.
            MoveInputArgumentDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether the command can accept.
        /// </summary>
        /// <returns>Whether the command can accept.</returns>
        private bool CanAccept()
        {
            // Checked if any properties have been changed.
            bool changed = ((statementDefinition.Name != editDefinition.Name) ||
                            (statementDefinition.Author != editDefinition.Author) ||
                            (statementDefinition.Description != editDefinition.Description) ||
                            (statementDefinition.Category != editDefinition.Category) ||
                            (IsSegmentCodeEqual() == false) ||
                            (AreResourcesEqual() == false) ||
                            (AreInputArgumentsEqual() == false) ||
                            (AreOutputArgumentsEqual() == false));

            // Check if all required fields have values.
            bool valuesSet = ((string.IsNullOrEmpty(editDefinition.Name) == false) &&
                              (string.IsNullOrEmpty(editDefinition.Author) == false) &&
                              (string.IsNullOrEmpty(editDefinition.Description) == false) &&
                              (string.IsNullOrEmpty(editDefinition.Category) == false) &&
                              (editDefinition.SegmentCode.Length >= 0));

            // Both conditions are needed: an unchanged definition or one with an empty name,
            // author, description or category keeps Accept disabled.
            return (changed && valuesSet);
        }

        /// <summary>
        /// Handles the accept event.
        /// </summary>
        private void OnAccept()
        {
            // Copy any changed values to the original definition.
            statementDefinition.Name = editDefinition.Name;
            // Header fields are copied unconditionally; copying an equal value is harmless.
            statementDefinition.Author = editDefinition.Author;
            // Copied along with the other header fields.
            statementDefinition.Description = editDefinition.Description;
            // Copied along with the other header fields; these alone never raise the version
            // number.
            statementDefinition.Category = editDefinition.Category;

            // Segment Code.
            bool segmentCodeChanged = (IsSegmentCodeEqual() == false);

            // Computed once, because the flag is reused below for the version decision.
            if (segmentCodeChanged == true)
            {
                // Assigns the copy's array to the original.
                statementDefinition.SegmentCode = editDefinition.SegmentCode;
            }

            // Resources.
            var resources = Resources.Where(r => r.IsSelected).Select(r => r.Identifier).ToArray();

            // SequenceEqual is order sensitive, so the same identifiers in a different order count
            // as a change.
            bool resourcesChanged = (statementDefinition.Resources.SequenceEqual(resources) == false);

            if (resourcesChanged == true)
            {
                // Stores the selected identifiers in list order, registry items first and unknown
                // items after.
                statementDefinition.Resources = resources;
            }

            // Inputs.
            bool statementChanged = false;

            // Any difference in count, order or a compared field replaces the whole input list
            // rather than patching single items.
            if (AreInputArgumentsEqual() == false)
            {
                // Marks the change for the version decision below.
                statementChanged = true;

                // Clears the original inputs before the copy's inputs are added.
                foreach (var input in statementDefinition.Inputs)
                {
                    // Each existing input is removed from the original.
                    statementDefinition.RemoveInput(input);
                }

                // The copy's input objects themselves are passed to the original, in the copy's
                // order.
                foreach (var input in editDefinition.Inputs)
                {
                    // Added one by one, keeping the order of the working copy.
                    statementDefinition.AddInput(input);
                }
            }

            // Outputs.
            if (AreOutputArgumentsEqual() == false)
            {
                // Marks the change for the version decision below.
                statementChanged = true;

                // Clears the original outputs before the copy's outputs are added.
                foreach (var output in statementDefinition.Outputs)
                {
                    // Each existing output is removed from the original.
                    statementDefinition.RemoveOutput(output);
                }

                // The copy's output objects are passed in the copy's order.
                foreach (var output in editDefinition.Outputs)
                {
                    // Added one by one, keeping the order of the working copy.
                    statementDefinition.AddOutput(output);
                }
            }

            // Example: an existing definition with only a new description keeps its version; one
            // with an added input and isNew false goes from version 3 to 4.
            if (((statementChanged == true) || (segmentCodeChanged == true) || (resourcesChanged == true)) && (isNew == false))
            {
                // Update version number.
                statementDefinition.VersionNumber++;
            }
            
            // Close dialog.
            Close?.Invoke(true);
        }

        /// <summary>
        /// Handles the cancel event.
        /// </summary>
        private void OnCancel()
        {
            // Close dialog.
            Close?.Invoke(false);
        }

        /// <summary>
        /// Determines whether the segment code is equal.
        /// </summary>
        /// <returns>Whether segment code is equal.</returns>
        private bool IsSegmentCodeEqual()
        {
            // A different line count is a change; for example two lines against three returns
            // false at once.
            if (statementDefinition.SegmentCode.Length != editDefinition.SegmentCode.Length)
            {
                // Lines differ in number.
                return false;
            }

            // Compares line by line in order, using ordinal string equality.
            for (int i = 0; i < statementDefinition.SegmentCode.Length; i++)
            {
                // A single differing line is enough to report a change.
                if (statementDefinition.SegmentCode[i] != editDefinition.SegmentCode[i])
                {
                    // Lines differ at index i.
                    return false;
                }
            }

            // Same count and every line matches.
            return true;
        }

        /// <summary>
        /// Determines whether the resources are equal
        /// </summary>
        /// <returns>Whether the resources are equal.</returns>
        private bool AreResourcesEqual()
        {
            // Snapshot of the original's identifiers, in their stored order.
            var definitionResources = statementDefinition.Resources.ToArray();
            // Same projection as OnAccept uses, so both agree on what counts as a change.
            var currentResources = Resources.Where(r => r.IsSelected).Select(r => r.Identifier).ToArray();

            // Order counts: [A, B] against [B, A] is not equal.
            return definitionResources.SequenceEqual(currentResources);
        }

        /// <summary>
        /// Determines whether the input arguments are equal.
        /// </summary>
        /// <returns>Whether input arguments are equal.</returns>
        private bool AreInputArgumentsEqual()
        {
            // Different input counts mean the lists differ.
            if (statementDefinition.Inputs.Length != editDefinition.Inputs.Length)
            {
                // Inputs were added or removed.
                return false;
            }

            // Items are compared by position, so reordering alone makes the lists unequal.
            for (int i = 0; i < statementDefinition.Inputs.Length; i++)
            {
                // Identifier first, so a moved item is found at the earliest differing index.
                if (statementDefinition.Inputs[i].Identifier != editDefinition.Inputs[i].Identifier)
                {
                    // A different item sits at index i.
                    return false;
                }
                else if (statementDefinition.Inputs[i].Name != editDefinition.Inputs[i].Name)
                {
                    // Name differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].Category != editDefinition.Inputs[i].Category)
                {
                    // Category differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].Description != editDefinition.Inputs[i].Description)
                {
                    // Description differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].ArgumentType != editDefinition.Inputs[i].ArgumentType)
                {
                    // Argument type differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].IsRequired != editDefinition.Inputs[i].IsRequired)
                {
                    // Required flag differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].VariableTokenName != editDefinition.Inputs[i].VariableTokenName)
                {
                    // Token name differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].IncludeInArgumentText != editDefinition.Inputs[i].IncludeInArgumentText)
                {
                    // Argument-text flag differs.
                    return false;
                }
                else if (statementDefinition.Inputs[i].SelectionValues.SequenceEqual(editDefinition.Inputs[i].SelectionValues) == false)
                {
                    // Selection values are compared element by element in order.
                    return false;
                }
            }

            // Every input matches in every compared field.
            return true;
        }

        /// <summary>
        /// Determines whether the output arguments are equal.
        /// </summary>
        /// <returns>Whether output arguments are equal.</returns>
        private bool AreOutputArgumentsEqual()
        {
            // Different output counts mean the lists differ.
            if (statementDefinition.Outputs.Length != editDefinition.Outputs.Length)
            {
                // Outputs were added or removed.
                return false;
            }

            // Compared by position, so a move alone makes the lists unequal.
            for (int i = 0; i < statementDefinition.Outputs.Length; i++)
            {
                // Identifier first, as for the inputs.
                if (statementDefinition.Outputs[i].Identifier != editDefinition.Outputs[i].Identifier)
                {
                    // A different output sits at index i.
                    return false;
                }
                else if (statementDefinition.Outputs[i].Name != editDefinition.Outputs[i].Name)
                {
                    // Name differs.
                    return false;
                }
                else if (statementDefinition.Outputs[i].Description != editDefinition.Outputs[i].Description)
                {
                    // Description differs.
                    return false;
                }
                else if (statementDefinition.Outputs[i].ArgumentType != editDefinition.Outputs[i].ArgumentType)
                {
                    // Argument type differs.
                    return false;
                }
                else if (statementDefinition.Outputs[i].DefaultVariableName != editDefinition.Outputs[i].DefaultVariableName)
                {
                    // Default variable name differs.
                    return false;
                }
                else if (statementDefinition.Outputs[i].VariableTokenName != editDefinition.Outputs[i].VariableTokenName)
                {
                    // Token name differs.
                    return false;
                }
            }

            // Every output matches in every compared field.
            return true;
        }

        /// <summary>
        /// Handles the component property changed event.
        /// </summary>
        private void Component_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The check is a plain property-name string, so a type change on an output or the
            // definition also triggers it; that only causes a harmless re-read of the flag.
            if (e.PropertyName == nameof(CustomStatementInputDefinition.ArgumentType))
            {
                // The flag depends on the selected input's type, which can change without the
                // selection changing.
                OnPropertyChanged(nameof(IsSelectedInputSelectionList));
            }
            
            // Update command execution.
            AcceptCommand.RaiseCanExecuteChanged();
        }

        #endregion Constructors
    }
}
