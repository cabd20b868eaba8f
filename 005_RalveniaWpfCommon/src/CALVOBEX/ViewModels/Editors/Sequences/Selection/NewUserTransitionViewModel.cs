using System;
using System.Globalization;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Selection
{
    /// <summary>
    /// Configures a user transition: its name, target state, and whether error codes or a
    /// condition trigger it. The condition is edited on a copy, so a cancel leaves the
    /// transition's own condition as it was.
    /// </summary>
    public class NewUserTransitionViewModel : ViewModelBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ISequenceState state;
        private readonly Func<StatementInstanceItem[]> stateInstanceItemsLookup;

        private string newName;
        private UserTransitionConfiguration transitionConfiguration;
        private int[] errorCodes;
        private ConditionalCollection conditional;
        private ISequenceState selectedState;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand EditConditionalCommand { get; private set; }

        public ISequenceState[] AvailableStates { get; private set; }

        public UserTransitionConfiguration[] AvailableConfigurations { get; private set; }

        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public UserTransitionConfiguration TransitionConfiguration
        {
            get => transitionConfiguration;
            set
            {
                if (UpdateValue(value, ref transitionConfiguration))
                    EditConditionalCommand.RaiseCanExecuteChanged();
            }
        }

        public int[] ErrorCodes
        {
            get => errorCodes;
            set
            {
                // Null becomes an empty array, so ErrorCodes and ErrorCodesText never see null.
                if (UpdateValue(value ?? new int[0], ref errorCodes))
                    OnPropertyChanged(nameof(ErrorCodesText));
            }
        }

        /// <summary>The error codes as a comma separated list; entries that are no number are dropped.</summary>
        public string ErrorCodesText
        {
            get => string.Join(", ", ErrorCodes.Select(c => c.ToString(CultureInfo.InvariantCulture)));
            // Commas, spaces and semicolons all separate codes, and a leading sign is allowed. "3,
            // x;-12  99999999999" gives [3, -12]: "x" and the value past int range fail to parse
            // and are dropped. Setting through ErrorCodes also raises the ErrorCodesText
            // notification.
            set => ErrorCodes = (value ?? string.Empty).Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code) ? (int?)code : null)
                .Where(c => c.HasValue).Select(c => c.Value).ToArray();
        }

        public ConditionalCollection Conditional
        {
            get => conditional;
            // The setter stores a copy, so the collection passed in is never changed by editing
            // here.
            set => UpdateValue(value == null ? null : ConditionalCollection.Copy(value), ref conditional);
        }

        public ISequenceState SelectedState
        {
            get => selectedState;
            set
            {
                if (UpdateValue(value, ref selectedState))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public NewUserTransitionViewModel(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, ISequenceState[] availableStates, ISequenceState state, Func<StatementInstanceItem[]> stateInstanceItemsLookup)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.state = state;
            this.stateInstanceItemsLookup = stateInstanceItemsLookup;

            AvailableStates = availableStates ?? new ISequenceState[0];
            AvailableConfigurations = (UserTransitionConfiguration[])Enum.GetValues(typeof(UserTransitionConfiguration));
            newName = string.Empty;
            // This is set so the ErrorCodesText getter works before anything is assigned.
            errorCodes = new int[0];

            // Only the name and the target state are checked. Neither the configuration nor the
            // error codes and condition are.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => !string.IsNullOrWhiteSpace(NewName) && SelectedState != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
            // The condition editor is available only for the Conditional configuration.
            EditConditionalCommand = new DelegateCommand(OnEditConditional, () => TransitionConfiguration == UserTransitionConfiguration.Conditional);
        }

        private void OnEditConditional()
        {
            // The editor works on another copy and the result is kept only when the editor returns
            // true. The field is written directly, because the setter would copy it again.
            var working = Conditional == null ? new ConditionalCollection(languageService, logService) : ConditionalCollection.Copy(Conditional);
            if (calvoBexPromptService.ShowConditionalCollectionEditor(state, stateInstanceItemsLookup, working))
                conditional = working;
            OnPropertyChanged(nameof(Conditional));
        }
    }
}
