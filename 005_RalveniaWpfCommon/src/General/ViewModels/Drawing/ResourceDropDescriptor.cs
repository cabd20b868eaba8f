using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing
{
    /// <summary>
    /// Drag data of visual resources dragged from the resource list onto the visualizer.
    /// </summary>
    public class ResourceDropDescriptor
    {
        /// <summary>The dragged resources, in selection order.</summary>
        public VisualResource[] Resources { get; private set; }

        public ResourceDropDescriptor(VisualResource[] resources)
        {
            Resources = resources;
        }
    }
}
