/*
 * Emits one ObjectFinder_DefineTemplateInformation line that registers a template's pick offset,
 * identifier and gripper close position. Unlike the locate generators, it declares no placeholders
 * and binds no output arguments.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class RegisterTemplateGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public RegisterTemplateGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         VisionTemplateLink templateName = statementInstance.GetInputArgument<VisionTemplateLink>(RegisterTemplateStatement.Argument_TemplateName);
         GplLocationLink pickOffset = statementInstance.GetInputArgument<GplLocationLink>(RegisterTemplateStatement.Argument_PickOffset);
         // The identifier and the close position are spliced in as argument text, in that order,
         // after the offset.
         string templateIdentifier = GetArgumentValueType(statementInstance, RegisterTemplateStatement.Argument_TemplateIdentifier);
         string gripperClosePosition = GetArgumentValueType(statementInstance, RegisterTemplateStatement.Argument_GripperClosePosition);

         // The template name is quoted as a string literal, while the pick offset location is
         // passed bare. With template T1, offset off1, identifier 2 and close position 10 the line
         // is ObjectFinder_DefineTemplateInformation("T1", off1, 2, 10).
         string linetoRun = "ObjectFinder_DefineTemplateInformation(" + "\"" + templateName.Name + "\"" + ", " + pickOffset.Name + ", " + templateIdentifier + ", " + gripperClosePosition + ")";
         segment.Lines.Add(linetoRun);

      }
   }
}
