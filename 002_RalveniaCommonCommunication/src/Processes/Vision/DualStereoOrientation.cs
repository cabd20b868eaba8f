/*
 * Lists dual stereo orientations: Horizontal (0) and Vertical (1).
 */
namespace Ralvenia.Common.Communication.Processes.Vision
{
    public enum DualStereoOrientation
    {
        Horizontal,
        Vertical,
    }
}
