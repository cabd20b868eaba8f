using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
    /// <summary>
    /// Represents the GPL_ModbusRead statement.
    /// </summary>
    public class ModbusReadStatement : StatementDefinitionBase
    {
        /// <summary>
        /// The statement identifier for the new ModbusRead statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_ModbusRead";

        /// <summary>
        /// The Channel Number.
        /// </summary>
        public const string Argument_Channel = "Channel";

        /// <summary>
        /// The Read Mode: Coil, holding Register or Discrete Input.
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// The Index.
        /// </summary>
        public const string Argument_Index = "Index";

        /// <summary>
        /// The read value.
        /// </summary>
        public const string Output_Value = "Value";

        /// <summary>
        /// Create a new instance of the <see cref="ModbusReadStatement"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementDefinitionBase"/></param>
        public ModbusReadStatement(ILanguageService languageService)
            : base(languageService,
                   Statement_Identifier,
                   "Code_ModbusReadStatement_DisplayName",
                   "Code_ModbusReadStatement_Description")
        {
            // Always update the version
            Version           = 2;
            // The category text is translated once when the definition is built.
            Category          = Translate("Code_StatementCategory_Modbus");

            AddInputArgument<int>(Argument_Channel, "Code_ModbusReadStatement_Argument_Channel",
                "Code_InputArgumentCategory_Configuration",true, // required
                                  null);// constraints

            AddInputArgument<ModbusReadMode>(Argument_Mode, "Code_ModbusReadStatement_Argument_Mode",
                "Code_InputArgumentCategory_Configuration", true, // required
                                             null);// constraints

            AddInputArgument<int>(Argument_Index, "Code_ModbusReadStatement_Argument_Index",
                "Code_InputArgumentCategory_Configuration", true, // required
                                  null);// constraints

            // The read value is always an integer output, whatever the mode.
            AddOutputArgument<int>(Output_Value, "Code_ModbusReadStatement_Output_Value");
        }

        /// <summary>
        /// Returns the text that is inserted into descriptive text wherever a variable is used as an input argument.
        /// </summary>
        /// <param name="statementRegistry">The <see cref="IStatementRegistry" /> currently in use; unused for this statement.</param>
        /// <param name="state">The <see cref="ISequenceState" /> to find the current value of relevant variables.</param>
        /// <param name="instance">The <see cref="StatementInstance" /> to get the argument text for.</param>
        /// <returns>
        /// A string representing the statement argument text.
        /// </returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // The summary shows only the index, inserted into a mode-specific template.
            ModbusReadMode mode = instance.GetInputArgument<ModbusReadMode>(Argument_Mode);
            string argumentText = FormatArgumentText(statementRegistry, state, instance, Argument_Index);

            // A mode outside the three cases leaves an empty key, which is then passed to
            // Translate.
            string waitCondition = string.Empty;
            switch (mode)
            {
                case ModbusReadMode.Coil:
                    waitCondition = "Code_ModbusReadStatement_Coil";
                    break;

                case ModbusReadMode.HoldingRegister:
                    waitCondition = "Code_ModbusReadStatement_HoldingRegister";
                    break;

                case ModbusReadMode.DiscreteInput:
                    waitCondition = "Code_ModbusReadStatement_DiscreteInput";
                    break;
            }
            // The template takes only the index as {0}.
            return string.Format(Translate(waitCondition), argumentText);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { ModbusClientResource.ResourceIdentifier };
        }

    }
}
