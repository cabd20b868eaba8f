using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>One result of a tool run, in camera millimetres and degrees.</summary>
    public class VisionExecutionResult : NotifierBase
    {
        private bool isSelected;

        public int Status { get; private set; }
        public int ObjectID { get; private set; }
        public double XPosition { get; private set; }
        public double YPosition { get; private set; }
        public double ZPosition { get; private set; }
        public double ThetaPosition { get; private set; }
        public float[] sData { get; private set; }
        public string StringData { get; private set; }

        /// <summary>Whether the result is selected in a display.</summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.UpdateValue(value, ref this.isSelected, "IsSelected"); }
        }

        /// <summary>Takes the values of a protocol result; the rotation in the image plane is its roll.</summary>
        public VisionExecutionResult(PvResults result)
        {
            this.Status = result.Status;
            this.ObjectID = result.ObjectID;
            this.XPosition = result.Xpos;
            this.YPosition = result.Ypos;
            this.ZPosition = result.Zpos;
            this.ThetaPosition = result.Roll;
            this.sData = result.Info ?? new float[0];
            this.StringData = result.srtData;
        }
    }
}
