/*
 * Empty base for search positions; FindProviderBase matches positions to providers by type.
 */
namespace Ralvenia.Wpf.Common.Resources.Services.Find
{

    public abstract class FindDocumentPositionBase
    {
        protected FindDocumentPositionBase()
        {
        }
    }
}
