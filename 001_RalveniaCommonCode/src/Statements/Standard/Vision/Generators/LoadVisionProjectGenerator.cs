/*
 * Emits a single Vision_LoadProject call. It takes the project reference from one of three
 * arguments, chosen by the load mode, and quotes the reference unless it names a string variable.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class LoadVisionProjectGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public LoadVisionProjectGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         LoadVisionProjectMode mode = statementInstance.GetInputArgument<LoadVisionProjectMode>(LoadVisionProjectStatement.Argument_Mode);

         // Starts empty, so a mode that matches no case still produces a reference string.
         string projectReference = "";
         switch (mode)
         {
            case LoadVisionProjectMode.NamedProject:
               projectReference = statementInstance.GetInputArgument<string>(LoadVisionProjectStatement.Argument_NamedProject);
               break;

            case LoadVisionProjectMode.ExistingProject:
               projectReference = statementInstance.GetInputArgument<VisionProjectLink>(LoadVisionProjectStatement.Argument_ExistingProject).Name;
               break;

            case LoadVisionProjectMode.Variable:
               projectReference = statementInstance.GetInputArgument<GplStringVariableLink>(LoadVisionProjectStatement.Argument_Variable).Name;
               break;
         }
         // Named and existing projects become string literals, while a variable's name is left
         // bare and is emitted as an identifier. A project named Parts gives
         // Vision_LoadProject("Parts"), and a variable sVar gives Vision_LoadProject(sVar). A mode
         // that matches no case keeps the empty reference and, because it is not Variable, yields
         // Vision_LoadProject("").
         if (mode != LoadVisionProjectMode.Variable)
         {
            projectReference = "\"" + projectReference + "\"";
         }

         segment.Lines.Add("Vision_LoadProject(" + projectReference + ")");
      }
   }
}
