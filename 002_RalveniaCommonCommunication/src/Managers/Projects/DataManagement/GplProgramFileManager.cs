/*
 * Keeps the text of loaded program files as line arrays on each GplFile, backed by a copy in the
 * project's cache folder. The base class's reference counting calls OnLoadFile, which reads the
 * cache file into WorkingLines. Edits replace WorkingLines, and UpdateDocument also writes them
 * back to the cache file and raises FileUpdated. Calls for a file that is not loaded do nothing or
 * return an empty array.
 */
using System;
using System.IO;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Common.Communication.Managers.Projects.DataManagement
{
    public class GplProgramFileManager : GplProjectFileDataManager<FileInformation>
    {
        #region Events

        public event Action<GplProject, GplFile, String[]> LinesModified;
        public event Action<GplProject, GplFile> FileUpdated;

        #endregion Events

        #region Public methods

        public GplProgramFileManager(ILanguageService languageService, ILogService logService,
            ProjectManager projectManager, ControllerHelper controller)
            : base(languageService, logService, projectManager, controller, "GplProgramFileManager")
        {}

        /// <summary>
        /// Returns the lines held on the GplFile itself; the handle lookup only decides whether the
        /// file counts as loaded.
        /// </summary>
        public String[] GetLines(GplProject project, GplFile file)
        {
            if (GetFileHandle(project, file) is null)
                return [];

            return file.WorkingLines;
        }


        /// <summary>
        /// Builds the same cache path that OnLoadFile reads and OnSaveFile writes.
        /// </summary>
        public String GetCacheFileName(GplProject project, GplFile file)
        {
            return Path.Combine(project.CachePath, file.Name);
        }

        /// <summary>
        /// Changes only the in-memory lines and nothing on disk; pass markModified false when the
        /// new lines should not flag the file as edited.
        /// </summary>
        public void UpdateWorkingLines(GplProject project, GplFile file, String[] lines, Boolean markModified = true)
        {
            if (GetFileHandle(project, file) is null)
                return;

            try
            {
                file.WorkingLines = lines;
                if (markModified)
                    file.IsModified = true;
            }
            catch (Exception ex)
            {
                LogException(ex);
                OnErrorDetected(ex);
            }
        }

        /// <summary>
        /// SaveFile catches and reports its own exceptions, so FileUpdated is raised after it
        /// returns even when writing the file failed.
        /// </summary>
        public void UpdateDocument(GplProject project, GplFile file, String[] text)
        {
            if (GetFileHandle(project, file) is null)
                return;

            try
            {
                file.WorkingLines = text;
                SaveFile(project, file);

                FileUpdated?.Invoke(project, file);
            }
            catch (Exception ex)
            {
                LogException(ex);
                OnErrorDetected(ex);
            }
        }


        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Runs under the base class lock from SaveFile and overwrites the cache file with the
        /// current WorkingLines.
        /// </summary>
        protected override void OnSaveFile(GplProject project, GplFile file, FileInformation fileInformation)
        {
            File.WriteAllLines(Path.Combine(project.CachePath, file.Name), file.WorkingLines);
            file.IsModified = true;
        }

        /// <summary>
        /// Nothing to release: the lines live on the GplFile, and the base class removes the handle
        /// from its cache.
        /// </summary>
        protected override void OnUnloadFile(GplProject project, GplFile file, FileInformation fileInformation)
        { }


        protected override void OnLoadFile(GplProject project, GplFile file)
        {
            // If the cache is stale, asks ProjectManager to rebuild it and waits for IsCacheValid,
            // passing 20000 to both calls, before reading the file.
            if (!project.IsCacheValid)
            {
                ProjectManager.UpdateCache(project, 20000);

                Wait(() => project.IsCacheValid, 20000);
            }

            var lines = File.ReadAllLines(Path.Combine(project.CachePath, file.Name));
            // The new handle has a ReferenceCount of 1, which covers the ReferenceFile call that
            // triggered this load.
            var fileInformation = new FileInformation(project, file);
            file.WorkingLines = lines;

            AddFileInformation(fileInformation);

        }



        #endregion Protected methods

    }
}
