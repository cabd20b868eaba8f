using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>A vision process: a named, ordered list of tools run together.</summary>
    public class VisionProcess : NotifierBase
    {
        private VisionProcessTool[] visionTools = new VisionProcessTool[0];

        public string ProcessName { get; private set; }

        /// <summary>The process's tools, in run order.</summary>
        public VisionProcessTool[] VisionTools
        {
            get { return this.visionTools; }
            set { this.UpdateValue(value ?? new VisionProcessTool[0], ref this.visionTools, "VisionTools"); }
        }

        public VisionProcess(string processName)
        {
            this.ProcessName = processName;
        }

        public override string ToString()
        {
            return this.ProcessName;
        }
    }

    /// <summary>One tool of a process, at its place in the run order.</summary>
    public class VisionProcessTool
    {
        public VisionProcess Process { get; private set; }

        public VisionToolInstance VisionTool { get; private set; }

        /// <summary>The place of the tool in the process (0 based).</summary>
        public int Order { get; private set; }

        public VisionProcessTool(VisionProcess process, VisionToolInstance visionTool, int order)
        {
            this.Process = process;
            this.VisionTool = visionTool;
            this.Order = order;
        }
    }
}
