/*
 * Emits one GPL Motion_MoveAxis call built from the statement's axis number, position, relative
 * flag, profile and wait flag.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Provides GPL code generation for the MoveAxis statement.
    /// </summary>
    public class MoveAxisGenerator : StatementGeneratorBase
    {
        public MoveAxisGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var axis = GetArgumentValueType(instance, "AxisNumber");
            var pos = GetArgumentValueType(instance, "Position");
            // Relative is read as a Boolean, and string.Format renders it with Boolean.ToString,
            // giving True or False.
            var relative = instance.GetInputArgument<Boolean>("Relative");
            var profile = instance.GetInputArgument<DataTypes.Gpl.GplProfileLink>("Profile");
            var waitMotionDone = GetArgumentValueType(instance, "WaitMotionDone");

            // The placeholders are positional: {0} axis, {1} position, {2} relative flag, {3}
            // profile name, {4} wait flag.
            segment.Lines.Add(string.Format("Motion_MoveAxis({0}, {1}, {2}, {3}, {4})", 
                axis, pos, relative, profile.Name, waitMotionDone));
        }
    }
}
