using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels
{
    /// <summary>
    /// Tree item for one tool of a vision process.
    /// </summary>
    public class VisionProcessToolInstanceItem : NotifierBase
    {
        /// <summary>The process item that holds this tool.</summary>
        public VisionProcessItem Process { get; private set; }

        public VisionToolInstance VisionTool { get; private set; }

        /// <summary>True when the tool runs first in its process.</summary>
        public bool IsFirst => Process.VisionTools.IndexOf(this) == 0;

        /// <summary>True when the tool runs last in its process.</summary>
        public bool IsLast => Process.VisionTools.IndexOf(this) == Process.VisionTools.Count - 1;

        public VisionProcessToolInstanceItem(VisionProcessItem process, VisionToolInstance visionTool)
        {
            Process = process;
            VisionTool = visionTool;
        }

        internal void NotifyPositionChanged()
        {
            OnPropertyChanged(nameof(IsFirst));
            OnPropertyChanged(nameof(IsLast));
        }

        public override string ToString() => VisionTool?.InstanceName;
    }
}
