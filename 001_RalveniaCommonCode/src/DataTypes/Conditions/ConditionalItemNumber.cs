/*
 * Condition operand holding a numeric literal. For example, with key "left" the value is stored
 * under "leftNumber" as StringUtils text and parsed back as a double on Load.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
    public class ConditionalItemNumber : ConditionalItemBase
    {
        private double number;

        public double Number
        {
            get => number;
            set => UpdateValue(value, ref number, nameof(Number));
        }

        public ConditionalItemNumber(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        { }
        
        
        public override void Save(string key, SerializationProperty property)
        {
            property.Add(key + "Number", StringUtils.ToString(number));
        }

        public override void Load(string key, SerializationProperty property)
        {
            // Load assigns the backing field directly and so bypasses the UpdateValue call in the
            // Number setter.
            number = property.GetAttribute<double>(key + "Number");
        }

        public override string Generate()
        {
            // Generate uses the same conversion as Save, so the emitted text matches the stored
            // text.
            return StringUtils.ToString(number);
        }

    }
}
