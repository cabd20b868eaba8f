namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    using System;

    /// <summary>
    /// A static class that contains helper methods.
    /// </summary>
    internal static class VBHelper
    {
        /// <summary>
        /// Gets a language-specific modifier keyword for the specified modifier name and whether it's a type.
        /// </summary>
        /// <param name="modifier">The modifier name.</param>
        /// <param name="isType">A value indicating whether the parent entity is a type.</param>
        /// <returns>The corresponding modifier keyword for the language.</returns>
        internal static string GetKeywordForModifier(string modifier, bool isType)
        {
            // This maps reflection modifier names to VB keywords; names not listed, such as
            // "Public" or "Private", pass through unchanged because VB spells them the same way.
            switch (modifier)
            {
                case "Assembly":
                    return "Friend";

                // VB uses different keywords for types and members, so isType decides between the
                // class-level and member-level forms.
                case "Abstract":
                    if (isType)
                    {
                        return "MustInherit";
                    }
                    else
                    {
                        return "MustOverride";
                    }

                case "Family":
                    return "Protected";

                // "Final" follows the same rule: on a type it blocks inheritance, and on a member
                // it blocks overriding.
                case "Final":
                    if (isType)
                    {
                        return "NotInheritable";
                    }
                    else
                    {
                        return "NotOverridable";
                    }

                // "New" here means hiding a base member, which VB writes as "Shadows".
                case "New":
                    return "Shadows";

                case "Override":
                    return "Overrides";

                // Static members are written as "Shared" in VB.
                case "Static":
                    return "Shared";

                case "Virtual":
                    return "Overridable";

                default:
                    return modifier;
            }
        }

        /// <summary>
        /// Gets the CLR type name for the specified native keyword.
        /// </summary>
        /// <param name="keyword">The keyword to lookup.</param>
        /// <returns>The CLR type name.</returns>
        public static string GetResolvedNativeType(string keyword)
        {
            // The lookup ignores case, matching VB keywords; a null keyword throws before the
            // switch is reached.
            switch (keyword.ToUpperInvariant())
            {
                case "BOOLEAN":
                    return "System.Boolean";

                case "BYTE":
                    return "System.Byte";

                case "CHAR":
                    return "System.Char";

                case "DATE":
                    return "System.DateTime";

                case "DECIMAL":
                    return "System.Decimal";

                case "DOUBLE":
                    return "System.Double";

                case "SHORT":
                    return "System.Int16";

                case "INTEGER":
                    return "System.Int32";

                case "LONG":
                    return "System.Int64";

                case "OBJECT":
                    return "System.Object";

                case "SBYTE":
                    return "System.SByte";

                case "SINGLE":
                    return "System.Single";

                case "STRING":
                    return "System.String";

                case "USHORT":
                    return "System.UInt16";

                case "UINTEGER":
                    return "System.UInt32";

                case "ULONG":
                    return "System.UInt64";

                // Null means the keyword is not a built-in VB type, and callers must handle it.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified token is a literal such as a numeric or string value.
        /// </summary>
        /// <param name="tokenId">The identifier of the token to check.</param>
        /// <returns>
        /// <c>true</c> if the token is a literal; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsLiteral(int tokenId)
        {
            // The literal ids cover the contiguous range Date to XmlLiteral inclusive, plus two
            // separate ids outside that range.
            if ((tokenId >= VBTokenId.Date && tokenId <= VBTokenId.XmlLiteral) || tokenId == 11116 || tokenId == 11199)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified token is a native type.
        /// </summary>
        /// <param name="tokenId">The identifier of the token to check.</param>
        /// <returns>
        /// <c>true</c> if the token is a native type; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNativeType(int tokenId)
        {
            // Only the ids listed here count as native types; every other id returns false.
            switch (tokenId)
            {
                case 11069:
                case 11071:
                case 11105:
                case 11133:
                case 11187:
                case 11188:
                case 11192:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified token is an operator or punctuation character.
        /// </summary>
        /// <param name="tokenId">The identifier of the token to check.</param>
        /// <returns>
        /// <c>true</c> if the token is an operator or punctuation character; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSymbolicOperatorOrPunctuation(int tokenId)
        {
            // Two inclusive ranges are tested: LineContinuation to TripleDot and Ampersand to
            // RightShiftAssign.
            if ((tokenId >= VBTokenId.LineContinuation && tokenId <= VBTokenId.TripleDot) || (tokenId >= VBTokenId.Ampersand && tokenId <= VBTokenId.RightShiftAssign))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified token is whitespace (space or symbolic) that is to be ignored.
        /// </summary>
        /// <param name="tokenId">The identifier of the token to check.</param>
        /// <returns>
        /// <c>true</c> if the token is to be ignored; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWhitespace(int tokenId)
        {
            // LineContinuation also falls inside the operator range checked above, so a token with
            // that id is reported by both methods.
            switch (tokenId)
            {
                case VBTokenId.Whitespace:
                case VBTokenId.LineContinuation:
                    return true;
            }

            return false;
        }
    }
}
