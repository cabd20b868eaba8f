/*
 * Builds the IntelliPrompt HTML for an integer literal by extending the type popup with the
 * literal's value. The constructor maps the resolved type's last name part onto one of six CLR
 * integer types and stores it in `type`. The inherited `GetHtmlSnippet` calls `AppendInitializer`
 * between the type name and the documentation comment. `AppendInitializer` strips digit separators
 * and any radix prefix or type suffix from the literal text, parses it as the stored type and
 * appends the decimal value plus a zero-padded hex form. If the type was not mapped, or the text
 * does not parse or fit, nothing is appended and the popup shows just the type.
 */
using System;
using System.Globalization;
using System.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{
    /// <summary>
    /// Provides HTML content used when displaying IntelliPrompt content for a <see cref="ITypeResolverResult"/> instance.
    /// </summary>
    internal class GplLiteralContentProvider : GplTypeContentProvider
    {

        /// <summary>
        /// The literal whose `StringValue` and `Kind` drive `AppendInitializer`; it is non-null
        /// once construction succeeds.
        /// </summary>
        private LiteralExpression expression;
        /// <summary>
        /// One of `Int16`, `Int32`, `Int64`, `UInt16`, `UInt32` or `UInt64`, or null when the
        /// resolved type matched none of them; null makes `AppendInitializer` append nothing.
        /// </summary>
        private Type type;

        /// <summary>
        /// Initializes a new instance of the <see cref="GplLiteralContentProvider"/>.
        /// </summary>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> to use for formatting HTML content.</param>
        /// <param name="projectAssembly">The <see cref="IProjectAssembly"/> the code corresponds to.</param>
        /// <param name="expression">The <see cref="LiteralExpression"/>.</param>
        /// <param name="result">The <see cref="ITypeResolverResult"/>.</param>
        /// <param name="includeImage">Whether to included a &lt;img&gt; tag for the image.</param>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <see langword="null"/>.</exception>
        public GplLiteralContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly, LiteralExpression expression, ITypeResolverResult result, bool includeImage) 
            : base(highlightingStyleRegistry, projectAssembly, result, includeImage)
        {
            // This check runs after the base constructor, so a null `result` is reported before a
            // null `expression`.
            if (expression == null)
                throw new ArgumentNullException("expression");

            this.expression = expression;

            // `result` is known to be non-null here because the base constructor throws on null,
            // but its `Type` may still be null, which leaves `type` null.
            if (result.Type != null)
            {
                var qualifiedName = result.Type.QualifiedName;
                if (qualifiedName != null)
                {
                    if (qualifiedName.Identifiers.Count > 0)
                    {
                        // Only the last identifier is compared, so a qualified name such as
                        // `System.Int32` matches on `Int32`, and so does any other type whose
                        // simple name is `Int32`.
                        string identifierName = qualifiedName.Identifiers[qualifiedName.Identifiers.Count - 1].Text;
                        // The `return` statements only end the constructor early; a name outside
                        // these six cases falls through and leaves `type` null.
                        switch (identifierName)
                        {
                            case "Int16":
                                this.type = typeof(System.Int16);
                                return;
                            case "Int32":
                                this.type = typeof(System.Int32);
                                return;
                            case "Int64":
                                this.type = typeof(System.Int64);
                                return;
                            case "UInt16":
                                this.type = typeof(System.UInt16);
                                return;
                            case "UInt32":
                                this.type = typeof(System.UInt32);
                                return;
                            case "UInt64":
                                this.type = typeof(System.UInt64);
                                return;
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void AppendInitializer(StringBuilder htmlSnippet)
        {
            // Both stay null unless a parse below succeeds; the two appends at the end test them
            // independently.
            string integerDecimal = null;
            string integerHex = null;

            string stringValue = this.expression.StringValue;
            if (!string.IsNullOrEmpty(stringValue))
            {
                // Underscore digit separators are removed before any parsing, so `1_000` becomes
                // `1000`.
                stringValue = stringValue.Replace("_", string.Empty);
                switch (expression.Kind)
                {
                    case LiteralExpressionKind.DecimalInteger:
                        // Trailing type characters are removed one at a time in any order and
                        // case. For example, `100UL` becomes `100U` and then `100`. A literal made
                        // only of such letters ends up empty and is skipped by the next check.
                        while (stringValue.EndsWith("U", StringComparison.OrdinalIgnoreCase)
                            || stringValue.EndsWith("I", StringComparison.OrdinalIgnoreCase)
                            || stringValue.EndsWith("L", StringComparison.OrdinalIgnoreCase)
                            || stringValue.EndsWith("S", StringComparison.OrdinalIgnoreCase))
                            stringValue = stringValue.Substring(0, stringValue.Length - 1);
                        if (!string.IsNullOrEmpty(stringValue))
                        {
                            // The branch is chosen by the resolved type, not by the literal's
                            // suffix, so the value must fit that type or the parse fails and
                            // nothing is shown.
                            if (this.type == typeof(int))
                            {
                                int i;
                                if (Int32.TryParse(stringValue, out i))
                                {
                                    // `N0` adds invariant group separators with no decimals, and
                                    // `X8` pads to the full 32-bit width. For example, 1234567
                                    // gives `1,234,567` and `0012D687`.
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X8", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (this.type == typeof(uint))
                            {
                                uint i;
                                if (UInt32.TryParse(stringValue, out i))
                                {
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X8", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (this.type == typeof(long))
                            {
                                long i;
                                if (Int64.TryParse(stringValue, out i))
                                {
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    // 64-bit types are padded to 16 hex digits, so 255 gives
                                    // `00000000000000FF`.
                                    integerHex = i.ToString("X16", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (this.type == typeof(ulong))
                            {
                                ulong i;
                                if (UInt64.TryParse(stringValue, out i))
                                {
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X16", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (this.type == typeof(short))
                            {
                                short i;
                                if (Int16.TryParse(stringValue, out i))
                                {
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    // 16-bit types are padded to 4 hex digits, so 255 gives
                                    // `00FF`.
                                    integerHex = i.ToString("X4", CultureInfo.InvariantCulture);
                                }
                            }
                            else if (this.type == typeof(ushort))
                            {
                                ushort i;
                                if (UInt16.TryParse(stringValue, out i))
                                {
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X4", CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        break;
                    case LiteralExpressionKind.HexadecimalInteger:
                    case LiteralExpressionKind.BinaryInteger:
                        // The first two characters are taken as the radix prefix; text of two
                        // characters or fewer has no digits left and is skipped.
                        if (stringValue.Length > 2)
                        {
                            stringValue = stringValue.Substring(2);
                            // Hexadecimal and binary literals share one path that differs only in
                            // the base passed to `Convert`.
                            int fromBase = (expression.Kind == LiteralExpressionKind.HexadecimalInteger ? 16 : 2);

                            // `Convert` rejects bad digits with `FormatException` and values too
                            // large for the type with `OverflowException`. Each handler below is
                            // empty, so a rejected literal leaves both strings null and the popup
                            // shows no value.
                            try
                            {
                                if (this.type == typeof(int))
                                {
                                    // With a base other than 10, `Convert` reads the digits as a
                                    // raw bit pattern. So `FFFFFFFF` in base 16 becomes -1 for
                                    // `Int32`, shown as `-1` and `FFFFFFFF`.
                                    int i = Convert.ToInt32(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X8", CultureInfo.InvariantCulture);
                                }
                                else if (this.type == typeof(uint))
                                {
                                    uint i = Convert.ToUInt32(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X8", CultureInfo.InvariantCulture);
                                }
                                else if (this.type == typeof(long))
                                {
                                    long i = Convert.ToInt64(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X16", CultureInfo.InvariantCulture);
                                }
                                else if (this.type == typeof(ulong))
                                {
                                    ulong i = Convert.ToUInt64(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X16", CultureInfo.InvariantCulture);
                                }
                                else if (this.type == typeof(short))
                                {
                                    // The same bit-pattern reading applies at 16 bits: `FFFF`
                                    // gives -1 and `FFFF`.
                                    short i = Convert.ToInt16(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X4", CultureInfo.InvariantCulture);
                                }
                                else if (this.type == typeof(ushort))
                                {
                                    ushort i = Convert.ToUInt16(stringValue, fromBase);
                                    integerDecimal = i.ToString("N0", CultureInfo.InvariantCulture);
                                    integerHex = i.ToString("X4", CultureInfo.InvariantCulture);
                                }
                            }
                            catch (ArgumentException)
                            {
                            }
                            catch (FormatException)
                            {
                            }
                            catch (OverflowException)
                            {
                            }
                        }
                        break;
                }
            }

            // The appends produce output such as ` = 255 (&H000000FF)` after the type name; each
            // half is written only when its string was set.
            if (!string.IsNullOrEmpty(integerDecimal))
            {
                htmlSnippet.Append(" = ");
                htmlSnippet.Append(integerDecimal);
            }

            if (!string.IsNullOrEmpty(integerHex))
            {
                // Hex is shown in the "&H" prefix form in a neutral color; the ampersand is
                // escaped as "&amp;" because the snippet is HTML.
                htmlSnippet.Append(" <span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">(&amp;H");
                htmlSnippet.Append(integerHex);
                htmlSnippet.Append(")</span>");
            }
        }
    }
}
