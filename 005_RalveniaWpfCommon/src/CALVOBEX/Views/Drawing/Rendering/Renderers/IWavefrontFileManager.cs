/*
 * Declares a lookup that returns a WPF 3D model group for a file path.
 */
using System.Windows.Media.Media3D;
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    public interface IWavefrontFileManager
    {
        Model3DGroup GetModel(string path);
    }
}
