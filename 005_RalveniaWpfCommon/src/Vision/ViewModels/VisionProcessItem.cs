using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels
{
    /// <summary>
    /// Tree item for one vision process of the engine; its children are the process's tools in
    /// run order.
    /// </summary>
    public class VisionProcessItem : NotifierBase
    {
        /// <summary>The engine's process this item shows.</summary>
        public VisionProcess VisionProcess { get; private set; }

        public string ProcessName => VisionProcess.ProcessName;

        /// <summary>The process's tools, in run order.</summary>
        public ExtendedObservableCollection<VisionProcessToolInstanceItem> VisionTools { get; private set; }

        public VisionProcessItem(VisionProcess visionProcess)
        {
            VisionProcess = visionProcess;
            VisionTools = new ExtendedObservableCollection<VisionProcessToolInstanceItem>(
                visionProcess.VisionTools.OrderBy(t => t.Order).Select(t => new VisionProcessToolInstanceItem(this, t.VisionTool)));
        }

        /// <summary>Moves the tool one place earlier in the run order; the first tool stays put.</summary>
        public void MoveToolInstanceUp(VisionProcessToolInstanceItem item)
        {
            int index = VisionTools.IndexOf(item);
            if (index > 0)
            {
                VisionTools.Move(index, index - 1);
                UpdatePositions();
            }
        }

        /// <summary>Moves the tool one place later in the run order; the last tool stays put.</summary>
        public void MoveToolInstanceDown(VisionProcessToolInstanceItem item)
        {
            int index = VisionTools.IndexOf(item);
            if (index >= 0 && index < VisionTools.Count - 1)
            {
                VisionTools.Move(index, index + 1);
                UpdatePositions();
            }
        }

        private void UpdatePositions()
        {
            foreach (var tool in VisionTools)
                tool.NotifyPositionChanged();
        }

        public override string ToString() => ProcessName;
    }
}
