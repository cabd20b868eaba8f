/*
 * Presents one input argument of a statement instance for editing and picks the right editor
 * through type flags such as IsInteger or IsSelectionHelper. Each typed value property reads and
 * writes InputArgumentInstance directly and raises its own change notification. When the instance
 * reports a change to "Value", NotifyPropertyChanged re-raises change for the output-link flags
 * and for each value property whose type flag is true. SelectReference and SelectFromEditorContext
 * detach that listener while a prompt runs. During that time, only the setters' own notifications
 * reach the view. Arguments whose type is ConditionalCollection never get the re-notification.
 */
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

using InputArgumentDefinitionBase = Ralvenia.Common.Code.Statements.Definition.Inputs.InputArgumentDefinition;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    public class InputArgumentInstanceItemCore : PropertyNotifierBase
    {
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly GplProject project;
        private readonly StatementInstance parent;

        private bool isInError;

        public int SortOrder { get; private set; }

        public InputArgumentDefinitionBase InputArgumentDefinition { get; private set; }
        public InputArgumentInstance InputArgumentInstance { get; private set; }

        public bool IsInError { get { return isInError; } set { UpdateValue(value, ref isInError); } }
        public string DisplayName => InputArgumentDefinition.DisplayName;
        public string Description => InputArgumentDefinition.Description;
        public string Category => InputArgumentDefinition.Category;
        public Type DataType => InputArgumentDefinition.DataType;
        /// <summary>
        /// An int argument that has a selection helper is not treated as an integer. In that case
        /// IsInteger is false and IsSelectionHelper is true, so the view shows a selection editor
        /// instead of a number box.
        /// </summary>
        public bool IsInteger => (InputArgumentDefinition.DataType == typeof(int)) && (InputArgumentDefinition.SelectionHelper == null);
        public int IntegerValue
        {
            get { return InputArgumentInstance.GetValue<int>(); }
            set { InputArgumentInstance.SetValue<int>(value); OnPropertyChanged(); }
        }

        public bool IsIntegerArray => InputArgumentDefinition.DataType == typeof(int[]);
        public int[] IntegerArrayValue
        {
            get { return InputArgumentInstance.GetValue<int[]>(); }
            set { InputArgumentInstance.SetValue<int[]>(value); OnPropertyChanged(); }
        }

        public bool IsDouble => InputArgumentDefinition.DataType == typeof(double);
        public double DoubleValue
        {
            get { return InputArgumentInstance.GetValue<double>(); }
            set { InputArgumentInstance.SetValue<double>(value); OnPropertyChanged(); }
        }

        public bool IsDoubleArray => InputArgumentDefinition.DataType == typeof(double[]);
        public double[] DoubleArrayValue
        {
            get { return InputArgumentInstance.GetValue<double[]>(); }
            set { InputArgumentInstance.SetValue<double[]>(value); OnPropertyChanged(); }
        }

        public bool IsString => InputArgumentDefinition.DataType == typeof(string);
        public string StringValue
        {
            get { return InputArgumentInstance.GetValue<string>(); }
            set { InputArgumentInstance.SetValue<string>(value); OnPropertyChanged(); }
        }

        public bool IsBoolean => InputArgumentDefinition.DataType == typeof(bool);
        public bool BooleanValue
        {
            get { return InputArgumentInstance.GetValue<bool>(); }
            set { InputArgumentInstance.SetValue<bool>(value); OnPropertyChanged(); }
        }

        public bool IsSelectionHelper => InputArgumentDefinition.SelectionHelper != null;
        public string[] SelectionValues { get; private set; }
        public string SelectionValue
        {
            get
            {
                // Maps the stored value to its display text. An empty string is returned when
                // there is no helper or when GetDisplay yields null.
                return InputArgumentDefinition.SelectionHelper?.GetDisplay(InputArgumentInstance.GetValue<object>()) ?? string.Empty;
            }

            // Converts the chosen display text back to its underlying value before storing it.
            // With no helper, nothing is stored, but the change notification is still raised.
            set
            {
                var selectionHelper = InputArgumentDefinition.SelectionHelper;
                if (selectionHelper != null)
                {
                    object underlyingType = selectionHelper.GetValue(value);
                    InputArgumentInstance.SetValue<object>(underlyingType);
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True for any data type that implements or derives from ILinkableType, not only for the
        /// interface itself.
        /// </summary>
        public bool IsReference => typeof(ILinkableType).IsAssignableFrom(InputArgumentDefinition.DataType);
        public ILinkableType ReferenceValue
        {
            get { return InputArgumentInstance.GetValue<ILinkableType>(); }
            set { InputArgumentInstance.SetValue<ILinkableType>(value); OnPropertyChanged(); }
        }

        public bool IsOutputLink => InputArgumentInstance.IsOutputLink;
        public bool IsNotOutputLink => !IsOutputLink;

        public bool IsConditional => InputArgumentDefinition.DataType == typeof(ConditionalCollection);


        public InputArgumentInstanceItemCore(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            GplProject project, StatementInstance parent, InputArgumentDefinitionBase inputArgumentDefinition, InputArgumentInstance inputArgumentInstance, int sortOrder)
            : base(languageService, logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;

            this.project = project;
            this.parent = parent;

            InputArgumentDefinition = inputArgumentDefinition;
            InputArgumentInstance = inputArgumentInstance;
            SortOrder = sortOrder;

            // SelectionValues is filled only here, so it stays null for arguments without a
            // selection helper.
            if (IsSelectionHelper)
                InitializeEnumeration();
           
            // This subscription keeps the view in step when the instance's value is changed
            // elsewhere, for example by ClearOutputLink.
            InputArgumentInstance.PropertyChanged += InputArgumentInstance_PropertyChanged;
        }

        private void InputArgumentInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Value" changes are forwarded. Other instance property changes are ignored.
            if ((e.PropertyName == "Value") && !IsConditional)
                NotifyPropertyChanged();
        }

        /// <summary>
        /// Several flags can be true at once; for instance, a reference type can also pass
        /// IsReference alongside another check. Each true flag gets its own notification.
        /// </summary>
        protected virtual void NotifyPropertyChanged()
        {
            OnPropertyChanged(nameof(IsOutputLink)); OnPropertyChanged(nameof(IsNotOutputLink));
            if (IsDouble) OnPropertyChanged(nameof(DoubleValue));
            if (IsDoubleArray) OnPropertyChanged(nameof(DoubleArrayValue));
            if (IsIntegerArray) OnPropertyChanged(nameof(IntegerArrayValue));
            if (IsInteger) OnPropertyChanged(nameof(IntegerValue));
            if (IsString) OnPropertyChanged(nameof(StringValue));
            if (IsBoolean) OnPropertyChanged(nameof(BooleanValue));
            if (IsSelectionHelper) OnPropertyChanged(nameof(SelectionValue));
            if (IsReference) OnPropertyChanged(nameof(ReferenceValue));
        }
        private void InitializeEnumeration()
        {
            var selectionHelper = InputArgumentDefinition.SelectionHelper;
            if (selectionHelper != null)
            {
                SelectionValues = selectionHelper.GetDisplayList();
            }
        }

        /// <summary>
        /// Passes the argument's declared data type to Reset on the instance.
        /// </summary>
        public void ClearOutputLink() => InputArgumentInstance.Reset(DataType);

        public void SelectReference()
        {
            // The listener is detached so that changes made through this wrapper during the prompt
            // do not also trigger the full re-notification set.
            InputArgumentInstance.PropertyChanged -= InputArgumentInstance_PropertyChanged;

            this.calvoBexPromptService.ShowSelectReferenceUI(this, parent, project);

            InputArgumentInstance.PropertyChanged += InputArgumentInstance_PropertyChanged;
        }

        public void SelectFromEditorContext()
        {
            // A null or empty edit context returns before the listener is detached, so the
            // subscription is untouched.
            string editContext = InputArgumentDefinition.EditContext;
            if (string.IsNullOrEmpty(editContext)) return;

            InputArgumentInstance.PropertyChanged -= InputArgumentInstance_PropertyChanged;
            switch (editContext)
            {
                // Scalar signal contexts wrap the current integer in a one-element array. A result
                // is accepted only if it holds exactly one value. For example, if two signals are
                // picked, the length is 2 and IntegerValue stays unchanged.
                case "InputSignal":
                    // Across the four cases, the first flag is true for the array contexts and the
                    // second flag is true for the output contexts.
                    if (this.calvoBexPromptService.ShowIOSelection(false, false, new[] { IntegerValue }, out int[] generalResult) && generalResult.Length == 1)
                        IntegerValue = generalResult.First();
                    break;
                case "InputArraySignal":
                    // Array contexts accept the returned array at any length, including empty.
                    if (this.calvoBexPromptService.ShowIOSelection(true, false, IntegerArrayValue, out int[] inputResult))
                        IntegerArrayValue = inputResult;
                    break;
                case "OutputSignal":
                    if (this.calvoBexPromptService.ShowIOSelection(false, true, new[] { IntegerValue }, out int[] outputScalarResult) && outputScalarResult.Length == 1)
                        IntegerValue = outputScalarResult.First();
                    break;
                case "OutputArraySignal":
                    if (this.calvoBexPromptService.ShowIOSelection(true, true, IntegerArrayValue, out int[] outputResult))
                        IntegerArrayValue = outputResult;
                    break;
            }
            // An unrecognised edit context changes nothing and only reaches this point, where the
            // listener is re-attached.
            InputArgumentInstance.PropertyChanged += InputArgumentInstance_PropertyChanged;
        }
    }
}
