/*
 * Holds one data item's identifier, two unit values, array index, value text and status, with
 * string fields starting empty rather than null.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class DataIDObj
{
    public int objDataID;
    public int objDataUnit1;
    public int objDataUnit2;
    public int objArrayIdx;
    public int objStatusCode;
    public bool objIsString;
    public bool objIsValid;
    public string objDataIDdescription = "";
    public string objDataValue = "";
    public string objStatusDesc = "";
}
