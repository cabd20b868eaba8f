using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
    /// <summary>
    /// Represents the GPL_ModbusSet statement.
    /// </summary>
    public class ModbusSetStatement : StatementDefinitionBase
    {
        /// <summary>
        /// The statement identifier for the new ModbusSet statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_ModbusSet";

        /// <summary>
        /// The Channel Number.
        /// </summary>
        public const string Argument_Channel = "Channel";

        /// <summary>
        /// Set mode: Coil or Holding Register.
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// Argument for Index.
        /// </summary>
        public const string Argument_Index = "Index";

        /// <summary>
        /// Argument for Value in Coil mode.
        /// </summary>
        public const string Argument_CoilValue = "CoilValue";

        /// <summary>
        /// Argument for Value in Holding Register mode.
        /// </summary>
        public const string Argument_HoldingRegisterValue = "HoldingRegisterValue";

        /// <summary>
        /// For Coil <see cref="Argument_WaitValueApplied"/>mode.
        /// </summary>
        public const string Argument_WaitValueApplied = "Wait Value Applied";

       

        /// <summary>
        /// Create a new instance of the <see cref="ModbusSetStatement"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementDefinitionBase"/></param>
        public ModbusSetStatement(ILanguageService languageService)
            : base(languageService,
                   Statement_Identifier,
                   "Code_ModbusSetStatement_DisplayName",
                   "Code_ModbusSetStatement_Description")
        {
            // Always update the version
            Version           = 2;
            // The category text is translated once when the definition is built.
            Category          = Translate("Code_StatementCategory_Modbus");

            AddInputArgument<int>(Argument_Channel, "Code_ModbusSetStatement_Argument_Channel",
                "Code_InputArgumentCategory_Configuration",true, null);// constraints

            AddInputArgument<ModbusSetMode>(Argument_Mode, "Code_ModbusSetStatement_Argument_Mode",
                "Code_InputArgumentCategory_Configuration", true, // required
                                            null);// constraints

            AddInputArgument<int>(Argument_Index, "Code_ModbusSetStatement_Argument_Index",
                "Code_InputArgumentCategory_Configuration", true, // required
                                  null);// constraints

            AddInputArgument<bool>(Argument_CoilValue, "Code_ModbusSetStatement_Argument_CoilValue",
                "Code_InputArgumentCategory_Operation", true, // required
                                   null);// constraints

            AddInputArgument<int>(Argument_HoldingRegisterValue, "Code_ModbusSetStatement_Argument_HoldingRegisterValue",
                "Code_InputArgumentCategory_Operation", true, null);// constraints

            // This identifier contains spaces, unlike the other argument names; saved instances
            // look it up by this exact text.
            AddInputArgument<bool>(Argument_WaitValueApplied, "Code_ModbusSetStatement_Argument_WaitValueApplied",
                "Code_InputArgumentCategory_Operation", true, null);// constraints

            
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

            var mode = instance.GetInputArgument<ModbusSetMode>(Argument_Mode);

            switch (argumentIdentifier)
            {
                case Argument_Mode:
                case Argument_Index:
                case Argument_Channel:
                    visible = true;
                    break;
                case Argument_CoilValue:
                case Argument_WaitValueApplied:
                    // The wait option is shown only in coil mode, together with the coil value.
                    visible = mode == ModbusSetMode.Coil;
                    break;
                case Argument_HoldingRegisterValue:
                    // Only holding register mode shows the integer value.
                    visible = mode == ModbusSetMode.HoldingRegister;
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
            // Any mode other than Coil is treated as holding register here.
            ModbusSetMode mode = instance.GetInputArgument<ModbusSetMode>(Argument_Mode);
            string argumentTextIndex = FormatArgumentText(statementRegistry, state, instance, Argument_Index);
            string waitCondition = mode == ModbusSetMode.Coil ? "Code_ModbusSetStatement_Coil" : "Code_ModbusSetStatement_HoldingRegister";
            var coil = mode == ModbusSetMode.Coil;
            string argumentTextCoilOrHoldingValue;
             
            if (coil)
            {
                // A coil value is shown as a bool literal, not as formatted argument text.
                argumentTextCoilOrHoldingValue = StringUtils.ToString(instance.GetInputArgument<bool>(Argument_CoilValue));
            }
            else
            {
                // A holding register value may be a variable, so it is formatted through the
                // registry and state.
                argumentTextCoilOrHoldingValue = FormatArgumentText(statementRegistry, state, instance, Argument_HoldingRegisterValue);
            }
            
            // The template takes the index as {0} and the value as {1}.
            return string.Format(Translate(waitCondition), argumentTextIndex, argumentTextCoilOrHoldingValue);
        }
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { ModbusClientResource.ResourceIdentifier };
        }
    }
}
