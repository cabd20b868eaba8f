/*
 * Wraps one visual resource link item, set once in the constructor and exposed through a read-only
 * property.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes {
    class ResourceLinkItemDropDescriptor {
        public VisualResourceLinkItem ResourceLink { get; private set; }

        public ResourceLinkItemDropDescriptor(VisualResourceLinkItem resourceLink) {
            ResourceLink = resourceLink;
        }
    }
}
