/*
 * Holds a command's status code, validity flag, description and result text, with both strings
 * starting empty.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class CmdStatus
{
    public int objStatusCode;
    public bool objValid;
    public string objStatusDesc = "";
    public string objResults = "";
}
