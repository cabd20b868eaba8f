/*
 * Requests are numbered 100 to 103, and the node ID reply is 200.
 */
namespace Ralvenia.Common.Communication.Protocols.GplDiscovery
{
    public enum MessageType
    {
        FindNode = 100,
        FindAllNodes = 101,
        SetNodeIP = 102,
        BlinkNode = 103,
        ReplyNodeID = 200
    }
}
