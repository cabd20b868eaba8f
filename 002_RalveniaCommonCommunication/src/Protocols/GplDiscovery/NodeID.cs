/*
 * Holds one controller's discovery data as strings: six fields read directly from a reply, plus
 * model, version and name taken from its property keyword.
 */
namespace Ralvenia.Common.Communication.Protocols.GplDiscovery;

public class NodeID
{
    public string SerialNumber { get; set; }
    public string PropertyKeyword { get; set; }
    public string IPAddress { get; set; }
    public string IPSubNet { get; set; }
    public string IPGateway { get; set; }
    public string NodeNumber { get; set; }
    public string ModelNumber { get; set; }
    public string GplVersion { get; set; }
    public string ControllerName { get; set; }
}
