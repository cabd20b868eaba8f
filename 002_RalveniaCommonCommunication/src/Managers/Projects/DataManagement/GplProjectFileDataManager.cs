/*
 * Provides reference-counted loading, saving and unloading of project files for the concrete data
 * managers. Each loaded file has one handle of type T in a shared list guarded by a single lock
 * object, and handles are looked up by project and file. Subclasses supply the load, unload and
 * save steps; the load step must register its new handle through AddFileInformation. Public
 * operations on files that are not loaded return without doing anything. Disabling the manager
 * releases every loaded file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Common.Communication.Managers.Projects.DataManagement
{
    public abstract class GplProjectFileDataManager<T> : ManagerControllerBase
        where T : FileInformation
    {
        #region Protected properties

        protected ProjectManager ProjectManager { get; private set; }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads add
        /// or remove handles.
        /// </summary>
        protected T[] FileInformation
        {
            get
            {
                lock (lockObject)
                {
                    return [.. fileCache];
                }
            }
        }

        #endregion  Protected properties

        #region Private data members

        /// <summary>
        /// Guards fileCache, and through PerformLockedOperation also the data that subclasses keep
        /// inside their handles.
        /// </summary>
        private readonly Object lockObject;
        private readonly List<T> fileCache;
        private Boolean isLocked;
        #endregion  Private data members

        #region Events

        public event Action<GplProject, GplFile> FileDiscarded;

        public event Action<GplProject, GplFile> FileSaved;

        public event Action<GplProject, GplFile> FileReleased;

        #endregion Events

        #region Constructor

        public GplProjectFileDataManager(ILanguageService languageService, ILogService logService,
            ProjectManager projectManager, ControllerHelper controller, String name)
            : base(languageService, logService, controller, name, false)
                
        {
            ProjectManager = projectManager;
            lockObject = new Object();
            fileCache = new List<T>();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Releases all files before the base class disables, so every handle's unload step runs
        /// and FileReleased is raised for each.
        /// </summary>
        protected override void OnDisable()
        {
            ClearAllData();
            base.OnDisable();
        }

        public Boolean IsActive(GplProject project, GplFile file)
            => GetFileHandle(project, file) is not null;

        /// <summary>
        /// A file that is already loaded only gains a reference. Example: two ReferenceFile calls
        /// leave the count at 2, so the first DereferenceFile keeps the file loaded and the second
        /// unloads it.
        /// </summary>
        public void ReferenceFile(GplProject project, GplFile file)
        {
            T fileHandle = GetFileHandle(project, file);

            if (fileHandle is not null)
            {
                ++fileHandle.ReferenceCount;
                return;
            }

            // With a valid cache the file is loaded before this call returns. Otherwise the load
            // is handed to BeginInvoke, so right after this call IsActive may still be false.
            if (project.IsCacheValid)
                OnLoadFile(project, file);
            else BeginInvoke(() 
                => OnLoadFile(project, file));
        }

        /// <summary>
        /// Calls for a file that is not loaded are ignored, so extra dereferences cannot drive the
        /// count below zero.
        /// </summary>
        public void DereferenceFile(GplProject project, GplFile file)
        {
            T fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            --fileHandle.ReferenceCount;

            if (fileHandle.ReferenceCount > 0)
                return;

            // UnloadFile has already removed the handle from the cache; the second Remove finds
            // nothing and returns false.
            UnloadFile(project, file, fileHandle);
            lock (lockObject)
                fileCache.Remove(fileHandle);
        }

        /// <summary>
        /// Unloads the file whatever its reference count is, so any other holders lose the handle
        /// as well.
        /// </summary>
        public void ReleaseFile(GplProject project, GplFile file)
        {
            T fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            UnloadFile(project, file, fileHandle);

            FileReleased?.Invoke(project, file);
        }

        /// <summary>
        /// Unloads the file and reads it again from the cache file, dropping in-memory edits. The
        /// reloaded handle starts at a reference count of 1, whatever the old count was.
        /// </summary>
        public void DiscardChanges(GplProject project, GplFile file)
        {
            T fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            UnloadFile(project, file, fileHandle);
            // This runs synchronously even when the cache is stale, in which case the subclass
            // load step itself waits for the cache rebuild.
            OnLoadFile(project, file);

            FileDiscarded?.Invoke(project, file);
        }

        /// <summary>
        /// FileSaved is raised only if OnSaveFile completes. Failures are logged and passed to
        /// OnErrorDetected instead of being thrown to the caller.
        /// </summary>
        public void SaveFile(GplProject project, GplFile file)
        {
            T fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            try
            {
                // Holding the lock while saving keeps the handle's data from being changed by
                // other locked operations during the write.
                lock (lockObject)
                    OnSaveFile(project, file, fileHandle);

                FileSaved?.Invoke(project, file);
            }
            catch (Exception ex)
            {
                LogException(ex);
                OnErrorDetected(ex);
            }
        }

        /// <summary>
        /// The reference and dereference around the read keep the file loaded while it is read. A
        /// file that was already loaded stays loaded, because its count goes up and back down.
        /// </summary>
        public String GetFileText(GplProject project, GplFile file)
        {
            ReferenceFile(project, file);
            var lsContents = GplProject.ReadFileContents(project, file);
            DereferenceFile(project, file);

            return (lsContents);

        }

        #endregion Public methods

        #region Protected methods

        protected abstract void OnLoadFile(GplProject project, GplFile file);

        protected abstract void OnUnloadFile(GplProject project, GplFile file, T fileInformation);

        protected abstract void OnSaveFile(GplProject project, GplFile file, T fileInformation);

        /// <summary>
        /// Subclass OnLoadFile implementations must call this, or GetFileHandle will never find the
        /// file they loaded.
        /// </summary>
        protected void AddFileInformation(T fileInformation)
        {
            lock (lockObject)
                fileCache.Add(fileInformation);
        }

        /// <summary>
        /// Lets subclasses change data inside their handles under the same lock that guards the
        /// handle list.
        /// </summary>
        protected void PerformLockedOperation(Action action)
        {
            lock (lockObject)
                action();
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Runs the subclass unload step before dropping the handle, so the step still receives the
        /// handle's data.
        /// </summary>
        private void UnloadFile(GplProject project, GplFile file, T fileInformation)
        {
            OnUnloadFile(project, file, fileInformation);

            lock (lockObject)
                fileCache.Remove(fileInformation);
        }

        /// <summary>
        /// Takes a snapshot first because ReleaseFile removes entries from fileCache, and removing
        /// from a List while enumerating it throws InvalidOperationException.
        /// </summary>
        private void ClearAllData()
        {
            FileInformation[] fileHandles;
            lock (lockObject)
            {
                T[] handles = [.. fileCache];
                fileHandles = handles;
            }

            foreach (var fileHandle in fileHandles)
                ReleaseFile(fileHandle.Project, fileHandle.File);
        }

        /// <summary>
        /// Compares project and file with ==. FirstOrDefault returns null when nothing matches, and
        /// callers treat null as "not loaded".
        /// </summary>
        protected T GetFileHandle(GplProject project, GplFile file)
        {
            T returnValue;
            lock (lockObject)
            {
                returnValue = fileCache.FirstOrDefault(
                                                       gfc => gfc.Project == project && gfc.File == file);
            }

            return returnValue;
        }

        #endregion Private methods
    }
}
