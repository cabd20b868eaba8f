using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Definition
{
    /// <summary>
    /// Turns one statement instance into GPL code lines. Subclasses write the lines in Generate;
    /// a disabled instance goes through GenerateDisabled instead.
    /// </summary>
    public abstract class StatementGeneratorBase
    {
        #region Fields
        private readonly ILanguageService languageService;
        #endregion

        #region Constructors
        protected StatementGeneratorBase(ILanguageService languageService)
        {
            this.languageService = languageService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the segment of one instance. Variable tokens in its lines are left for the caller
        /// to replace.
        /// </summary>
        public GplCodeSegment Generate(ISequenceState state, StatementDefinitionBase statement, StatementInstance instance)
        {
            var segment = new GplCodeSegment(state, statement, instance);
            if (instance.Disabled)
            {
                GenerateDisabled(segment);
            }
            else
            {
                Generate(segment);
            }

            return segment;
        }

        protected abstract void Generate(GplCodeSegment segment);

        /// <summary>
        /// By default the statement's code is kept as comment lines under a "' Disabled" marker.
        /// </summary>
        protected virtual void GenerateDisabled(GplCodeSegment segment)
        {
            var code = new GplCodeSegment(segment.State, segment.Statement, segment.StatementInstance);
            Generate(code);

            segment.Lines.Add("' Disabled");
            foreach (var line in code.Lines.Lines)
            {
                segment.Lines.Add("' " + line);
            }
        }

        /// <summary>
        /// The GPL text of an input value: the ^{id}^ token of a referenced output, the name of a
        /// linked item, an enum as its number, other values as invariant text (True/False for
        /// booleans) and arrays as comma separated lists. Strings are not quoted.
        /// </summary>
        protected string GetArgumentValueType(StatementInstance instance, string argumentIdentifier)
        {
            var argument = instance.FindInputArgument(argumentIdentifier);
            if (argument == null)
            {
                return string.Empty;
            }

            if (argument.IsOutputLink)
            {
                return "^{" + argument.GetValue<OutputArgumentReference>().OutputInstanceIdentifier + "}^";
            }

            if (argument.IsReference)
            {
                return argument.GetValue<LinkableType>()?.Name ?? string.Empty;
            }

            var value = argument.GetValue<object>();
            if (value is Array array)
            {
                return string.Join(", ", array.Cast<object>().Select(FormatValue));
            }

            return FormatValue(value);
        }

        protected string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }

        private static string FormatValue(object value)
        {
            if (value is Enum)
            {
                return StringUtils.ToString(Convert.ToInt32(value));
            }

            return StringUtils.ToString(value);
        }
        #endregion
    }
}
