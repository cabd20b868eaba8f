using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus
{
    /// <summary>
    /// Represents the GPL_ModbusClientStatusStatement statement.
    /// </summary>
    public class ModbusClientStatusStatement : StatementDefinitionBase
    {
        /// <summary>
        /// The statement identifier for the new ModbusClientStatusStatement statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_ModbusClientStatus";

        /// <summary>
        /// The Channel Number.
        /// </summary>
        public const string Argument_Channel = "Channel";

        /// <summary>
        /// The run state.
        /// </summary>
        public const string Output_RunState = "RunState";

        /// <summary>
        /// The average scan time.
        /// </summary>
        public const string Output_AverageScanTime = "AverageScanTime"; 

        /// <summary>
        /// Create a new instance of the <see cref="ModbusClientStatusStatement"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementDefinitionBase"/></param>
        public ModbusClientStatusStatement(ILanguageService languageService)
            : base(languageService,
                   Statement_Identifier,
                   "Code_ModbusClientStatusStatement_DisplayName",
                   "Code_ModbusClientStatusStatement_Description")
        {
            // Always update the version
            Version           = 2;
            // The category text is translated once when the definition is built.
            Category          = Translate("Code_StatementCategory_Modbus");
            
            // channelNumber
            AddInputArgument<int>(Argument_Channel,
                                  "Code_ModbusClientStatusStatement_Argument_Channel",
                                  "Code_InputArgumentCategory_Configuration",
                                  true, // required
                                  null);// constraints

            // RunState is an integer output and AverageScanTime a double, so bound variables must
            // accept those types.
            AddOutputArgument<int>(Output_RunState, "Code_ModbusClientStatusStatement_Output_RunState");

            AddOutputArgument<double>(Output_AverageScanTime, "Code_ModbusClientStatusStatement_Output_AverageScanTime");

        }

        /// <summary>
        /// Each Modbus statement reports the same client resource, so all of them share that one
        /// resource.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { ModbusClientResource.ResourceIdentifier };
        }
    }
}
