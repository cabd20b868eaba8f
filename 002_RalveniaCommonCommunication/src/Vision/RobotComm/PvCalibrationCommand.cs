/*
 * Holds a command string and four string arguments as plain settable properties.
 */
namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public class PvCalibrationCommand
    {
        public string CmdOut { get; set; }
        public string ArgOut1 { get; set; }
        public string ArgOut2 { get; set; }
        public string ArgOut3 { get; set; }
        public string ArgOut4 { get; set; }
    }
}
