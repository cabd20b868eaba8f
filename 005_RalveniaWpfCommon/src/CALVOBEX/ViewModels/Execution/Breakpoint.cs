/*
 * Represents a breakpoint as a bindable object, built either from a project name, file name and
 * line, or from a BreakpointInfo, and compares its location with a BreakpointInfo.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution
{
    public class Breakpoint : NotifierBase
    {
        private readonly BreakpointInfo info;
        private int fileLine;
        private string projectName;
        private string fileName;

        /// <summary>
        /// True only for breakpoints made by the three-value constructor, which leaves info null.
        /// </summary>
        public bool IsVirtual => this.info == null;

        public int FileLine
        {
            get => this.fileLine;
            set => this.UpdateValue(value, ref this.fileLine);
        }

        public string ProjectName
        {
            get => this.projectName;
            set => this.UpdateValue(value, ref this.projectName);
        }

        public string FileName
        {
            get => this.fileName;
            set => this.UpdateValue(value, ref this.fileName);
        }

        /// <summary>
        /// Goes through the property setters, so each assignment can raise a change notification.
        /// </summary>
        public Breakpoint(string projectName, string fileName, int fileLine)
        {
            this.ProjectName = projectName;
            this.FileName = fileName;
            this.FileLine = fileLine;
        }

        /// <summary>
        /// Copies the location from info straight into the fields, without the setters; a null info
        /// throws on its first read.
        /// </summary>
        public Breakpoint(BreakpointInfo info)
        {
            this.info = info;
            this.fileLine = info.FileLine;
            this.projectName = info.ProjectName;
            this.fileName = info.FileName;
        }

        public static bool DoesMatch(Breakpoint breakpoint, BreakpointInfo info)
        {
            return (breakpoint.FileLine == info.FileLine &&
                string.Compare(breakpoint.FileName, info.FileName, true) == 0 &&
                string.Compare(breakpoint.ProjectName, info.ProjectName, true) == 0);
        }
    }
}
