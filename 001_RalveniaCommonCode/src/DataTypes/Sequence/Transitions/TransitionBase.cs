namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
    using Core.Language;
    using Core.Logging;
    using Core.Serialization;
    using States;

    /// <summary>
    /// Provides the base transition implementation
    /// </summary>
    /// <seealso 
    /// cref="DataTypeBase" />
    /// <seealso cref="IStateTransition" />
    public abstract class TransitionBase : DataTypeBase, IStateTransition
    {
        #region fields

        private ISequenceState target;
        private string targetName;
        private int displaySource;
        private int displaySink;

        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating the name of the type of data
        /// </summary>
        public abstract string TypeName
        {
            get;
        }

        public ISequenceState Target
        {
            get { return this.target; }
            set
            {
                if (this.UpdateValue(value, ref this.target, "Target"))
                {
                    // Runs only when UpdateValue returns true. Setting Target to null empties the
                    // stored name.
                    this.targetName = this.Target?.Name ?? string.Empty;
                }
            }
        }

        public string TargetName
        {
            get
            {
                // The live name of Target wins, so renaming the state shows up here; the stored
                // name is used only while no target is set, such as after OnLoad and before a
                // state is assigned.
                return this.Target == null ? this.targetName : this.Target.Name;
            }
        }

        public int DisplaySource
        {
            get { return this.displaySource; }
            set { this.UpdateValue(value, ref this.displaySource, "DisplaySource"); }
        }

        #endregion

        public int DisplaySink
        {
            get { return this.displaySink; }
            set { this.UpdateValue(value, ref this.displaySink, "DisplaySink"); }
        }

        #region constructor

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="TransitionBase"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public TransitionBase(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService)
        {
        }

        #endregion
        
        /// <summary>
        /// Saves the specified container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="prefix">The prefix.</param>
        public void Save(SerializationContainer container, string prefix)
        {
            // save type information
            SaveTypeInformation(this, container, prefix);

            // save the name
            container.Add(prefix + "_TargetName").Add("Value", this.TargetName);

            // The "_Display", "Source" and "Sink" keys must match those read in OnLoad.
            var display = container.Add(prefix + "_Display");
            display.Add("Source", this.DisplaySource);
            display.Add("Sink", this.DisplaySink);

            // save subclass data
            this.OnSave(container, prefix);
        }

        /// <summary>
        /// Called when loading has been specified
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="prefix">The prefix.</param>
        public override void OnLoad(SerializationContainer container, string prefix = "")
        {
            // load the name
            var nameProperty = container.GetProperty(prefix + "_TargetName");
            // Writes the field, not Target, so the loaded name is kept until a state is assigned.
            this.targetName = nameProperty.GetAttribute<string>("Value");

            var display = container.GetProperty(prefix + "_Display");
            // The display group may be absent; then both positions keep their current values.
            if (display != null)
            {
                // Goes through the setters so UpdateValue sees the change.
                this.DisplaySource = display.GetAttribute<int>("Source");
                this.DisplaySink = display.GetAttribute<int>("Sink");
            }

            // load the base data
            base.OnLoad(container, prefix);
        }
    }
}
