/*
 * Holds one controller thread as bindable properties: name, state, localised state text, project,
 * file, line, and its stack frames. ExecutionState finds instances by ThreadName and updates them
 * in place on each refresh, keeping StackDetails filled only for Paused or ThreadError threads.
 * Changing ThreadStateDescription keeps the previous text in LastStatus. GetFileDetails derives a
 * project from the file path, as StackInfo does.
 */
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution
{
    public class ThreadInfo : NotifierBase
    {
        private String threadName;
        private GplThreadState threadState;
        private String threadStateDescription;
        private String lastStatus;
        private String project;
        private String file;
        private Int32 lineNumber;

        /// <summary>
        /// Created empty by the constructor and resized in place by ExecutionState rather than
        /// replaced, although the setter is public.
        /// </summary>
        public ExtendedObservableCollection<StackInfo> StackDetails
        {
            get;
            set;
        }

        /// <summary>
        /// Same split as StackInfo.GetFileDetails: "B/main" gives project "B" and file "main". No
        /// slash, a leading slash, or an empty file keeps Project and File.
        /// </summary>
        public static void GetFileDetails(ThreadInfo threadInfo, out String project, out String file)
        {
            project = threadInfo.Project;
            file = threadInfo.File;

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

        public ThreadInfo()
        {
            this.StackDetails = new ExtendedObservableCollection<StackInfo>();
        }

        public String ThreadName
        {
            get
            {
                return this.threadName;
            }
            set
            {
                this.UpdateValue(value, ref this.threadName, "ThreadName");
            }
        }

        public GplThreadState ThreadState
        {
            get
            {
                return this.threadState;
            }
            set
            {
                this.UpdateValue(value, ref this.threadState, "ThreadState");
            }
        }

        public String ThreadStateDescription
        {
            get
            {
                return this.threadStateDescription;
            }
            set
            {
                // The old text is captured before the update so that only an actual change moves
                // it into LastStatus. For example, descriptions "Running" then "Paused" leave
                // LastStatus as "Running".
                String oldState = this.threadStateDescription;
                if (this.UpdateValue(value, ref this.threadStateDescription, "ThreadStateDescription"))
                {
                    this.LastStatus = oldState;
                }
            }
        }

        public String LastStatus
        {
            get
            {
                return this.lastStatus;
            }
            set
            {
                this.UpdateValue(value, ref this.lastStatus, "LastStatus");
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
    }
}
