using System;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Modbus.Resources
{
	/// <summary>
	/// Implements support, the run-time include to work with a modbus client statements
	/// that retrieves data from a modbus server.
	/// </summary>
	public class ModbusClientResource : EmbeddedStatementResource
	{
		/// <summary>
		/// Statements reference this GUID to pull in the include, so it must stay fixed across
		/// releases.
		/// </summary>
		public static Guid ResourceIdentifier = Guid.Parse("11c8c8b1-40a4-41cd-895b-32fef73af8c9");

		public ModbusClientResource(ILanguageService languageService, ILogService logService)
			: base(languageService, logService, "Code_ModbusClientResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
		{
			// ProjectInclude mode adds this file to the project; the generated ModbusClient calls
			// resolve against it.
			FileName = "ModbusClient.gpl";
			Category = Translate("Code_StatementCategory_Modbus");
		}
	}
}
