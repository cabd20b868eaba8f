/*
 * Holds a reply: a float command reply, two data strings and an integer status.
 */
namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public class PvCalibrationResponse
    {
        public float CmdReply { get; set; }
        public string ReplyData1 { get; set; }
        public string ReplyData2 { get; set; }
        public int ReplyStt { get; set; }
    }
}
