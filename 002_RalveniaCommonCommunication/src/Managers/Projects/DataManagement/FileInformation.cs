/*
 * Records one loaded project file for the data managers: the project and file it belongs to and
 * how many callers currently hold it. GpoFileInformation adds the list of data items parsed from
 * that file.
 */
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Managers.Projects.DataManagement
{
    public class GpoFileInformation : FileInformation
    {
        #region Properties

        public List<GplProjectData> Data { get; private set; }

        #endregion Properties

        #region Constructor

        public GpoFileInformation(GplProject project, GplFile file)
            : base(project, file)
        {
            Data = new List<GplProjectData>();
        }

        #endregion Constructor
    }

    public class FileInformation
    {
        #region Properties

        public Int32 ReferenceCount { get; set; }

        public GplProject Project { get; private set; }

        public GplFile File { get; private set; }

        #endregion Properties

        #region Constructor

        public FileInformation(GplProject project, GplFile file)
        {
            Project = project;
            File = file;
            // The count starts at 1 because the load that creates this object counts as the first
            // reference; DereferenceFile unloads the file once the count falls to 0.
            ReferenceCount = 1;
        }

        #endregion Constructor
    }
}
