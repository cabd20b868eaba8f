/*
 * Declares an item positioned relative to a reference frame named by a string.
 */
namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    public interface IFrameRelative
    {
        string RefFrame { get; set; }
    }
}
