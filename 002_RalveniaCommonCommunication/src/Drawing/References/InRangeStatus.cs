/*
 * Holds a three-way range result: in range (0), not in range (1), or ambiguous (2).
 */
namespace Ralvenia.Common.Communication.Drawing.References
{
    public enum InRangeStatus
    {
        InRange = 0,
        NotInRange = 1,
        Ambiguous = 2
    }
}
