using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;
using System.Windows.Media.Media3D;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    /// <summary>
    /// Defines the contract for the wavefront file manager.
    /// </summary>
    public interface IWavefrontFileManager
    {
        /// <summary>
        /// Loads the model for a wavefront file path. UnregisterModel releases it.
        /// </summary>
        Model3DGroup GetModel(string path);

        /// <summary>
        /// The surfaces are valid only when the call returns true.
        /// </summary>
        bool GetSurfaces(string path, out Surface[] surfaces);

        /// <summary>
        /// The edges are valid only when the call returns true.
        /// </summary>
        bool GetEdges(string path, out EdgeBase[] edges);

        /// <summary>
        /// Releases the model registered for the path.
        /// </summary>
        void UnregisterModel(string path);
    }
}
