using System.Text;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// Appends lines with one fixed ending, whatever the platform, so text written on one
    /// machine splits the same way on another.
    /// </summary>
    public static class StringBuilderExtensions
    {
        public const string NewLine = "\r\n";

        public static StringBuilder AppendLineWithUniformEnding(this StringBuilder builder, string value)
        {
            return builder.Append(value).Append(NewLine);
        }
    }
}
