using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
    /// <summary>
    /// The GPL_StopModbusClient statement.
    /// </summary>
    public class StopModbusClientStatement : StatementDefinitionBase
    {
        /// <summary>
        /// The statement identifier for the new StopModbusClient statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_StopModbusClient";

        /// <summary>
        /// The Channel Number.
        /// </summary>
        public const string Argument_Channel = "Channel";

        /// <summary>
        /// Create a new instance of the <see cref="StopModbusClientStatement"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementDefinitionBase"/></param>
        public StopModbusClientStatement(ILanguageService languageService)
            : base(languageService,
                   Statement_Identifier,
                   "Code_StopModbusClientStatement_DisplayName",
                   "Code_StopModbusClientStatement_Description")
        {
            // Always update the version
            Version           = 2;
            // The category text is translated once when the definition is built.
            Category          = Translate("Code_StatementCategory_Modbus");

            AddInputArgument<int>(Argument_Channel,
                                  "Code_StopModbusClientStatement_Argument_Channel",
                                  "Code_InputArgumentCategory_Configuration",
                                  true, // required
                                  null);// constraints
        }

        /// <summary>
        /// Stopping uses the same client resource as the other Modbus statements.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { ModbusClientResource.ResourceIdentifier };
        }

    }
}
