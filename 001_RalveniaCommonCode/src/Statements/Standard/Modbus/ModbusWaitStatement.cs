using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

using System;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
    /// <summary>
    /// Represents the GPL_ModbusWait statement.
    /// </summary>
    public class ModbusWaitStatement : StatementDefinitionBase
    {
        /// <summary>
        /// The statement identifier for the new ModbusWait statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_ModbusWait";

        /// <summary>
        /// The Channel Number.
        /// </summary>
        public const string Argument_Channel = "Channel";

        /// <summary>
        /// The Mode. RegisterHolding, coil, discrete input.
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// Argument for Index.
        /// </summary>
        public const string Argument_Index = "Index";

        /// <summary>
        /// Argument for Value in Holding Register mode.
        /// </summary>
        public const string Argument_NumericValue = "NumericValue";

        /// <summary>
        /// Argument for Value in Coil and Discrete Input mode.
        /// </summary>
        public const string Argument_Value = "Value";

        

        /// <summary>
        /// Create a new instance of the <see cref="ModbusWaitStatement"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementDefinitionBase"/></param>
        public ModbusWaitStatement(ILanguageService languageService)
            : base(languageService,
                   Statement_Identifier,
                   "Code_ModbusWaitStatement_DisplayName",
                   "Code_ModbusWaitStatement_Description")
        {
            // Always update the version
            Version           = 3;
            // The category text is translated once when the definition is built.
            Category          = Translate("Code_StatementCategory_Modbus");

            AddInputArgument<int>(Argument_Channel,
                                  "Code_ModbusWaitStatement_Argument_Channel",
                                  "Code_InputArgumentCategory_Configuration",
                                  true, // required
                                  null);// constraints

            // All five arguments are required, including Value and NumericValue, even though only
            // one of them is shown per mode.
            AddInputArgument<ModbusWaitMode>(Argument_Mode,
                                             "Code_ModbusWaitStatement_Argument_Mode",
                                             "Code_InputArgumentCategory_Configuration",
                                             true, // required
                                             null);// constraints

            AddInputArgument<int>(Argument_Index,
                                  "Code_ModbusWaitStatement_Argument_Index",
                                  "Code_InputArgumentCategory_Configuration",
                                  true, // required
                                  null);// constraints

            // Value is the bool compared in coil and discrete input modes.
            AddInputArgument<bool>(Argument_Value,
                                   "Code_ModbusWaitStatement_Argument_Value",
                                   "Code_InputArgumentCategory_Operation",
                                   true, // required
                                   null);// constraints

            // NumericValue is the double compared in holding register mode.
            AddInputArgument<double>(Argument_NumericValue,
                                    "Code_ModbusWaitStatement_Argument_NumericValue",
                                    "Code_InputArgumentCategory_Configuration",
                                    true, // required
                                    null);// constraints
            
        }

        /// <summary>
        /// Determines whether or not an input argument should be shown in the user interface.
        /// </summary>
        /// <param name="argumentIdentifier">The identifier of the input argument to check the visibility of.</param>
        /// <param name="instance">The statement instance to check the visibility for.</param>
        /// <returns>True if the argument should be displayed, otherwise False.</returns>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Arguments not listed in the switch stay hidden.
            var visible = false;

            // Mode is read from the instance so visibility follows the current selection.
            var mode = instance.GetInputArgument<ModbusWaitMode>(Argument_Mode);

            switch (argumentIdentifier)
            {
                case Argument_Mode:
                case Argument_Index:
                case Argument_Channel:
                    visible = true;
                    break;
                case Argument_Value:
                    // Coil and discrete input both wait on a bool.
                    visible = mode == ModbusWaitMode.Coil || mode == ModbusWaitMode.DiscreteInput;
                    break;
                case Argument_NumericValue:
                    // Only holding register mode waits on a number.
                    visible = mode == ModbusWaitMode.HoldingRegister;
                    break;
            }

           
            return visible;
        }

        /// <summary>
        /// Returns the text that is inserted into descriptive text wherever a variable is used as an input argument.
        /// </summary>
        /// <param name="statementRegistry">The <see cref="T:Ralvenia.Common.Code.Statements.Registry.IStatementRegistry" /> currently in use; unused for this statement.</param>
        /// <param name="state">The <see cref="T:Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState" /> to find the current value of relevant variables.</param>
        /// <param name="instance">The <see cref="T:Ralvenia.Common.Code.Statements.Instances.StatementInstance" /> to get the argument text for.</param>
        /// <returns>
        /// A string representing the statement argument text.
        /// </returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // Builds the summary text from a translated template holding the index and the awaited
            // value.
            ModbusWaitMode mode = instance.GetInputArgument<ModbusWaitMode>(Argument_Mode);
            string argumentText = FormatArgumentText(statementRegistry, state, instance, Argument_Index);

            // A mode outside the three cases leaves an empty key, which is then passed to
            // Translate.
            string waitCondition = string.Empty;
            switch (mode)
            {
                case ModbusWaitMode.Coil:
                    waitCondition = "Code_ModbusWaitStatement_Coil";
                    break;

                case ModbusWaitMode.HoldingRegister:
                    waitCondition = "Code_ModbusWaitStatement_HoldingRegister";
                    break;

                case ModbusWaitMode.DiscreteInput:
                    waitCondition = "Code_ModbusWaitStatement_DiscreteInput";
                    break;
            }

            string argumentValue = string.Empty;

            // The value shown follows the mode, so the hidden argument never appears in the text.
            switch (mode)
            {
                case ModbusWaitMode.Coil:
                case ModbusWaitMode.DiscreteInput:
                    argumentValue = StringUtils.ToString(instance.GetInputArgument<bool>(Argument_Value));
                    break;
                case ModbusWaitMode.HoldingRegister:
                    argumentValue = StringUtils.ToString(instance.GetInputArgument<double>(Argument_NumericValue));
                    break;
              
            }

           
            // The translated template takes the index as {0} and the value as {1}.
            return string.Format(Translate(waitCondition), argumentText, argumentValue);       
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { ModbusClientResource.ResourceIdentifier };
        }
    }
}
