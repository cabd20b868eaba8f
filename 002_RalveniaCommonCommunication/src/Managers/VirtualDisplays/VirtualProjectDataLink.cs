/*
 * Holds a link from a virtual display to a project, one of its files and one project data item,
 * either as resolved objects or as plain names kept until those objects are set. Each name getter
 * prefers the resolved object's value and falls back to the stored string. Refresh raises change
 * notifications for the three names so bound views read them again after the underlying objects
 * change.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VirtualDisplays
{
    public class VirtualProjectDataLink : NotifierBase
    {
        private string projectName;
        private string fileName;
        private string projectDataName;
        private string sourcePath;
        private GplProject project;
        private GplFile file;
        private GplProjectData projectData;
        #region Properties
        public GplProject Project
        {
            get => project;
            set => UpdateValue(value, ref project);
        }

        public GplFile File
        {
            get => file;
            set => UpdateValue(value, ref file);
        }

        public GplProjectData ProjectData
        {
            get => projectData;
            set => UpdateValue(value, ref projectData);
        }

        public string ProjectName
        {
            // With Project set, its Name wins and a differing stored name is ignored, not
            // overwritten.
            get => project?.Name ?? projectName;
            set => UpdateValue(value, ref projectName);
        }

        public string FileName
        {
            get => file?.Name ?? fileName;
            set => UpdateValue(value, ref fileName);
        }

        public string ProjectDataName
        {
            get => projectData?.ReferenceName ?? projectDataName;
            set => UpdateValue(value, ref projectDataName);
        }

        public string SourcePath
        {
            // SourcePath also reads through the project, so it changes with Project even though
            // Refresh does not announce it.
            get => project?.SourcePath ?? sourcePath;
            set => UpdateValue(value, ref sourcePath);
        }
        #endregion

        public VirtualProjectDataLink()
        {
            projectName = string.Empty;
            fileName = string.Empty;
            projectDataName = string.Empty;
            sourcePath = string.Empty;
        }

        /// <summary>
        /// Copies only the stored name fields, not the getters' results: a source whose names came
        /// only from resolved objects yields empty names here, and Project, File and ProjectData
        /// start null.
        /// </summary>
        public VirtualProjectDataLink(VirtualProjectDataLink copy)
        {
            projectName = copy.projectName;
            fileName = copy.fileName;
            projectDataName = copy.projectDataName;
            sourcePath = copy.sourcePath;
        }

        #region Public
        public void Refresh()
        {
            OnPropertyChanged(nameof(ProjectName));
            OnPropertyChanged(nameof(FileName));
            OnPropertyChanged(nameof(ProjectDataName));
        }
        #endregion
    }
}
