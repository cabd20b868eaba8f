using System;
using System.Collections.Generic;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Conditionals
{
    /// <summary>
    /// Edits one operand of a condition: its kind (constant, number, expression, variable, signal,
    /// error response or statement output) and its value. Accepting builds a new item of the
    /// chosen kind; cancelling hands back the original item.
    /// </summary>
    public class ConditionalItemViewModel : ViewModelBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IStatementRegistry statementRegistry;
        private readonly ISequenceState state;
        private readonly IEnumerable<StatementInstanceItem> stateInstances;
        /// <summary>
        /// The original item is never modified. Accepting builds a new instance, and cancelling
        /// hands this one back unchanged.
        /// </summary>
        private readonly ConditionalItemBase originalItem;

        /// <summary>
        /// Each kind has its own backing field. Switching the kind back and forth keeps the values
        /// already typed for the other kinds, and accept reads only the field of the chosen kind.
        /// </summary>
        private Type selectedKind;
        private ConditionalConstant constant;
        private double number;
        private string expression;
        private string variableName;
        private int signalNumber;
        private ConditionalErrorResponse response;
        private OutputArgumentReference outputReference;

        /// <summary>Called with true when the item was changed (accept) and false on cancel.</summary>
        public Action<bool> Close { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SelectOutputCommand { get; private set; }

        /// <summary>The edited item after accept; the original item otherwise.</summary>
        public ConditionalItemBase EditedItem { get; private set; }

        public Type[] AvailableKinds { get; } = new[]
        {
            typeof(ConditionalItemConstant), typeof(ConditionalItemNumber), typeof(ConditionalItemExpression), typeof(ConditionalItemNumericVariable),
            typeof(ConditionalItemSignal), typeof(ConditionalItemErrorResponse), typeof(ConditionalItemOutputArgument)
        };

        public ConditionalConstant[] AvailableConstants { get; } = (ConditionalConstant[])Enum.GetValues(typeof(ConditionalConstant));

        public ConditionalErrorResponse[] AvailableResponses { get; } = (ConditionalErrorResponse[])Enum.GetValues(typeof(ConditionalErrorResponse));

        public Type SelectedKind
        {
            get => selectedKind;
            set
            {
                if (UpdateValue(value, ref selectedKind))
                {
                    // Select output is enabled only for the output argument kind, so its state
                    // must follow every kind change.
                    SelectOutputCommand.RaiseCanExecuteChanged();
                    AcceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ConditionalConstant Constant { get => constant; set => UpdateValue(value, ref constant); }
        public double Number { get => number; set => UpdateValue(value, ref number); }
        public string Expression { get => expression; set => UpdateValue(value, ref expression); }
        public string VariableName { get => variableName; set => UpdateValue(value, ref variableName); }
        public int SignalNumber { get => signalNumber; set => UpdateValue(value, ref signalNumber); }
        public ConditionalErrorResponse Response { get => response; set => UpdateValue(value, ref response); }

        /// <summary>Text of the chosen statement output.</summary>
        public string OutputText => outputReference == null ? string.Empty
            : OutputArgumentReference.GetDisplayText(languageService, statementRegistry, state, outputReference);

        public ConditionalItemViewModel(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, ISequenceState state, IEnumerable<StatementInstanceItem> stateInstances, ConditionalItemBase item)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.statementRegistry = statementRegistry;
            this.state = state;
            this.stateInstances = stateInstances;
            originalItem = item;
            EditedItem = item;

            AcceptCommand = new DelegateCommand(OnAccept, () => SelectedKind != null);
            CancelCommand = new DelegateCommand(OnCancel);
            SelectOutputCommand = new DelegateCommand(OnSelectOutput, () => SelectedKind == typeof(ConditionalItemOutputArgument));

            Load(item);
        }

        private void Load(ConditionalItemBase item)
        {
            // Load writes the fields directly rather than the properties, so no change
            // notifications fire during construction. Only the field matching the item's kind is
            // filled; the others keep their defaults.
            switch (item)
            {
                case ConditionalItemConstant c: constant = c.Constant; break;
                case ConditionalItemNumber n: number = n.Number; break;
                case ConditionalItemExpression e: expression = e.Expression; break;
                case ConditionalItemNumericVariable v: variableName = v.VariableName; break;
                case ConditionalItemSignal s: signalNumber = s.SignalNumber; break;
                case ConditionalItemErrorResponse r: response = r.Response; break;
                case ConditionalItemOutputArgument o: outputReference = o.Reference; break;
            }
            // A null item starts as a number. Any other item keeps its own runtime type, even one
            // not listed in AvailableKinds.
            selectedKind = item?.GetType() ?? typeof(ConditionalItemNumber);
        }

        private void OnSelectOutput()
        {
            // A cancelled prompt or a null selection keeps the previous reference.
            if (calvoBexPromptService.ShowOutputArgumentSelectionUI(stateInstances, out var selection) && selection != null)
            {
                outputReference = selection.CreateReference();
                // OutputText is computed from the reference, so it has to be notified by hand.
                OnPropertyChanged(nameof(OutputText));
            }
        }

        private void OnAccept()
        {
            // Every type in AvailableKinds needs a public constructor taking (ILanguageService,
            // ILogService); otherwise Activator throws here.
            var item = (ConditionalItemBase)Activator.CreateInstance(SelectedKind, languageService, logService);
            switch (item)
            {
                case ConditionalItemConstant c: c.Constant = Constant; break;
                case ConditionalItemNumber n: n.Number = Number; break;
                case ConditionalItemExpression e: e.Expression = Expression; break;
                case ConditionalItemNumericVariable v: v.VariableName = VariableName; break;
                case ConditionalItemSignal s: s.SignalNumber = SignalNumber; break;
                case ConditionalItemErrorResponse r: r.Response = Response; break;
                // The reference can still be null if no output was ever chosen, because accept
                // does not check it.
                case ConditionalItemOutputArgument o: o.Reference = outputReference; break;
            }
            // The caller has to put EditedItem in place of the original itself.
            EditedItem = item;
            Close?.Invoke(true);
        }

        private void OnCancel()
        {
            EditedItem = originalItem;
            Close?.Invoke(false);
        }
    }
}
