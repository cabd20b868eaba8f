using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// Track the position in the document where find was started
    /// </summary>
    public class FindDocumentPosition : FindDocumentPositionBase
    {
        public GplProject Project { get; set; }
        public GplFile File { get; set; }
        public int Offset { get; set; }
        public int LineNumber { get; set; }
    }
}
