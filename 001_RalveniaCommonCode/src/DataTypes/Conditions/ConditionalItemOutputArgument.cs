/*
 * Condition item that points at an output of a statement instance through three identifiers.
 * Generate writes a placeholder wrapping the output instance identifier, or True when no reference
 * is set. Validate treats the item as valid only while the state still holds an instruction whose
 * identifier matches the referenced statement instance. With no reference, Save writes no keys.
 * When Load finds no OutputIdentifier key, it leaves the reference unchanged.
 */
using System.Linq;

using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public class ConditionalItemOutputArgument : ConditionalItemBase
	{
		private readonly ILanguageService languageService;

		private OutputArgumentReference reference;
		public OutputArgumentReference Reference
		{
			get { return reference; }
			set
			{
				// Two non-null references count as equal when all three identifiers match, so
				// assigning a fresh object with the same identifiers raises no change. When either
				// side is null, the value always goes to UpdateValue.
				if ((value != null) && (reference != null))
				{
					if ((value.OutputInstanceIdentifier != reference.OutputInstanceIdentifier) ||
						(value.StatementInstanceIdentifier != reference.StatementInstanceIdentifier) ||
						(value.OutputIdentifier != reference.OutputIdentifier))
					{
						UpdateValue(value, ref reference);
					}
				}
				else
				{
					UpdateValue(value, ref reference);
				}
			}
		}

		public ConditionalItemOutputArgument(ILanguageService languageService, ILogService logService)
			: base(languageService, logService)
		{
			this.languageService = languageService;
		}

		public override void Save(string key, SerializationProperty property)
		{
			if (Reference != null)
			{
				property.Add(key + "OutputIdentifier", Reference.OutputIdentifier);
				property.Add(key + "OutputInstanceIdentifier", Reference.OutputInstanceIdentifier);
				property.Add(key + "StatementInstanceIdentifier", Reference.StatementInstanceIdentifier);
			}
		}

		public override void Load(string key, SerializationProperty property)
		{
			if (property.GetAttribute<string>(key + "OutputIdentifier", out string outputIdentifier))
			{
				string outputInstanceIdentifier = property.GetAttribute<string>(key + "OutputInstanceIdentifier");
				string statementInstanceIdentifier = property.GetAttribute<string>(key + "StatementInstanceIdentifier");

				Reference = new OutputArgumentReference(outputIdentifier, outputInstanceIdentifier, statementInstanceIdentifier);
			}
		}

		public override string Generate()
		{
			// Read once into a local so the null check and the use see the same reference.
			OutputArgumentReference reference = Reference;
			if (reference != null)
			{
				// For example, output instance identifier X generates ^{X}^.
				return "^{" + reference.OutputInstanceIdentifier + "}^";
			}

			return "True";
		}

		public override bool Validate(ISequenceState state)
		{
			OutputArgumentReference reference = Reference;
			if (reference == null)
			{
				return false;
			}

			return state.Instructions.Any(i => i.Identifier == reference.StatementInstanceIdentifier);
		}

		public override string GetDisplayText(IStatementRegistry statementRegistry, ISequenceState state)
		{
			return OutputArgumentReference.GetDisplayText(languageService, statementRegistry, state, Reference);
		}
	}
}
