/*
 * Caches Wavefront models by path, so repeated requests share one loaded, frozen Model3DGroup.
 * Lookup and loading both happen under one lock, so concurrent callers for any path wait while a
 * file is read.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    public class WavefrontFileManager : IWavefrontFileManager
    {
        private readonly object lockObject;

        private readonly Dictionary<string, Model3DGroup> loadedFiles;

        public WavefrontFileManager()
        {
            lockObject = new object();
            loadedFiles = new Dictionary<string, Model3DGroup>();
        }

        public Model3DGroup GetModel(string path)
        {
            Model3DGroup result = null;
            lock (lockObject)
            {
                if (loadedFiles.ContainsKey(path))
                {
                    result = loadedFiles[path];
                }
                // A failed load returns null and is not cached, so the same path is tried again on
                // the next call.
                if (result == null)
                {
                    result = LoadModel(path);
                    if (result != null)
                    {
                        loadedFiles.Add(path, result);
                    }
                }
            }
            return result;
        }

        private Model3DGroup LoadModel(string path)
        {
            Model3DGroup result = null;
            // Any exception from the import is swallowed and reaches the caller only as a null
            // result.
            try
            {
                ModelImporter modelImporter = new ModelImporter();
                result = modelImporter.Load(path);
                // Freezing makes the group read-only, which lets WPF share it across visuals and
                // threads.
                result.Freeze();
            }
            catch
            {
            }
            return result;
        }
    }
}
