/*
 * Holds one controller event: its GPLEvents kind, thread and data text, a status code and string,
 * and a validity flag.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class GPLEventObj
{
    public enum GPLEvents : int
    {
        EventPowerState = 0,
        EventThreadState = 1,
        EventErrorStatus = 2,
        EventOutput = 3
    }

    public string StatusString;
    public int StatusCode;
    public GPLEvents EventCode;
    public string EventThread;
    public string EventData;
    public bool EventValid;
}
