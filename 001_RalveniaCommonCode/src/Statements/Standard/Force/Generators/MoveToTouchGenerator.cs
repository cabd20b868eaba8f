/*
 * Turns one move-to-touch statement into program lines. It declares a location placeholder and
 * assigns it the result of Force_MoveToTouch. It then sets a found flag from whether that location
 * is Nothing and, if requested, copies the touched pose into a user location. The emitted lines
 * must stay in this order, because the flag reads the location and the copy reads both.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Generators
{
  /// <summary>
  /// Generator for GPL_MoveToTouch Statement
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase" />
  public class MoveToTouchGenerator : StatementGeneratorBase
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="languageService">Language service</param>
    public MoveToTouchGenerator(ILanguageService languageService) : base(languageService)
    {

    }

    /// <summary>
    /// Generate code
    /// </summary>
    /// <param name="segment">Code Segment</param>
    protected override void Generate(GplCodeSegment segment)
    {
      StatementInstance instance = segment.StatementInstance;

      // The enum is cast to int so that its numeric value is emitted; for example, a member whose
      // value is 2 is written as "2".
      int direction = (int) instance.GetInputArgument<MoveToTouchDirection>("Direction");

      GplProfileLink profile = instance.GetInputArgument<GplProfileLink>("Profile");

      string force = GetArgumentValueType(instance, "Force");
      string maxDistance = GetArgumentValueType(instance, "MaxDistance");
      string retract = GetArgumentValueType(instance, "Retract");

      bool recordTouchPosition = instance.GetInputArgument<bool>("RecordTouchPosition");

      string touchLocationVariable = "@TOUCH_LOCATION@";
      // This placeholder gets an empty value, unlike the found flag below, which is tied to the
      // WasFound output.
      segment.AddVariable(touchLocationVariable, "touchLocation", "");

      segment.Lines.Add("Dim " + touchLocationVariable + " As Location" );

      segment.Lines.Add(touchLocationVariable + " = Force_MoveToTouch("

        + StringUtils.ToString(direction) + ", "
        + profile.Name + ", "
        + force + ", "
        + maxDistance + ", "
        + retract + ")"

        );

      // The statement must define a "WasFound" output, because its Identifier is read without a
      // null check.
      OutputArgumentInstance wasTouchFound = instance.FindOutputArgument("WasFound");

      string wasTouchFoundVariable = "@WAS_TOUCH_FOUND@";

      segment.AddVariable(wasTouchFoundVariable, "wasTouchFound", "^{" + wasTouchFound.Identifier + "}^");

      segment.Lines.Add("Dim " + wasTouchFoundVariable + " As Integer" );

      // Not of an Is Nothing test makes the flag true exactly when Force_MoveToTouch returned a
      // location.
      segment.Lines.Add(wasTouchFoundVariable + " = Not (" + touchLocationVariable + " Is Nothing)");

      // TouchLocation is read only when RecordTouchPosition is set, and it must then be non-null
      // because its Name is used.
      if (recordTouchPosition)
      {
        GplLocationLink touchLocationArgument = instance.GetInputArgument<GplLocationLink>("TouchLocation");

        segment.Lines.Add("If " + wasTouchFoundVariable + " Then");

        // Copies all six pose components through XYZ. The line sits inside the If, so nothing is
        // read from a missing result.
        segment.Lines.Add("   " + touchLocationArgument.Name + ".XYZ(" + touchLocationVariable + ".X, " + touchLocationVariable + ".Y, " + touchLocationVariable + ".Z, " + touchLocationVariable + ".Yaw, " + touchLocationVariable + ".Pitch, " + touchLocationVariable + ".Roll)" );

        segment.Lines.Add("End If");
      }

    }




  }
}
