/*
 * Adds an array of directory entry strings to the status fields inherited from MessageObj.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class DirObj : MessageObj
{
    public string[] objDir;
}
