/*
 * Emits the closing line for a block by looking at the statement the End instance is linked to:
 * End If, Loop, End Select or Next.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using Core.Settings;
    using Definition;
    using Generation;

    public class EndGenerator : StatementGeneratorBase
    {
        public EndGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance.LinkingInformation.AssociatedStatement.StatementIdentifier;
            // Any other associated identifier matches no case and adds no line.
            switch (statement)
            {
                case IfStatement.Statement_Identifier:
                    segment.Lines.Add("End If");
                    break;
                
                case WhileStatement.Statement_Identifier:
                    segment.Lines.Add("Loop");
                    break;

                case SelectStatement.Statement_Identifier:
                    segment.Lines.Add("End Select");
                    break;
                
                case ForStatement.Statement_Identifier:
                    segment.Lines.Add("Next");
                    break;
            }
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            // A disabled Select is written only as a comment, so its End Select is commented too;
            // other disabled blocks keep a live closing line because their openers stay live as If
            // False, Do While False or an empty For.
            if (segment.StatementInstance.LinkingInformation.AssociatedStatement.StatementIdentifier == SelectStatement.Statement_Identifier)
            {
                segment.Lines.Add("' End Select");
            }
            else
            {
                segment.Lines.Add("' Disabled");
                Generate(segment);
            }
        }
    }
}
