/*
 * Defines a statement that captures a numeric variable into a double output named "Value", with an
 * optional local reference name. The constructor registers three inputs and the output.
 * IsInputArgumentVisible hides the local reference name until the force flag is set, and
 * StatementArgumentText builds the label from the same two settings.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    public class CaptureNumericVariableStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_CaptureNumericVariable";

        #endregion

        #region input arguments identification

        /// <summary>
        /// Identifier of the numeric variable link input, which the editor always shows.
        /// </summary>
        public const string Argument_Variable = "Variable";

        /// <summary>
        /// Identifier of the boolean that switches on the local reference name; both the visibility
        /// rule and the label text read it.
        /// </summary>
        public const string Argument_ForceVariableName = "ForceVariableName";

        /// <summary>
        /// Identifier of the local reference name input, shown only while the force flag is true.
        /// </summary>
        public const string Argument_LocalReferenceName = "LocalReferenceName";

        #endregion

        #region output argument identification

        /// <summary>
        /// Identifier of the double output that carries the captured value.
        /// </summary>
        public const string Output_Value = "Value";

        #endregion   

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="CaptureNumericVariableStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public CaptureNumericVariableStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_CaptureNumericVariable_DisplayName",
                  "Code_CaptureNumericVariable_Description")
        {
            Category = Translate("Code_StatementCategory_General");

            AddInputArgument<GplNumericVariableLink>(Argument_Variable, "Code_CaptureNumericVariable_Argument_Variable", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<bool>(Argument_ForceVariableName, "Code_CaptureNumericVariable_Argument_ForceVariableName", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<string>(Argument_LocalReferenceName, "Code_CaptureNumericVariable_Argument_LocalReferenceName", "Code_InputArgumentCategory_Configuration", true);

            AddOutputArgument<double>(Output_Value, "Code_CaptureNumericVariable_Output_Value");
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // These two inputs are shown regardless of the current settings.
            if (argumentIdentifier == Argument_Variable || argumentIdentifier == Argument_ForceVariableName)
            {
                return true;
            }

            var isVisible = false;

            var forceVariableName = instance.GetInputArgument<bool>(Argument_ForceVariableName);
            // Any identifier other than the three inputs falls through to false.
            if (forceVariableName && argumentIdentifier == Argument_LocalReferenceName)
            {
                isVisible = true;
            }

            return isVisible;
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var variableName = instance.GetInputArgument<GplNumericVariableLink>(Argument_Variable)?.Name ?? Translate("Code_CaptureNumericVariable_UndefinedVariable");


            // Example: variable Count with force set and local name c gives "Count [c]"; with
            // force cleared the label is just "Count". A null local name concatenates as empty,
            // giving "Count []".
            if (instance.GetInputArgument<bool>(Argument_ForceVariableName)) 
            {
                var localName = instance.GetInputArgument<string>(Argument_LocalReferenceName);
                variableName += " [" + localName + "]";
            }

            return variableName;
        }
        #endregion
    }
}
