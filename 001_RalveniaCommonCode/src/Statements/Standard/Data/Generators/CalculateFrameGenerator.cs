#region Using Directives

using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.DataTypes.Gpl;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Data.Generators
{
    /// <summary>
    /// The CalculateFrameGenerator class is used to generate the logic for the <see cref="CalculateFrameStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class CalculateFrameGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="CalculateFrameGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public CalculateFrameGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="CalculateFrameStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            // Get Arguments
            var originLocation = statement.GetInputArgument<GplLocationLink>(CalculateFrameStatement.Argument_OriginPosition);
            var xLocation = statement.GetInputArgument<GplLocationLink>(CalculateFrameStatement.Argument_XPosition);
            var frame = statement.GetInputArgument<GplFrameLink>(CalculateFrameStatement.Argument_Frame);

            // Generate commands
            var mode = statement.GetInputArgument<CalculateFrameMode>(CalculateFrameStatement.Argument_Mode);

            // A mode outside the two cases adds no line at all. YPosition is read only in
            // ThreePoint mode, because it is optional.
            switch (mode)
            {
                case CalculateFrameMode.TwoPoint:
                {
                        // Two-point example: origin o, x-point x and frame f produce
                        // "Data_CalculateTwoPointFrame(o, x, f)". The frame is always the last
                        // argument.
                        string calculateCommand = "Data_CalculateTwoPointFrame(" + originLocation.Name + ", " + xLocation.Name + ", " + frame.Name + ")";
                        segment.Lines.Add(calculateCommand);
                    }
                    break;
                case CalculateFrameMode.ThreePoint:
                    {
                        var yLocation = statement.GetInputArgument<GplLocationLink>(CalculateFrameStatement.Argument_YPosition);
                        string calculateCommand = "Data_CalculateThreePointFrame(" + originLocation.Name + ", " + xLocation.Name + ", " + yLocation.Name + ", " + frame.Name + ")";
                        segment.Lines.Add(calculateCommand);
                    }
                    break;
            }            
        }
    }
}
