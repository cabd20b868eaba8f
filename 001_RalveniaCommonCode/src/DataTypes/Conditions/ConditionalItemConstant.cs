/*
 * Condition operand holding a ConditionalConstant value. Save stores it as a string under key +
 * "Constant", and Generate turns it into the text True or False.
 */
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
    public class ConditionalItemConstant : ConditionalItemBase
    {
        private ConditionalConstant constant;

        public ConditionalConstant Constant
        {
            get => constant;
            set => UpdateValue(value, ref constant, nameof(Constant));
        }

        public ConditionalItemConstant(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        { }


        public override void Save(string key, SerializationProperty property)
        {
            // Load reads it back as ConditionalConstant under the same suffix.
            property.Add(key + "Constant", StringUtils.ToString(Constant));
        }

        public override void Load(string key, SerializationProperty property)
        {
            // Load writes the field directly, so it skips the UpdateValue path that the Constant
            // setter uses.
            constant = property.GetAttribute<ConditionalConstant>(key + "Constant");
        }

        public override string Generate()
        {
            string res = "";

            // Any value other than True or False leaves the result as the empty string.
            switch (Constant)
            {
                case ConditionalConstant.True:
                    res = "True";
                    break;
                case ConditionalConstant.False:
                    res = "False";
                    break;
            }

            return res;
        }

    }
}
