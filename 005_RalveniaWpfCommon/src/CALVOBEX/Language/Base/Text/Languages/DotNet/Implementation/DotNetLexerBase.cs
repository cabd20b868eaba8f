using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Lexing.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
  /// <summary>
  /// Represents a base implementation for a .NET language lexer.
  /// </summary>
  public abstract class DotNetLexerBase : MergableLexerBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DotNetLexerBase"/> class.
    /// </summary>
    protected DotNetLexerBase()
    {
    }

    /// <summary>
    /// Reads digits after ch until a non-digit, allowing runs of underscores only between two
    /// digits. "1__2" is read in full. In "1__x", reading stops after "1" and the underscores stay
    /// unread.
    /// </summary>
    internal static void ConsumeDigits(ITextBufferReader reader, char ch, Func<char, bool> isDigitFunc)
    {
      char nextChar = reader.Peek();
      // Underscores are allowed straight away only if ch is itself a digit. After a prefix
      // character, a digit must be read first.
      bool checkUnderscores = isDigitFunc(ch);
      while (true)
      {
        if (checkUnderscores && nextChar == '_')
        {
          // Remember where the underscores start so they can be given back if no digit follows
          int underscoreOffset = reader.Offset;
          reader.Read();
          nextChar = reader.Peek();
          while (nextChar == '_')
          {
            reader.Read();
            nextChar = reader.Peek();
          }

          if (isDigitFunc(nextChar))
            ch = '_';
          else
          {
            // Rewind so that trailing underscores with no digit after them are not taken into the
            // number.
            reader.Offset = underscoreOffset;
            nextChar = '_';
          }
        }

        if (!isDigitFunc(nextChar))
          break;

        ch = reader.Read();
        nextChar = reader.Peek();
        checkUnderscores = true;
      }
    }

    internal static bool IsBinaryDigit(char ch) => ch >= '0' && ch <= '1';

    internal static bool IsDecimalDigit(char ch) => ch >= '0' && ch <= '9';

    internal static bool IsHexDigit(char ch) => "0123456789AaBbCcDdEeFf".IndexOf(ch) > -1;

    internal static bool IsOctalDigit(char ch) => ch >= '0' && ch <= '7';
  }
}
