/*
 * Condition operand holding raw expression text. The text is saved under key + "Expression" and
 * Generate returns it unchanged.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
    public class ConditionalItemExpression : ConditionalItemBase
    {
        /// <summary>
        /// This field is public, and assigning it directly skips the UpdateValue call made by the
        /// Expression setter.
        /// </summary>
        public string expression;

        public string Expression
        {
            get => expression;
            set => UpdateValue(value, ref expression, nameof(Expression));
        }

        public ConditionalItemExpression(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        { }


        public override void Save(string key, SerializationProperty property)
        {
            property.Add(key + "Expression", expression);
        }

        public override void Load(string key, SerializationProperty property)
        {
            // Load also writes the field directly and bypasses UpdateValue.
            expression = property.GetAttribute<string>(key + "Expression");
        }

        public override string Generate()
        {
            return expression;
        }

    }
}
