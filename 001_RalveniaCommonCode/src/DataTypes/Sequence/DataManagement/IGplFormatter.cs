/*
 * Formats source text, splits it into formatted lines, and compares two sources.
 */
namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
	public interface IGplFormatter
	{
		string Format(string source);

		string[] FormatLines(string source, bool trimEnd = true);

		bool AreEqual(string source1, string source2);
	}
}
