/*
 * Holds a memory report: free and used totals as floats, free and used counts, status fields and
 * the raw reply text.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class MemoryStatusObj
{
    public float objTotalFree;
    public float objTotalUsed;
    public int objNumberFree;
    public int objNumberUsed;
    public int objStatusCode;
    public bool objIsValid;
    public string objStatusDesc = "";
    public string objRawMessage = "";
}
