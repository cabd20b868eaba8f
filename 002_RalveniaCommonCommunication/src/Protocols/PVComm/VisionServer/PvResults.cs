namespace Ralvenia.Common.Communication.Protocols.PVComm.VisionServer
{
    /// <summary>
    /// One result of a vision process as carried by the remote protocol: status, object number,
    /// position and orientation, insertion check and the optional numeric (Info) and text
    /// (srtData) data.
    /// </summary>
    public class PvResults
    {
        public int Index;
        public int Status;
        public string StatusStr = "";
        public int ObjectID;
        public float Xpos;
        public float Ypos;
        public float Zpos;
        public float Yaw;
        public float Pitch;
        public float Roll;
        public bool InsStatus;
        public float InsActual;
        public float[] Info;
        public string srtData;
    }

    /// <summary>
    /// A robot location sent with a results request, so the results can be given relative to it.
    /// </summary>
    public class PvLocation
    {
        public float Xpos;
        public float Ypos;
        public float Zpos;
        public float Yaw;
        public float Pitch;
        public float Roll;
    }
}
