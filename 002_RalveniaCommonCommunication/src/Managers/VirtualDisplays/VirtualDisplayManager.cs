using System;
using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers.VirtualDisplays
{
    /// <summary>
    /// Holds the virtual resources whose manifests lie under the resource folder (each in its
    /// own sub folder).
    /// </summary>
    public class VirtualDisplayManager : ManagerBase
    {
        private readonly object lockObject = new object();
        private readonly List<VirtualResource> resources = new List<VirtualResource>();

        public string ResourceFolder { get; private set; }

        public VirtualResource[] AvailableResources
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.resources.ToArray();
                }
            }
        }

        public VirtualDisplayManager(ILanguageService languageService, ILogService logService, string resourceFolder)
            : base(languageService, logService, nameof(VirtualDisplayManager))
        {
            this.ResourceFolder = resourceFolder;
            // Loads at construction, so a missing resource folder makes Directory.GetFiles throw
            // here.
            this.Refresh();
        }

        /// <summary>Loads the manifests again; one that fails to load is logged and skipped.</summary>
        public void Refresh()
        {
            var loaded = new List<VirtualResource>();
            // Searches every sub folder for files with the manifest extension.
            foreach (string fileName in Directory.GetFiles(this.ResourceFolder, "*" + VirtualResource.DefaultExtension, SearchOption.AllDirectories))
            {
                try
                {
                    // A manifest that fails is logged and skipped without stopping the others.
                    loaded.Add(VirtualResource.LoadFromFile(this, fileName));
                }
                catch (Exception ex)
                {
                    this.LogException(ex);
                }
            }

            // The new list is built outside the lock and swapped in under it, so readers never see
            // a half-loaded list.
            lock (this.lockObject)
            {
                this.resources.Clear();
                this.resources.AddRange(loaded);
            }
            this.OnPropertyChanged(nameof(AvailableResources));
        }
    }
}
