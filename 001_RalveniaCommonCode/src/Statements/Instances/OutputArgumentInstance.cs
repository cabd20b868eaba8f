/*
 * Represents one output of a statement instance: it keeps the identifier of the output definition
 * it came from and its own GUID identifier. It is written to a serialization property by Save and
 * rebuilt by the static Load.
 */
using System;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Instances
{
	public class OutputArgumentInstance : PropertyNotifierBase
	{
		public string OutputIdentifier { get; private set; }

		public string Identifier { get; private set; }

		private OutputArgumentInstance(ILanguageService languageService, ILogService logService) : base (languageService, logService)
		{
			// This constructor is used only by Load, whose object initializer then overwrites this
			// GUID.
			this.Identifier = Guid.NewGuid().ToString();
		}

		public OutputArgumentInstance(ILanguageService languageService, ILogService logService, OutputArgumentDefinition output) : base(languageService, logService)
		{
			this.OutputIdentifier = output.Identifier;
			this.Identifier = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// With saveIdentifier false only OutputIdentifier is written, so a later Load finds no
		/// identifier and creates a fresh GUID.
		/// </summary>
		public void Save(SerializationProperty property, bool saveIdentifier = true)
		{
			property.Add("OutputIdentifier", OutputIdentifier);

			if (saveIdentifier)
			{
				property.Add("Identifier", Identifier);
			}
		}

		public static OutputArgumentInstance Load(ILanguageService languageService, ILogService logService, SerializationProperty property)
		{
			var outputIdentifier = property.GetAttribute<string>("OutputIdentifier");
			var identifier = property.GetAttribute<string>("Identifier");

			// A null or empty Identifier attribute is replaced by a new GUID, so the loaded
			// instance always ends up with an identifier.
			return new OutputArgumentInstance(languageService, logService)
			{
				OutputIdentifier = outputIdentifier,
				Identifier = string.IsNullOrEmpty(identifier) ? Guid.NewGuid().ToString() : identifier
			};
		}
	}
}
