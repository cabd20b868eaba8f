/*
 * Condition operand naming a numeric variable. The name is saved under key + "NumericVariable" and
 * Generate emits it verbatim.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
    public class ConditionalItemNumericVariable : ConditionalItemBase
    {
        /// <summary>
        /// This field is public, so writing it directly bypasses the UpdateValue call in the
        /// VariableName setter.
        /// </summary>
        public string variableName;

        public string VariableName
        {
            get => variableName;
            set => UpdateValue(value, ref variableName, nameof(VariableName));
        }

        public ConditionalItemNumericVariable(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        { }


        public override void Save(string key, SerializationProperty property)
        {
            property.Add(key + "NumericVariable", variableName);
        }

        public override void Load(string key, SerializationProperty property)
        {
            // Load also assigns the field directly, without going through UpdateValue.
            variableName = property.GetAttribute<string>(key + "NumericVariable");
        }

        public override string Generate()
        {
            return variableName;
        }

    }
}
