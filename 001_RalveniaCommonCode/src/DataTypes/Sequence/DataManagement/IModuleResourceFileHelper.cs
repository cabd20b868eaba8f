/*
 * Works on statement resources inside a text: checks whether one is defined, adds one, removes one
 * by Guid, and lists resource details.
 */
using System;

using Ralvenia.Common.Code.Statements.Resources;

namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
	public interface IModuleResourceFileHelper
	{
		bool IsResourceDefined(StatementResource resource, string text);

		string AddResource(StatementResource resource, string text);

		string RemoveResource(Guid identifier, string text);

		ModuleResourceInfo[] GetResourceDetails(string text);
	}
}
