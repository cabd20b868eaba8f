/*
 * Caches imported Wavefront models, along with their sidecar surface and edge data, per file path.
 * All three dictionaries are guarded by one lock held during loading, so concurrent callers for a
 * path share a single load. Models are frozen after import and handed out as the same instance. A
 * model that fails to load is not cached and is retried on the next call, whereas a missing or
 * unreadable sidecar caches an empty array. UnregisterModel drops all three entries, so the next
 * request reads from disk again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;
using Model3DGroup = System.Windows.Media.Media3D.Model3DGroup;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    public class WavefrontFileManager : IWavefrontFileManager
    {
        #region Fields

        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly object lockObject;
        private readonly Dictionary<string, Model3DGroup> loadedFiles;
        private readonly Dictionary<string, Surface[]> loadedSurfaces;
        private readonly Dictionary<string, EdgeBase[]> loadedEdges;

        #endregion

        public WavefrontFileManager(ILogService logService)
        {
            this.logService = logService;
            this.logSource = logService.GetLogSource(nameof(WavefrontFileManager));

            lockObject = new object();
            loadedFiles = new Dictionary<string, Model3DGroup>();
            loadedSurfaces = new Dictionary<string, Surface[]>();
            loadedEdges = new Dictionary<string, EdgeBase[]>();
        }

        #region IWavefrontFileManager Implementation

        /// <summary>
        /// A null path throws from the dictionary lookup, because Dictionary rejects null keys.
        /// </summary>
        public Model3DGroup GetModel(string path)
        {
            Model3DGroup result = null;

            lock (lockObject)
            {
                if (loadedFiles.ContainsKey(path))
                {
                    result = loadedFiles[path];
                }

                if (result == null)
                {
                    // Loading happens inside the lock, so a second caller for the same path waits
                    // and then finds the cached model instead of importing it again.
                    result = LoadModel(path);

                    if (result != null)
                    {
                        loadedFiles.Add(path, result);
                    }
                }
            }

            return result;
        }

        public bool GetSurfaces(string path, out Surface[] surfaces)
        {
            surfaces = null;

            lock (lockObject)
            {
                if (loadedSurfaces.ContainsKey(path))
                {
                    surfaces = loadedSurfaces[path];
                }

                if (surfaces == null)
                {
                    // The sidecar sits beside the model: "parts/valve.obj" is looked up as
                    // "parts/valve.surface".
                    string surfacePath = Path.ChangeExtension(path, ".surface");

                    if (File.Exists(surfacePath))
                    {
                        try
                        {
                            surfaces = Surface.LoadSurfaces(surfacePath);
                        }
                        catch (Exception e)
                        {
                            logSource.Log(e, "");
                            // Caching an empty array on failure means a broken file is not read
                            // again until UnregisterModel evicts the path.
                            surfaces = new Surface[0];
                        }
                    }
                    else
                    {
                        surfaces = new Surface[0];
                    }

                    loadedSurfaces.Add(path, surfaces);
                }
            }

            // Returns true only when at least one surface exists; an empty cached array reports
            // false.
            return surfaces != null && surfaces.Length > 0;
        }

        public bool GetEdges(string path, out EdgeBase[] edges)
        {
            edges = null;

            lock (lockObject)
            {
                if (loadedEdges.ContainsKey(path))
                {
                    edges = loadedEdges[path];
                }

                if (edges == null)
                {
                    // As with surfaces, "parts/valve.obj" maps to "parts/valve.edge", and missing
                    // or failing files cache an empty array.
                    string edgePath = Path.ChangeExtension(path, ".edge");

                    if (File.Exists(edgePath))
                    {
                        try
                        {
                            edges = EdgeBase.LoadEdges(edgePath);
                        }
                        catch (Exception e)
                        {
                            logSource.Log(e, "");
                            edges = new EdgeBase[0];
                        }
                    }
                    else
                    {
                        edges = new EdgeBase[0];
                    }

                    loadedEdges.Add(path, edges);
                }
            }

            return edges != null && edges.Length > 0;
        }

        /// <summary>
        /// Evicting all three entries together keeps the model and its surface and edge data from
        /// mixing old and new file contents.
        /// </summary>
        public void UnregisterModel(string path)
        {
            lock (lockObject)
            {
                loadedFiles.Remove(path);
                loadedSurfaces.Remove(path);
                loadedEdges.Remove(path);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any import exception is swallowed and yields null. A null result from Load also ends as
        /// null, because Freeze then throws inside the try.
        /// </summary>
        private Model3DGroup LoadModel(string path)
        {
            Model3DGroup model = null;

            try
            {
                var modelImporter = new ModelImporter();
                model = modelImporter.Load(path);
                // Freezing makes the model read-only and usable from any thread, which lets the
                // cache hand one instance to every caller.
                model.Freeze();
            }
            catch
            {
            }

            return model;
        }

        #endregion
    }
}
