/*
 * Abstract base for one operand of a condition. Each subclass writes its value into a
 * SerializationProperty under a caller-chosen key prefix, reads it back under the same prefix, and
 * turns it into text through Generate. Validate and GetDisplayText are optional overrides: by
 * default, every state passes and the display text is the generated text. Clone builds a copy of
 * any subclass from that subclass's own Save and Load.
 */
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
    public abstract class ConditionalItemBase : PropertyNotifierBase
    {
        public ConditionalItemBase(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        { }


        public abstract void Save(string key, SerializationProperty property);

        public abstract void Load(string key, SerializationProperty property);

        public abstract string Generate();

        public virtual bool Validate(ISequenceState state)
        {
            return true;
        }

        public virtual string GetDisplayText(IStatementRegistry statementRegistry, ISequenceState state)
        {
            return Generate();
        }

        public static ConditionalItemBase Clone(ILanguageService languageService, ILogService logService, ConditionalItemBase item)
        {
            SerializationContainer container = new SerializationContainer(nameof(ConditionalItemBase));

            SerializationProperty prop = container.Add("Item");
            // The same "data" prefix is used for Save and Load, so the suffixed attribute names
            // written here match the ones read back.
            item.Save("data", prop);

            // Load reads from a container parsed back from text, not from the one Save wrote into.
            container = Serializer.FromString(Serializer.ToString(container));
            prop = container.GetProperty("Item");

            // Each subclass needs a public constructor taking (ILanguageService, ILogService) in
            // this order, or Activator.CreateInstance throws.
            ConditionalItemBase newItem = (ConditionalItemBase)Activator.CreateInstance(item.GetType(), new object[] { languageService, logService });
            newItem.Load("data", prop);

            return newItem;
        }

    }
}
