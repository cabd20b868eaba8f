/*
 * Holds one stack frame of a paused or errored thread as bindable properties, each setter going
 * through UpdateValue with its property name. ExecutionState.UpdateAvailableThreads creates these
 * and overwrites their fields by frame index, so one instance is reused across refreshes. The
 * static GetFileDetails takes a project prefix from the File path, and UpdateRunningProjects uses
 * it to learn which projects a frame belongs to.
 */
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution
{
    public class StackInfo : NotifierBase
    {
        private Int32 frameNumber;
        private String project;
        private String process;
        private Int32 processLineNumber;
        private String file;
        private Int32 lineNumber;
        private Int32 frameSize;

        /// <summary>
        /// If File contains "/" after its first character, the text before the first slash becomes
        /// the project and the rest becomes the file. For example, "Arm/Main/x" gives project "Arm"
        /// and file "Main/x". A null or empty File, no slash, or a leading slash (index 0) returns
        /// Project and File unchanged.
        /// </summary>
        public static void GetFileDetails(StackInfo stackInfo, out String project, out String file)
        {
            project = stackInfo.Project;
            file = stackInfo.File;

            if (String.IsNullOrEmpty(file))
            {
                return;
            }

            Int32 index = file.IndexOf("/");
            if (index > 0)
            {
                project = file.Substring(0, index);
                file = file.Substring(index + 1);
            }
        }

        public Int32 FrameNumber
        {
            get
            {
                return this.frameNumber;
            }
            set
            {
                this.UpdateValue(value, ref this.frameNumber, "FrameNumber");
            }
        }

        public String Project
        {
            get
            {
                return this.project;
            }
            set
            {
                this.UpdateValue(value, ref this.project, "Project");
            }
        }

        public String Process
        {
            get
            {
                return this.process;
            }
            set
            {
                this.UpdateValue(value, ref this.process, "Process");
            }
        }

        public Int32 ProcessLineNumber
        {
            get
            {
                return this.processLineNumber;
            }
            set
            {
                this.UpdateValue(value, ref this.processLineNumber, "ProcessLineNumber");
            }
        }

        public String File
        {
            get
            {
                return this.file;
            }
            set
            {
                this.UpdateValue(value, ref this.file, "File");
            }
        }

        public Int32 LineNumber
        {
            get
            {
                return this.lineNumber;
            }
            set
            {
                this.UpdateValue(value, ref this.lineNumber, "LineNumber");
            }
        }

        public Int32 FrameSize
        {
            get
            {
                return this.frameSize;
            }
            set
            {
                this.UpdateValue(value, ref this.frameSize, "FrameSize");
            }
        }
    }
}
