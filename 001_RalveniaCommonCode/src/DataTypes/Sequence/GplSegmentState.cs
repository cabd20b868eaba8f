
/*
 * Record of a named state's program range; the name and the start and end line numbers are set
 * once in the constructor and only read afterwards.
 */
namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class GplSegmentState
    {
        public string Name { get; }

        public int StartLineNumber { get; }

        public int EndLineNumber { get; }

        public GplSegmentState(string name, int startLineNumber, int endLineNumber)
        {
            Name = name;
            StartLineNumber = startLineNumber;
            EndLineNumber = endLineNumber;
        }
    }
}
