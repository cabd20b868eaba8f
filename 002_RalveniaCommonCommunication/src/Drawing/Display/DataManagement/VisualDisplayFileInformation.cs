/*
 * Extends file information with a settable VisualDisplay, keeping the project and file given to
 * the base class.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;

namespace Ralvenia.Common.Communication.Drawing.Display.DataManagement;

public class VisualDisplayFileInformation : FileInformation
{
    public VisualDisplay VisualDisplay { get; set; }
    /// <summary>
    /// Adds no logic of its own, and leaves VisualDisplay unassigned.
    /// </summary>
    public VisualDisplayFileInformation(GplProject project, GplFile file) : base(project, file)
    {
    }
}
