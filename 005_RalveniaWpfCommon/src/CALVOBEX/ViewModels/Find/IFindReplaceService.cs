/*
 * Declares the find/replace enums; the search type decides how find text becomes a regex pattern,
 * and the scope decides which projects are searched.
 */
using Ralvenia.Common.Communication.Managers.Projects;
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    public enum FindReplaceMode
    {
        Find = 0,
        Replace = 1
    }

    public enum FindReplaceScope
    {
        SelectedDocument = 0,
        SelectedProject = 1,
        Memory = 2,
        Flash = 3,
        Local = 4,
        All = 5
    }

    public enum FindReplaceSearchType
    {
        Normal = 0,
        RegularExpression = 1,
        Wildcard = 2
    }
}
