#region Using Directives

using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Core.Serialization;

using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.DataTypes;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    /// <summary>
    /// The ConditionalStatementBase class is used to represent common elements for all statements that deal with conditions/conditionals.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementDefinitionBase">the StatementDefinitionBase class</seealso>
    public abstract class ConditionalStatementBase : StatementDefinitionBase
    {
        #region Fields

        /// <summary>
        /// This keeps its own copy of the language service, although this class does not use it
        /// directly.
        /// </summary>
        private readonly ILanguageService languageService;

        #endregion

        #region Constants

        /// <summary>
        /// The constant for the input argument containing the conditional item.
        /// </summary>
        public const string Argument_Condition = "Condition";

        #endregion

        #region Constructors 

        /// <summary>
        /// Creates a new instance of the <see cref="ConditionalStatementBase"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="identifier">The statement identifier.</param> 
        /// <param name="displayName">The display name language identifier.</param>
        /// <param name="description">The statement description language identifier.</param>
        public ConditionalStatementBase(ILanguageService languageService, string identifier, string displayName, string description)
            : base(languageService, identifier, displayName, description)
        {
            this.languageService = languageService;
        }

        #endregion

        #region Overridden Public Methods 

        /// <summary>
        /// Gets the text for the statement argument displayed on the view.
        /// </summary>
        /// <param name="statementRegistry">The registry containing the statements.</param>
        /// <param name="state">The state associated with the statement.</param>
        /// <param name="instance">The instance of the statement to get the argument information.</param>
        /// <returns>
        /// Returns the text for the statement argument displayed on the view.
        /// </returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // Statements without a Condition argument show empty text instead of failing when they
            // read the collection.
            if (instance.FindInputArgument(Argument_Condition) == null)
            {
                return string.Empty;
            }

            // Each condition item supplies its own display text, which can depend on the registry
            // and the state. ConditionalFormatter joins these pieces into a single label.
            return ConditionalFormatter.Format(instance.GetInputArgument<ConditionalCollection>(Argument_Condition), (item) => { return item.GetDisplayText(statementRegistry, state); });
        }

        #endregion
    }
}
