using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
   /// <summary>
   /// Represents a statement which sets components of a location.
   /// </summary>
   public class SetComponentStatement : StatementDefinitionBase
   {
      #region Constants

      /// <summary>
      /// The statement identifier.
      /// </summary>
      public const string Statement_Identifier = "GPL_SetComponent";

      /// <summary>
      /// Argument when using the Cartesian mode.
      /// </summary>
      public const string Argument_CartesianMode = "CartesianMode";

      /// <summary>
      /// Argument when using the joint mode.
      /// </summary>
      public const string Argument_JointIndex = "JointIndex";

      /// <summary>
      /// Argument for the location to set the component of.
      /// </summary>
      public const string Argument_Location = "Location";

      /// <summary>
      /// Argument for the component mode to set.
      /// </summary>
      public const string Argument_Mode = "Mode";

      /// <summary>
      /// Argument for the value to set.
      /// </summary>
      public const string Argument_Value = "Value";

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="SetComponentStatement" /> class.
      /// </summary>
      /// <param name="languageService">The language service.</param>
      public SetComponentStatement(ILanguageService languageService)
         : base(languageService, Statement_Identifier, "Code_SetComponentStatement_DisplayName", "Code_SetComponentStatement_Description")
      {
         // Listed under the Data category although the class lives in the Motion namespace.
         Category = Translate("Code_StatementCategory_Data");

         AddInputArgument<GplLocationLink>(Argument_Location, "Code_SetComponentStatement_Argument_Location", "Code_InputArgumentCategory_Operation");
         AddInputArgument<ExtractComponentMode>(Argument_Mode, "Code_SetComponentStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration");
         AddInputArgument<ExtractComponentCartesianMode>(Argument_CartesianMode, "Code_SetComponentStatement_Argument_CartesianMode", "Code_InputArgumentCategory_Operation");
         AddInputArgument<int>(Argument_JointIndex, "Code_SetComponentStatement_Argument_JointIndex", "Code_InputArgumentCategory_Operation");
         AddInputArgument<double>(Argument_Value, "Code_SetComponentStatement_Argument_Value", "Code_InputArgumentCategory_Operation");
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Gets a value indicating whether the specified input argument is visible.
      /// </summary>
      /// <param name="argumentIdentifier">The argument identifier</param>
      /// <param name="instance">The statement instance.</param>
      /// <returns><c>true</c> if the specified input argument is visible; otherwise <c>false</c>.</returns>
      public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
      {
         // Arguments not named in this method default to hidden.
         bool isVisible = false;

         // The mode, location and value arguments are always shown. Which of the cartesian mode or
         // joint index is visible depends on the mode.
         if (argumentIdentifier == Argument_Mode || argumentIdentifier == Argument_Location || argumentIdentifier == Argument_Value)
         {
            isVisible = true;
         }
         else
         {
            // Only the argument that matches the current mode is shown. Any mode other than
            // Cartesian or Joint hides both of them.
            ExtractComponentMode mode = instance.GetInputArgument<ExtractComponentMode>(Argument_Mode);
            switch (mode)
            {
               case ExtractComponentMode.Cartesian:
                  isVisible = (argumentIdentifier == Argument_CartesianMode);
                  break;
               case ExtractComponentMode.Joint:
                  isVisible = (argumentIdentifier == Argument_JointIndex);
                  break;
            }
         }

         return isVisible;
      }

      /// <summary>
      /// Gets the statement text, without indentation and comment.
      /// </summary>
      /// <param name="statementRegistry">The statement registry.</param>
      /// <param name="state">The current sequence state.</param>
      /// <param name="instance">The statement instance.</param>
      /// <returns>The statement text.</returns>
      public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
      {
         ExtractComponentMode mode = instance.GetInputArgument<ExtractComponentMode>(Argument_Mode);
         // A missing location falls back to a translated placeholder, so the text can still be
         // built while the statement is incomplete.
         string variableDescription = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_SetComponentStatement_UndefinedLocation");
         // Modes other than Cartesian and Joint produce empty statement text.
         string argumentText = string.Empty;

         switch (mode)
         {
            case ExtractComponentMode.Cartesian:
               ExtractComponentCartesianMode cartesianMode = instance.GetInputArgument<ExtractComponentCartesianMode>(Argument_CartesianMode);
               string cartesianText = Translate<ExtractComponentCartesianMode>(cartesianMode);
               // The translated format string is expected to have slots {0} for the location and
               // {1} for the component.
               argumentText = string.Format(Translate("Code_SetComponentStatement_Cartesian"), variableDescription, cartesianText);
               break;

            case ExtractComponentMode.Joint:
               string jointText = FormatArgumentText(statementRegistry, state, instance, Argument_JointIndex);
               // The joint index goes through FormatArgumentText, so it may show as a variable or
               // expression rather than a plain number.
               argumentText = string.Format(Translate("Code_SetComponentStatement_Joint"), variableDescription, jointText);
               break;
         }

         return argumentText;
      }

      /// <summary>
      /// Gets the ids of the resources (if any) used by the provided statement instance.
      /// </summary>
      /// <param name="instance">The statement instance to process.</param>
      /// <returns>Array of resource ids.</returns>
      public override Guid[] GetResources(StatementInstance instance)
      {
         // The statement always declares the SetComponent resource, whatever the mode.
         return new[] { SetComponentResource.ResourceIdentifier };
      }

      #endregion
   }
}
