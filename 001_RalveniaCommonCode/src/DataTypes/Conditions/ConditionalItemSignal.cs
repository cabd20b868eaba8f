/*
 * Condition item that names a digital I/O signal by number, zero by default. It generates a
 * Signal.DIO call and shows a localized text containing the number.
 */
using Ralvenia.Common.Code.Statements.Registry;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public class ConditionalItemSignal : ConditionalItemBase
    {
		private readonly ILanguageService languageService;

		private int signalNumber;
        public int SignalNumber
        {
            get { return signalNumber; }
            set { UpdateValue(value, ref signalNumber); }
        }

        public ConditionalItemSignal(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
			this.languageService = languageService;
		}

        public override void Save(string key, SerializationProperty property)
        {
            // Stored as text through StringUtils and read back as an int in Load.
            property.Add(key + "SignalNumber", StringUtils.ToString(signalNumber));
        }

        public override void Load(string key, SerializationProperty property)
        {
            signalNumber = property.GetAttribute<int>(key + "SignalNumber");
        }

        public override string Generate()
        {
            // Signal 12, for example, generates Signal.DIO(12).
            return string.Format("Signal.DIO({0})", signalNumber);
        }

		public override string GetDisplayText(IStatementRegistry statementRegistry, Sequence.States.ISequenceState state)
		{
			// The number fills the {0} slot of the Code_ConditionalItemSignal language text.
			return string.Format(languageService.GetLanguageText("Code_ConditionalItemSignal"), signalNumber);
		}
	}
}
