/*
 * Base reply object with a status code, validity flag, data text, status description and raw
 * message, with all strings starting empty.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class MessageObj
{
    public int objStatusCode;
    public bool objValid;
    public string objData = "";
    public string objStatusDesc = "";
    public string objRawMessage = "";
}
