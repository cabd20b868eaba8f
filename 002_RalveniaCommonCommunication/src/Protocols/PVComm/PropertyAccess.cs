/*
 * Chooses whether a property access reads (GetValue, 0) or writes (SetValue, 1).
 */
namespace Ralvenia.Common.Communication.Protocols.PVComm
{
    public enum PropertyAccess
    {
        GetValue, SetValue
    }
}
