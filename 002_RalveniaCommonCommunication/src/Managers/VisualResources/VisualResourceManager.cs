/*
 * Keeps the set of visual resources stored under one folder and keeps their manifests in step with
 * edits. The constructor searches the folder tree for manifests and loads each one. Add copies or
 * moves the given files into the resource's folder, records their names, then lists and saves the
 * resource. Remove deletes that folder and drops the resource. The manager subscribes to each held
 * resource's PropertyChanged and saves its manifest on every change, so edits need no explicit
 * save. lockObject guards only the list; file work runs outside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VisualResources
{
    /// <summary>
    /// Carries the removed resource for ResourceRemoved.
    /// </summary>
    public class VisualResourceEventArgs: EventArgs
    {
        public VisualResource Resource
        {
            get; private set;
        }

        public VisualResourceEventArgs(VisualResource resource)
        {
            Resource = resource;
        }
    }

    public class VisualResourceManager: ManagerBase
    {
        private readonly string resourceFolder;
        private readonly object lockObject;
        private readonly List<VisualResource> visualResources;

        public string ResourceFolder
        {
            get { return resourceFolder; }
        }
        
        public event EventHandler<VisualResourceEventArgs> ResourceRemoved;

        public VisualResource[] AvailableResources
        {
            get
            {
                lock (lockObject)
                {
                    // Returns a copy so callers can enumerate it while the list changes.
                    return visualResources.ToArray();
                }
            }
        }

        public VisualResourceManager(ILanguageService languageService, ILogService logService, string resourceFolder)
            : base(languageService, logService, "VisualResourceManager", false)
        {
            this.resourceFolder = resourceFolder;
            lockObject = new object();
            visualResources = new List<VisualResource>();

            LoadVisualResources();
        }

        private void LoadVisualResources()
        {
            // Searches all subfolders, matching the one-folder-per-resource layout. If
            // resourceFolder does not exist, GetFiles throws and construction fails.
            string[] fileNames = Directory.GetFiles(resourceFolder, "*" + VisualResource.DefaultExtension, SearchOption.AllDirectories);

            foreach (string fileName in fileNames)
            {
                // A manifest that fails to load is logged and skipped; the rest still load.
                try
                {
                    VisualResource resource = VisualResource.LoadFromFile(this, fileName);

                    lock (lockObject)
                    {
                        visualResources.Add(resource);
                    }

                    // Subscribed after the resource is fully built, so loading it triggers no
                    // saves.
                    resource.PropertyChanged += VisualResource_PropertyChanged;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }

            // Raised whenever any manifest file was found, even if none of them loaded.
            if (fileNames.Any())
            {
                OnPropertyChanged("AvailableResources");
            }
        }

        private void Save(VisualResource visualResource)
        {
            // The folder is created if missing. Failures are logged, not thrown, so the resource
            // stays in memory even when the save fails.
            try
            {
                string folder = VisualResource.GetResourceFolder(visualResource, true);
                VisualResource.SaveToFile(visualResource, folder);
            }
            catch (Exception e) 
            { 
                LogException(e);
            }
        }

        public void Add(VisualResource visualResource, bool deleteFileOnImport, params string[] resourceFiles)
        {
            // An exception from File.Move or File.Copy escapes Add before the resource is listed.
            string[] fileNames = ImportResourceFiles(visualResource, resourceFiles, deleteFileOnImport);
            visualResource.FileNames = fileNames;

            lock (lockObject)
            {
                visualResources.Add(visualResource);
            }

            Save(visualResource);

            // Subscribed after FileNames is set and after the explicit Save, so neither of those
            // causes a second save.
            visualResource.PropertyChanged += VisualResource_PropertyChanged;

            OnPropertyChanged("AvailableResources");
        }

        public void Remove(VisualResource visualResource)
        {
            // GetResourceFolder creates the folder if it is missing, so the delete always has a
            // folder to act on.
            Ralvenia.Common.Core.Util.FileUtils.DeleteDirectory(VisualResource.GetResourceFolder(visualResource));

            lock (lockObject)
            {
                visualResources.Remove(visualResource);
            }

            visualResource.PropertyChanged -= VisualResource_PropertyChanged;

            OnPropertyChanged("AvailableResources");

            // Raised after the resource is out of the list and unsubscribed.
            if (ResourceRemoved != null)
            {
                ResourceRemoved(this, new VisualResourceEventArgs(visualResource));
            }
        }

        private string[] ImportResourceFiles(VisualResource visualResource, string[] resourceFiles, bool deleteFileOnImport)
        {
            string folder = VisualResource.GetResourceFolder(visualResource);
            List<string> importedNames = new List<string>();

            foreach (string resourceFile in resourceFiles)
            {
                // Only the file name is kept, so two sources with the same name end up as one
                // file, and the name appears twice in the list.
                string onlyName = Path.GetFileName(resourceFile);
                string destinationName = Path.Combine(folder, onlyName);

                // Deletes any existing file first, since File.Move and File.Copy without overwrite
                // fail when the destination exists.
                Ralvenia.Common.Core.Util.FileUtils.DeleteFile(destinationName);

                if (deleteFileOnImport)
                {
                    File.Move(resourceFile, destinationName);
                }
                else
                {
                    File.Copy(resourceFile, destinationName);
                }

                importedNames.Add(onlyName);
            }

            return importedNames.ToArray();
        }
        
        private void VisualResource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VisualResource visualResource = sender as VisualResource;
            if (visualResource == null) return;

            // Only a Category change is announced as an AvailableResources change, but every
            // change, Category included, saves the manifest.
            if (e.PropertyName == "Category")
            {
                OnPropertyChanged("AvailableResources");
            }

            // Each property change rewrites the whole manifest.
            Save(visualResource);
        }
    }
}
