namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
    using Ralvenia.Common.Code.DataTypes.Conditions;
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Serialization;
    using Ralvenia.Common.Core.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class <see cref="UserTransition"/> defines a user transition data type.
    /// </summary>
    [Serializable]
    public class UserTransition : TransitionBase, IUserTransition
    {
        /// <summary>
        /// The user transition configuration.
        /// </summary>
        private UserTransitionConfiguration configuration;

        /// <summary>
        /// The error codes.
        /// </summary>
        private int[] errorCodes;

        /// <summary>
        /// The conditional collection.
        /// </summary>
        private ConditionalCollection conditional;

        /// <summary>
        /// The display name follows the configuration, so it changes whenever the configuration
        /// does and is never stored itself.
        /// </summary>
        [IgnoreDataMember]
        public override string TypeName => TranslateEnumeration(this.Configuration);

        /// <inheritdoc />
        public UserTransitionConfiguration Configuration
        {
            get
            {
                return this.configuration;
            }

            set
            {
                // TypeName is derived from the configuration, so its change is raised only when
                // UpdateValue reports that the value really changed.
                if (this.UpdateValue(value, ref this.configuration))
                {
                    this.OnPropertyChanged("TypeName");
                }
            }
        }

        /// <inheritdoc />
        public int[] ErrorCodes
        {
            get
            {
                return this.errorCodes;
            }

            set
            {
                this.UpdateValue(value, ref this.errorCodes);
            }
        }

        /// <inheritdoc />
        public ConditionalCollection Conditional
        {
            get
            {
                return this.conditional;
            }

            set
            {
                // A null assignment is ignored, so the collection is never null after construction
                // and the save and load paths can use it without checks.
                if (value != null)
                {
                    var conditions = this.conditional;
                    if (conditions != null)
                    {
                        // Unhook the old collection first so that a replaced collection no longer
                        // raises changes on this transition.
                        conditions.PropertyChanged -= this.Conditional_PropertyChanged;
                    }

                    this.UpdateValue(value, ref this.conditional);
                    if (value != null)
                    {
                        // Re-raise inner condition changes as a change of Conditional, so
                        // listeners on the transition see edits made inside the collection.
                        value.PropertyChanged += this.Conditional_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTransition"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public UserTransition(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Goes through the property so that the TypeName change is raised as well.
            this.Configuration = UserTransitionConfiguration.Conditional;
            // Starts empty rather than null, because saving reads Length without a null check.
            this.errorCodes = new int[] { };
            this.conditional = new ConditionalCollection(languageService, logService);
            // The field is set directly here, so the handler is attached by hand instead of
            // through the setter.
            this.conditional.PropertyChanged += this.Conditional_PropertyChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTransition"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="copy">The transition to copy.</param>
        public UserTransition(ILanguageService languageService, ILogService logService, IUserTransition copy)
            : this(languageService, logService)
        {
            this.Name = copy.Name;
            this.Target = copy.Target;
            this.Configuration = copy.Configuration;
            // The array reference is taken over as it is, not copied, so both transitions share
            // one array until one of them is given a new one.
            this.errorCodes = copy.ErrorCodes;
            // The conditions are copied, and the setter moves the change handler onto the copy.
            this.Conditional = ConditionalCollection.Copy(copy.Conditional);
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        public override void OnSave(SerializationContainer container, string prefix = "")
        {
            // The base data is written after the configuration, error codes and conditions; OnLoad
            // reads them in the same order.
            container.Add(prefix + "Configuration").Add("Value", this.configuration);
            this.SaveErrorInformation(container, prefix);
            this.SaveConditionalInformation(container, prefix);

            base.OnSave(container, prefix);
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        public override void OnLoad(SerializationContainer container, string prefix = "")
        {
            // A file without a configuration loads as Conditional.
            this.Configuration = container.GetProperty(prefix + "Configuration")?.GetAttribute<UserTransitionConfiguration>("Value") ?? UserTransitionConfiguration.Conditional;
            this.LoadErrorInformation(container, prefix);
            this.LoadConditionalInformation(container, prefix);

            base.OnLoad(container, prefix);
        }

        /// <summary>
        /// Saves the error information.
        /// </summary>
        /// <param name="container">The container to save into.</param>
        /// <param name="prefix">The prefix.</param>
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        private void SaveErrorInformation(SerializationContainer container, string prefix)
        {
            // The count is written first so loading knows how many ErrorCode_i entries to read.
            // For example, codes {5, 9} give ErrorCodeCount 2, ErrorCode_0 5 and ErrorCode_1 9.
            container.Add(prefix + "ErrorCodeCount").Add("Value", this.errorCodes.Length);
            for (int i = 0; i < this.errorCodes.Length; i++)
            {
                container.Add(prefix + "ErrorCode_" + StringUtils.ToString(i)).Add("Value", this.errorCodes[i]);
            }
        }

        /// <summary>
        /// Loads the error information.
        /// </summary>
        /// <param name="container">The container to load from.</param>
        /// <param name="prefix">The prefix.</param>
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        private void LoadErrorInformation(SerializationContainer container, string prefix)
        {
            // Load number of errors to process
            int count = container.GetProperty(prefix + "ErrorCodeCount").GetAttribute<int>("Value");

            // Process each error
            List<int> codes = new List<int>();
            // With a count of zero the loop does not run and the codes become an empty array.
            for (int i = 0; i < count; i++)
            {
                int errorCode = container.GetProperty(prefix + "ErrorCode_" + StringUtils.ToString(i)).GetAttribute<int>("Value");
                codes.Add(errorCode);
            }

            // The field is set directly, so loading raises no property change for the error codes.
            this.errorCodes = codes.ToArray();
        }

        /// <summary>
        /// Saves the conditional information.
        /// </summary>
        /// <param name="container">The container to save to.</param>
        /// <param name="prefix">The prefix.</param>
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        private void SaveConditionalInformation(SerializationContainer container, string prefix)
        {
            var cprop = container.Add(prefix + "Condition");
            this.conditional.Save(cprop);
        }

        /// <summary>
        /// Loads the conditional information.
        /// </summary>
        /// <param name="container">The container to load from.</param>
        /// <param name="prefix">The prefix.</param>
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        private void LoadConditionalInformation(SerializationContainer container, string prefix)
        {
            var cprop = container.GetProperty(prefix + "Condition");
            // The conditions are loaded into the existing collection, which keeps its change
            // handler attached.
            this.conditional.Load(cprop);
        }

        /// <summary>
        /// Event handler for conditional property change events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Conditional_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("Conditional");
        }
    }
}
