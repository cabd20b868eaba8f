/*
 * Normalizes and checks names: it detects characters from a fixed punctuation set, replaces spaces
 * and dots with underscores, prefixes a leading digit, recases project names, and matches a list
 * of reserved words without regard to case. The methods are independent of one another and keep no
 * state.
 */
using System.Linq;

namespace Ralvenia.Common.Core.Naming
{
    public class GplNameService : IGplNameService
    {
        /// <summary>
        /// Underscore and dot are not in this set; ParseName produces underscores and replaces
        /// dots.
        /// </summary>
        private static char[] InvalidCharacters = new char[] {
                '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', ':', ';', '\'', '|', '\\', '=', '+', '-', '~',
                '`', ',', '<', '>', '*', '-', '+', '{', '}', '[', ']', '/', '?'
        };

        private static string[] ReservedNames = new string[] {
                "Default", "Xor", "With", "While", "Until", "UCase", "Try", "True", "ToBitString", "To", "Throw",
                "Then", "Sub", "String", "Stop", "Step", "Static", "Single", "Short", "Shared", "Set", "Select",
                "Rnd", "Return", "ReDim", "ReadOnly", "Public", "Property", "Private", "Out", "OrElse", "Or", "Off",
                "Nothing", "Not", "Next", "New", "Module", "Mod", "Mid", "Me", "Loop", "Len", "LCase", "Is",
                "Integer", "Int", "Instr", "If", "Hex", "GoTo", "Get", "Function", "FromBitString", "Format", "For",
                "Fix", "Finally", "False", "Exit", "EndIf", "End", "ElseIf", "Else", "Double", "Do", "Dim", "Delegate",
                "CStr", "CSng", "CShort", "Const", "Class", "CInt", "Chr", "CDbl", "CByte", "CBool", "Catch", "Case",
                "Call", "ByVal", "Byte", "ByRef", "Boolean", "Asc", "As", "AndAlso", "And", "AddressOf"
        };

        public bool AnyInvalidCharacters(string text)
        {
            // A null text throws ArgumentNullException from Any; an empty text returns false.
            return text.Any(c => InvalidCharacters.Contains(c));
        }

        public string ParseName(string name)
        {
            // "3d model.v2" becomes "3d_model_v2" and then "_3d_model_v2"; an empty name stays
            // empty.
            string result = name.Replace(' ', '_');
            result = result.Replace('.', '_');
            if (result.Length > 0 && char.IsDigit(result.First()))
            {
                result = "_" + result;
            }
            return result;
        }

        public string ParseProjectName(string name)
        {
            // After ParseName only the first character is upper-cased and the rest lower-cased:
            // "my PROJECT" gives "My_project", and "3d" gives "_3d".
            string result = ParseName(name);
            int length = result.Length;
            if (length != 0)
            {
                if (length == 1)
                {
                    result = result.ToUpper();
                }
                else
                {
                    string first = result[0].ToString().ToUpper();
                    string second = result.Substring(1).ToLower();
                    result = first + second;
                }
            }
            return result;
        }

        public bool IsReservedName(string name)
        {
            // Trimmed and compared ignoring case, so " while " and "WHILE" both match "While",
            // while longer names such as "Whilex" do not.
            string checkName = name.Trim();
            return ReservedNames.Any(r => (string.Compare(r, checkName, true) == 0));
        }
    }
}
