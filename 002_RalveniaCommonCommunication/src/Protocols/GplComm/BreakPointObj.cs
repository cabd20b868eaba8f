/*
 * Carries breakpoint data as separate arrays for number, project, process, file, line and hit
 * count, alongside MessageObj's status fields.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class BreakPointObj : MessageObj
{
    public int[] objBreakNumber;
    public string[] objProjectName;
    public string[] ObjProcessName;
    public int[] ObjProcessLine;
    public string[] ObjFileName;
    public int[] ObjFileLine;
    public int[] ObjHitCount;
}
