/*
 * Extends MessageObj with arrays of error date, thread, number and description text.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class ErrorObj : MessageObj
{
    public string[] objErrorDate;
    public string[] objErrorThread;
    public int[] objErrorNumber;
    public string[] objErrorDescription;
}
