using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;

namespace Ralvenia.Common.Communication.Drawing.References
{
    /// <summary>
    /// The mesh of a placed visual resource. Moving it writes the new pose back to
    /// <see cref="ResourceLink"/>, which is what the scene file stores.
    /// </summary>
    public class ResourceLinkVisualObject : WavefrontVisualObject
    {
        public VisualResourceLink ResourceLink { get; private set; }

        /// <param name="resourceLink">The placed resource.</param>
        /// <param name="filePath">The .obj file of the resource.</param>
        public ResourceLinkVisualObject(VisualResourceLink resourceLink, string filePath) : base(filePath)
        {
            ResourceLink = resourceLink;
            DescriptionProvider = () => ResourceLink.Resource?.Name ?? ResourceLink.ResourceIdentifier;
        }
    }
}
