/*
 * Finds and configures controllers on the local network by sending numbered broadcast requests
 * through an IBroadcast from the injected factory and parsing comma-separated replies into NodeID
 * objects. Each public call makes its own handle, opens it, and closes it on both the success and
 * failure paths, so calls share no socket state. Request 101 collects all answering nodes, 100
 * seeks one serial, 102 sends new network settings, and 103 sends a serial without reading any
 * reply. Exceptions become empty or partial results, and events report scan start, scan end and
 * failed lookups.
 */
using System;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Protocols.GplDiscovery;

/// <summary>
/// Broadcast based discovery utilities for locating controllers.
/// </summary>
public class GuidanceDiscover
{
    /// <summary>
    /// This is invoked once per public operation, so the instance never holds an open handle
    /// between calls.
    /// </summary>
    private readonly Func<IBroadcast> broadcastFactory;


    /// <summary>
    /// Raised when a scan starts.
    /// </summary>
    public event EventHandler<EventArgs> ScanStarted;

    /// <summary>
    /// Raised when a scan finishes and results can be processed.
    /// </summary>
    public event EventHandler<EventArgs> ScanCompleted;

    /// <summary>
    /// Raised when a node lookup gets no matching reply.
    /// </summary>
    public event EventHandler<EventArgs> ScanFailure;

    /// <summary>
    /// The factory is stored without checks; a null factory throws when a method calls
    /// CreateBroadcastHandle, which happens before each try block, so the exception reaches the
    /// caller.
    /// </summary>
    public GuidanceDiscover(Func<IBroadcast> broadcastFactory)
    {
        this.broadcastFactory = broadcastFactory;
    }


    /// <summary>
    /// Sends the node's serial, IP, subnet and gateway as request 102, then copies the first reply
    /// into the same Node object and returns it.
    /// </summary>
    public NodeID GD_SetNodeID(NodeID Node)
    {
        var broadcastComm = CreateBroadcastHandle();
        string dataBuffer = null;
        int dataBufferLen = 0;
        int retryCounter;

        try
        {
            broadcastComm.Open(300);
            // Null fields concatenate as empty text, so a node with only a serial still produces
            // four comma-separated fields.
            string strBuffer = Node.SerialNumber + "," + Node.IPAddress + "," + Node.IPSubNet + "," + Node.IPGateway;
            broadcastComm.SendBroadcast(102, strBuffer);
            // The counter is checked before it is decremented, so the values 10 down to 0 allow up
            // to 11 receives with ten 500 ms sleeps between them.
            retryCounter = 10;
            while (true)
            {
                int replyIp = 0;
                broadcastComm.ReceiveBroadcast(true, ref replyIp, ref strBuffer, ref dataBuffer, ref dataBufferLen);
                // Any reply of six or more characters is accepted; if it splits into fewer than
                // six fields, the indexing throws, and the catch returns Node with IPAddress
                // cleared.
                if (strBuffer != null && strBuffer.Length >= 6)
                {
                    var arrNodes = strBuffer.Split(',');
                    Node.SerialNumber = arrNodes[0];
                    Node.PropertyKeyword = arrNodes[1];
                    Node.IPAddress = arrNodes[2];
                    Node.IPSubNet = arrNodes[3];
                    Node.IPGateway = arrNodes[4];
                    Node.NodeNumber = arrNodes[5];
                    break;
                }
                if (retryCounter <= 0)
                {
                    break;
                }
                retryCounter -= 1;
                System.Threading.Thread.Sleep(500);
                
            }

            broadcastComm.Close();
            return Node;
        }
        catch (Exception)
        {
            // Open, send and parse failures all end here, and the partly updated Node is returned
            // with an empty IPAddress.
            broadcastComm.Close();
            Node.IPAddress = "";
            return Node;
        }
    }

    /// <summary>
    /// Sends request 101 once, then reads replies while the handle reports pending data, adding one
    /// NodeID for each serial number not seen before. Returns null if no usable reply arrives or if
    /// the open or send fails; nodes collected before a later exception are still returned.
    /// ScanStarted is raised before the scan and ScanCompleted after it, including after a caught
    /// failure.
    /// </summary>
    public NodeID[] GD_FindAllNodes()
    {
        var broadcastComm = CreateBroadcastHandle();
        NodeID[] nodes = null;
        var nodeCnt = 0;

        OnScanStateChanged(true);

        try
        {
            broadcastComm.Open(300);
            broadcastComm.SendBroadcast(101, "");

            string dataBuffer = null;
            int dataBufferLen = 0;
            string strBuffer = "";
            bool foundIt = false;

            // The do-while makes at least one receive happen even when nothing is pending at the
            // start.
            do
            {
                int replyIp = 0;
                broadcastComm.ReceiveBroadcast(true, ref replyIp, ref strBuffer, ref dataBuffer, ref dataBufferLen);
                // Replies shorter than six characters, or with fewer than six comma fields, are
                // skipped without error.
                if (strBuffer != null && strBuffer.Length >= 6)
                {
                    var arrNodes = strBuffer.Split(',');
                    if (arrNodes.Length >= 6)
                    {
                        // foundIt is reset for each reply, so a match only suppresses the reply
                        // currently being read.
                        foundIt = false;
                        if (nodes != null)
                        {
                            // This is a linear scan by serial; for example, a second reply
                            // starting "A1," is dropped if "A1" is already in nodes, and the ?? ""
                            // makes null and empty serials compare equal.
                            for (int i = 0, loopTo = nodes.Length - 1; i <= loopTo; i++)
                            {
                                if ((nodes[i].SerialNumber ?? "") == (arrNodes[0] ?? ""))
                                {
                                    foundIt = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (arrNodes.Length >= 6 && !foundIt)
                    {
                        // Array.Resize creates the array from null for the first node, then grows
                        // it by one for each later node.
                        Array.Resize(ref nodes, nodeCnt + 1);
                        nodes[nodeCnt] = new NodeID();
                        nodes[nodeCnt].SerialNumber = arrNodes[0];
                        nodes[nodeCnt].PropertyKeyword = arrNodes[1];
                        nodes[nodeCnt].IPAddress = arrNodes[2];
                        nodes[nodeCnt].IPSubNet = arrNodes[3];
                        nodes[nodeCnt].IPGateway = arrNodes[4];
                        nodes[nodeCnt].NodeNumber = arrNodes[5];
                        // Keys missing from the property keyword come back as empty strings from
                        // GetKey.
                        nodes[nodeCnt].GplVersion = GetKey(nodes[nodeCnt].PropertyKeyword, "VR");
                        nodes[nodeCnt].ModelNumber = GetKey(nodes[nodeCnt].PropertyKeyword, "MD");
                        nodes[nodeCnt].ControllerName = GetKey(nodes[nodeCnt].PropertyKeyword, "CN");
                        nodeCnt += 1;
                    }
                }
            }
            while (broadcastComm.SocketsPending);

            broadcastComm.Close();
        }
        catch (Exception)
        {
            broadcastComm.Close();
        }

        OnScanStateChanged(false);
        return nodes;
    }

    /// <summary>
    /// Looks up one controller by serial with request 100: the values 3 down to 0 allow up to four
    /// sends, and each send allows up to four empty reads with 500 ms sleeps between them.
    /// ScanFailure is raised when no reply matches, and any exception returns a new empty NodeID.
    /// </summary>
    public NodeID GD_FindNode(string ControllerSerial)
    {
        var objNode = new NodeID();
        int replyIp = 0;
        string dataBuffer;
        int dataBufferLen;
        string strBuffer;
        int retryCntr;

        var broadcastComm = CreateBroadcastHandle();
        try
        {
            // If InStr returns 0 for a hyphen, the serial is refused, and an empty NodeID is
            // returned without any broadcast being sent.
            if ((StringUtils.InStr(ControllerSerial, "-") == 0))
            {
                Console.WriteLine("Not a valid controller serial number, may be GSD or other");
                return objNode;
            }

            broadcastComm.Open(300);
            // Draining first stops a stale reply left over from an earlier request from being
            // taken as the answer to this one.
            ClearQueue(broadcastComm);
            int retryCnt = 3;
            bool found = false;
            while (true)
            {
                broadcastComm.SendBroadcast(100, ControllerSerial);
                dataBuffer = null;
                dataBufferLen = 0;
                strBuffer = "";
                retryCntr = 3;
                while (true)
                {
                    replyIp = 0;
                    broadcastComm.ReceiveBroadcast(true, ref replyIp, ref strBuffer, ref dataBuffer, ref dataBufferLen);
                    // Non-empty replies never use up retries; a null reply throws here and ends in
                    // the catch.
                    if (strBuffer.Length > 0)
                    {
                        // Only the first comma field is compared, so replies from other
                        // controllers are read past and the loop keeps going.
                        if ((strBuffer.Split(',')[0] ?? "") == (ControllerSerial ?? ""))
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        if (retryCntr <= 0)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(500);
                        retryCntr -= 1;
                    }
                }

                if (found)
                {
                    break;
                }

                if (retryCnt <= 0)
                {
                    break;
                }

                retryCnt -= 1;
            }

            // The event is raised, but objNode is still returned, empty in this case.
            if (!found)
            {
                OnScanFailure();
            }

            // When nothing matched, the last read was empty, so this block is skipped;
            // ControllerName is not filled here, unlike in GD_FindAllNodes.
            if (strBuffer != null && strBuffer.Length >= 6)
            {
                var arrNodes = strBuffer.Split(',');
                objNode.SerialNumber = arrNodes[0];
                objNode.PropertyKeyword = arrNodes[1];
                objNode.IPAddress = arrNodes[2];
                objNode.IPSubNet = arrNodes[3];
                objNode.IPGateway = arrNodes[4];
                objNode.NodeNumber = arrNodes[5];
                objNode.ModelNumber = GetKey(arrNodes[1], "MD");
                objNode.GplVersion = GetKey(arrNodes[1], "VR");
            }

            broadcastComm.Close();
            return objNode;
        }
        catch (Exception)
        {
            broadcastComm.Close();
            objNode = new NodeID();
            return objNode;
        }
    }

    /// <summary>
    /// Drains pending replies, sends request 103 with the serial and closes right away without
    /// reading any answer; any failure is swallowed after the handle is closed.
    /// </summary>
    public void GD_BlinkNode(string ControllerSerial)
    {
        var broadcastComm = CreateBroadcastHandle();
        try
        {
            broadcastComm.Open(300);
            ClearQueue(broadcastComm);
            broadcastComm.SendBroadcast(103, ControllerSerial);
            broadcastComm.Close();
        }
        catch (Exception)
        {
            broadcastComm.Close();
        }
    }

    /// <summary>
    /// Receives and discards replies until a read returns an empty string; a null result would
    /// throw in the loop condition.
    /// </summary>
    private void ClearQueue(IBroadcast BCobj)
    {
        string strBuffer = "";
        do
        {
            int replyIp = 0;
            string dataBuffer = "";
            int dataBufferLen = 0;
            BCobj.ReceiveBroadcast(true, ref replyIp, ref strBuffer, ref dataBuffer, ref dataBufferLen);
        }
        while (!(strBuffer.Length == 0));
    }

    /// <summary>
    /// Returns the value of the first semicolon-separated segment that contains Key and splits on
    /// '=' into exactly two parts, or "" otherwise; for example, "MD=abc;VR=xyz" with Key "VR"
    /// returns "xyz".
    /// </summary>
    private string GetKey(string PString, string Key)
    {
        if ((StringUtils.InStr(PString, Key) != 0))
        {
            // Matching is by substring, so a segment such as "XMD=q" would also match Key "MD".
            var strArr = PString.Split(';');
            for (int i = 0, loopTo = strArr.Length - 1; i <= loopTo; i++)
            {
                if ((StringUtils.InStr(strArr[i], Key) != 0))
                {
                    var parts = strArr[i].Split('=');
                    if (parts.Length == 2)
                    {
                        return parts[1];
                    }
                }
            }
        }
        return "";
    }

    /// <summary>
    /// Passing true raises ScanStarted and false raises ScanCompleted; when no handler is attached,
    /// the null-conditional call does nothing.
    /// </summary>
    private void OnScanStateChanged(bool start)
    {
        if (start)
        {
            ScanStarted?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            ScanCompleted?.Invoke(this, EventArgs.Empty);
        }
    }

    private void OnScanFailure()
    {
        ScanFailure?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each call returns whatever the factory produces, and the calling method is responsible for
    /// closing it.
    /// </summary>
    private IBroadcast CreateBroadcastHandle()
    {
        return broadcastFactory();
    }
}
