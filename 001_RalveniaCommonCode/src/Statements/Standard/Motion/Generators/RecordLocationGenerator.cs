/*
 * Emits two GPL lines for a RecordLocation statement. The first sets the named location's Type to
 * the integer of the chosen mode, and the second calls Here() on it.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class RecordLocationGenerator : StatementGeneratorBase
    {
        public RecordLocationGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            // Only the link's Name is kept, and both emitted lines start with it.
            var location = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location").Name;
            var mode = StringUtils.ToString((int)instance.GetInputArgument<RecordLocationMode>("Mode"));

            segment.Lines.Add(location + ".Type = " + mode);
            segment.Lines.Add(location + ".Here()");
        }
    }
}
