/*
 * Points an input argument at an output of another statement by three identifiers: the output
 * definition, the output instance and the statement instance that owns it. The identifiers
 * round-trip through a serialization property via Save and Load. GetDisplayText turns a reference
 * into a readable label by finding the statement instance among the sequence state's instructions
 * and looking up its definition in the statement registry.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.Statements.Instances
{
	public class OutputArgumentReference : ISerializableInputArgument
	{
		public string OutputIdentifier { get; private set; }

		public string OutputInstanceIdentifier { get; private set; }

		public string StatementInstanceIdentifier { get; private set; }

		/// <summary>
		/// InputArgumentInstance.Load builds the reference this way, and Load then fills all three
		/// identifiers.
		/// </summary>
		public OutputArgumentReference()
		{
			//Needed for serialization
		}

		public OutputArgumentReference(string outputIdentifier, string outputInstanceIdentifier, string statementInstanceIdentifier)
		{
			OutputIdentifier = outputIdentifier;
			OutputInstanceIdentifier = outputInstanceIdentifier;
			StatementInstanceIdentifier = statementInstanceIdentifier;
		}

		public void Save(SerializationProperty property)
		{
			property.Add("OutputIdentifier", OutputIdentifier);
			property.Add("OutputInstanceIdentifier", OutputInstanceIdentifier);
			property.Add("StatementInstanceIdentifier", StatementInstanceIdentifier);
		}

		public void Load(SerializationProperty property)
		{
			OutputIdentifier = property.GetAttribute<string>("OutputIdentifier");
			OutputInstanceIdentifier = property.GetAttribute<string>("OutputInstanceIdentifier");
			StatementInstanceIdentifier = property.GetAttribute<string>("StatementInstanceIdentifier");
		}

		/// <summary>
		/// Falls back to the localized unknown-reference text when the reference is null, or when
		/// its statement instance, definition or output argument cannot be found.
		/// </summary>
		public static string GetDisplayText(ILanguageService languageService, IStatementRegistry statementRegistry, ISequenceState state, OutputArgumentReference reference)
		{
			//Try to get the line number
			string outputStatementDisplayName = null;
			if (reference != null)
			{
				// The statement instance is matched by StatementInstanceIdentifier only.
				StatementInstance instance = Array.Find(state.Instructions, si => si.Identifier == reference.StatementInstanceIdentifier);
				if (instance != null)
				{
					int statementLineNumber = Array.IndexOf(state.Instructions, instance);
					if (statementLineNumber != -1)
					{
						var statement = statementRegistry.GetStatement(instance);
						if (statement != null)
						{
							var outputArgument = statement.FindOutputArgument(reference.OutputIdentifier);
							if (outputArgument != null)
							{
								string displayLineNumber = String.Format(languageService.GetLanguageText("Code_OutputArgumentReference_LineNumber"), statementLineNumber + 1);
								// This produces a label of the form "[statement name - line text,
								// output name]".
								outputStatementDisplayName = "[" + statement.DisplayName + " - " + displayLineNumber + ", " + outputArgument.DisplayName + "]";
							}
						}
					}
				}
			}

			if  (outputStatementDisplayName == null)
			{
				outputStatementDisplayName = languageService.GetLanguageText("Code_ConditionalItemOutputArgument_UnknownReference");
			}

			return outputStatementDisplayName;
		}
	}
}
