using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// Track the position in the document where find was started
    /// </summary>
    public class FindDocumentPosition
    {
        public GplProject Project { get; set; }
        public GplFile File { get; set; }
        public int Offset { get; set; }
    }
}
