/*
 * Receives asynchronous event messages from a GPL controller over TCP port 1403 on a dedicated
 * background thread and delivers them in batches through the GplEvent event. ClientEventThread
 * appends each received chunk to a byte buffer. FindEvent then locates complete <E>...</E> frames,
 * and DecodeMessage turns each frame body into a GPLEventObj. QueueEvent coalesces the events so
 * that only the latest one of each code is pending, with output text appended. The first event
 * after a quiet period is raised at once and opens a 100 ms window; events arriving during the
 * window accumulate until PollEvent, called on every pass of the receive loop, flushes them.
 */
using System;
using Ralvenia.Common.Core.Util;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ralvenia.Common.Communication.Protocols.GplComm
{
    public class EventClientClass
    {
        public delegate void GplEventEventHandler(ArrayList e);


        /// <summary>
        /// Raised on the GPLEvents background thread and never while eventListLock is held.
        /// Handlers receive the batched list, which the class no longer references.
        /// </summary>
        public event GplEventEventHandler GplEvent;
        public const int MaxOutputLines = 2100;
        /// <summary>
        /// Sentinel value meaning that no batching window is open.
        /// </summary>
        private DateTime NullTime = new DateTime(0);
        /// <summary>
        /// Used as the socket receive buffer size; each read can take up to bufferSize + 1 bytes.
        /// </summary>
        const int bufferSize = 4096;
        private TcpClient evClient;
        private Socket evSocket;
        private string ipAddress;
        private bool isEvents;
        /// <summary>
        /// Cleared by StopClientThread; the receive loop checks it each time Receive returns.
        /// </summary>
        private bool bEnabled;
        private Thread ClientThread;
        /// <summary>
        /// End of the current batching window, or NullTime when no window is open.
        /// </summary>
        private DateTime eventListTime;
        /// <summary>
        /// Events waiting for delivery, with at most one entry per event code. It is null when
        /// nothing has been queued since the last delivery.
        /// </summary>
        private ArrayList eventList;
        private readonly object eventListLock = new object();

        public EventClientClass(string ipArg)
        {
            eventListTime = NullTime;
            ipAddress = ipArg;
        }

        public void StartClientThread()
        {
            // Each call creates a new thread. bEnabled is set before Start so that the loop does
            // not stop at its first check.
            ClientThread = new Thread(ClientEventThread);
            ClientThread.Name = "GPLEvents";
            ClientThread.Priority = ThreadPriority.BelowNormal;
            bEnabled = true;
            ClientThread.Start();
        }
        const byte l_angle = 0x3C;
        const byte r_angle = 0x3E;
        const byte slash = 0x2F;
        const byte E_char = 0x45;
        const byte L_char = 0x4C;
        const byte S_char = 0x53;

        public void StopClientThread()
        {
            bEnabled = false;
            if (ClientThread != null)
            {
                // The thread notices bEnabled only after its current Receive returns, which the
                // 100 ms receive timeout bounds. It gets 5 s to exit before being interrupted and
                // aborted.
                if (!ClientThread.Join(5000))
                {
                    ClientThread.Interrupt();
                    ClientThread.Abort();
                    Console.WriteLine("Aborting Event Thread");
                };
            }
            // Reset so that ConnectEvents builds a new client the next time it runs.
            isEvents = false;
        }
        public bool isConnected
        {
            get { return (evSocket != null) && evSocket.Connected; }
        }
        public void ClearOutput()
        {
            lock (eventListLock)
            {
                if (eventList != null)
                {
                    // Removes only the first pending output event. Because QueueEvent keeps at
                    // most one entry per code, this drops any buffered output text that has not
                    // yet been delivered.
                    for (int i = 0; i <= eventList.Count - 1; i++)
                    {
                        if (((GPLEventObj)eventList[i]).EventCode == GPLEventObj.GPLEvents.EventOutput)
                        {
                            eventList.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
        private bool ConnectEvents(string IpAddress, int Port)
        {
            try
            {
                // Does not create a client while isEvents is set; callers clear isEvents to force
                // a new connection.
                if (!isEvents)
                {
                    evClient = new TcpClient();
                    evSocket = evClient.Client;
                    evSocket.NoDelay = true;
                    Communications.GplSetConnection(evClient);
                    evSocket.ReceiveBufferSize = bufferSize;
                    // The 100 ms timeout makes Receive return regularly, so the thread can flush
                    // batched events and notice a stop request even when the controller sends
                    // nothing.
                    evSocket.ReceiveTimeout = 100;
                    var addr = IPAddress.Parse(IpAddress);
                    evSocket.Connect(addr, Port);
                    isEvents = true;
                }
            }
            catch (Exception)
            {
                // The half-built client is closed and the exception rethrown. In ClientEventThread
                // this leaves the loop through the outer catch instead of retrying.
                isEvents = false;
                evClient.Close();
                throw;
            }

            return isEvents;
        }

        private bool DisConnect()
        {
            try
            {
                // evClient is set to null after closing, so a second call does nothing.
                if (evClient != null)
                {
                    evClient.Close();
                    Communications.GplClearConnection(evClient);
                    evClient = null;
                }
            }
            catch (Exception)
            {
                isEvents = false;
            }

            return false;
        }
        private void RaiseMainEvent(ArrayList e)
        {
            if (GplEvent != null)
            {
                GplEvent(e);
            }
        }

        private void QueueEvent(GPLEventObj nMess)
        {
            // The batch is collected under the lock but raised after the lock is released, so
            // handlers never run while the list is locked.
            ArrayList toRaise = null;
            lock (eventListLock)
            {
                if ((eventList == null))
                {
                    eventList = new ArrayList();
                }
                else
                {
                    GPLEventObj.GPLEvents ecode = nMess.EventCode;
                    // Scans from the newest entry for one with the same code, and the new event
                    // replaces it. For output events the old text is kept in front, e.g. pending
                    // "ab" followed by new "cd" becomes one output event "abcd".
                    for (int i = eventList.Count - 1; i >= 0; i--)
                    {
                        GPLEventObj tempEvent;
                        tempEvent = (GPLEventObj)eventList[i];
                        GPLEventObj.GPLEvents event_code = tempEvent.EventCode;
                        if ((ecode == event_code))
                        {
                            if ((ecode == GPLEventObj.GPLEvents.EventOutput))
                            {
                                nMess.EventData = tempEvent.EventData + nMess.EventData;
                            }
                            eventList.RemoveAt(i);
                            break;
                        }
                    }
                }
                eventList.Add(nMess);
                // When no window is open, the whole list including this event is delivered at once
                // and a 100 ms window starts. Inside a window, events wait for PollEvent unless
                // more than 1000 are pending.
                if (((eventListTime == NullTime || (eventList.Count > 1000))))
                {
                    toRaise = eventList;
                    eventList = null;
                    eventListTime = (DateTime.Now.AddMilliseconds(100));
                }
            }
            if (toRaise != null)
            {
                RaiseMainEvent(toRaise);
            }
        }

        private void PollEvent()
        {
            if ((eventListTime != NullTime))
            {
                // Once the window has passed it is closed, even if nothing is pending, so the next
                // queued event is delivered at once again. For example, an event at 0 ms is raised
                // immediately, and events at 30 and 60 ms are raised together at the first loop
                // pass after 100 ms.
                if ((DateTime.Compare(DateTime.Now, eventListTime) > 0))
                {
                    eventListTime = NullTime;
                    ArrayList toRaise;
                    lock (eventListLock)
                    {
                        toRaise = eventList;
                        eventList = null;
                    }
                    if ((toRaise != null))
                    {
                        RaiseMainEvent(toRaise);
                    }
                }
            }
        }

        /// <summary>
        /// Searches arr from sindex for a complete &lt;E&gt;...&lt;/E&gt; frame. On success it sets
        /// sindex to the first byte after &lt;E&gt;, eindex to the '&lt;' of &lt;/E&gt;, and stt to
        /// 0. Otherwise it leaves both indexes unchanged and stt at 1, which means more bytes are
        /// needed.
        /// </summary>
        private static void FindEvent(ref byte[] arr, ref int sindex, ref int eindex, ref int stt)
        {
            int ns;
            int ne;
            int nbytes = arr.Length;
            stt = 1;
            ns = sindex - 1;
            while (true)
            {
                ns = Array.IndexOf(arr, l_angle, ns + 1);     // find '<'
                // A '<' that sits too close to the end of the buffer to hold a full tag means the
                // frame is still incomplete.
                if (ns < 0 || ns + 2 >= nbytes)
                {
                    return;
                }
                else if (arr[ns + 1] != E_char || arr[ns + 2] != r_angle)
                {
                    continue;               //Not '<E>'
                }
                ns += 3; // Skip
                ne = ns;
                ns = Array.IndexOf(arr, l_angle, ns);        // find '<': Start of trailer?
                if (ns < 0 || ns + 3 >= nbytes)
                {
                    return;
                }
                // An <L>count</L> trailer gives the byte length of the data that follows it. That
                // data is skipped unparsed, so a '<' inside it cannot be taken for the closing
                // tag.
                if (arr[ns + 1] == L_char && arr[ns + 2] == r_angle)
                {
                    int SrcBeg;
                    ns += 3;
                    SrcBeg = ns;                        //Save Start of Data
                    ns = Array.IndexOf(arr, l_angle, ns);        // find '<': end of source data?
                    if (ns < 0 || ns + 4 >= nbytes)
                    {
                        return;
                    }
                    if (arr[ns + 1] != slash || arr[ns + 2] != L_char || arr[ns + 3] != r_angle)
                    {
                        throw (new Exception("EventClient Class: Message Parsing Error"));     // not '</L>':
                    }
                    // Example: for <E>3,T1<L>2</L>a<</E> the count is 2, so the search resumes
                    // after "a<" and finds </E>.
                    string src_count = Encoding.UTF8.GetString(arr, SrcBeg, ns - SrcBeg);
                    int nsrc = NumberUtils.ToInteger(src_count);
                    if (nsrc < 0)
                    {
                        throw (new Exception("EventClient Class: Message Parsing Error"));     // Count not numeric
                    }

                    nsrc += ns + 4;
                    if (nsrc >= nbytes)
                    {
                        return;
                    }

                    ns = Array.IndexOf(arr, l_angle, nsrc);        // find < after source
                    if (ns < 0)
                    {
                        return;
                    }
                    if (ns + 3 >= nbytes)
                    {
                        return;
                    }
                }
                // Without a length trailer, any '<' that does not begin </E> is passed over until
                // the closing tag is found.
                while (arr[ns + 1] != slash || arr[ns + 2] != E_char || arr[ns + 3] != r_angle)
                {
                    // not '</E>'
                    ns = Array.IndexOf(arr, l_angle, ns + 1);
                    if (ns < 0 || ns + 3 >= nbytes)
                    {
                        return;
                    }
                }
                sindex = ne;
                eindex = ns;
                stt = 0;

                return;
            }
        }

        private void ClientEventThread()
        {
            byte[] rawData = null;
            // One byte larger than bufferSize, and each Receive may fill all of it.
            byte[] nData = new byte[bufferSize + 1];
            int numbytes = 0;
            int msgStt = 0;
            try
            {
                bool reconnect = true;
                // Loops again only after the controller closes the connection. Any exception,
                // including a failed connect, leaves the loop through the catch below.
                while (reconnect && ConnectEvents(ipAddress, 1403))
                {
                    reconnect = false;
                    // Each new connection starts with an empty buffer, no pending events and no
                    // open window.
                    Array.Resize(ref rawData, 0);
                    lock (eventListLock) { eventList = null; }
                    eventListTime = NullTime;
                    while (true)
                    {
                        evSocket.Blocking = true;
                        SocketError soc_err = new SocketError();
                        numbytes = evSocket.Receive(nData, 0,nData.Length , SocketFlags.None, out soc_err);
                        // Timeouts and would-block results become numbytes = -1, so that pass only
                        // polls. Any other socket error throws and ends the thread.
                        if (soc_err != SocketError.Success)
                        {
                            numbytes = -1;
                            if (soc_err != SocketError.TimedOut && soc_err != SocketError.WouldBlock)
                            {
                                throw new SocketException((int)soc_err);
                            }
                        }
                        // Checked before the received bytes are processed, so data from the final
                        // Receive after a stop request is dropped.
                        if (!bEnabled)
                        {
                            break;
                        }

                        PollEvent();
                        if (numbytes < 0)
                        {
                            continue;
                        }
                        else if (numbytes == 0)
                        {
                            // connection closed by the controller: connect again
                            DisConnect();
                            // DisConnect does not clear isEvents on success, so it is cleared here
                            // to make ConnectEvents build a new client.
                            isEvents = false;
                            reconnect = true;
                            break;
                        }
                        // Received bytes are appended after any partial frame left over from
                        // earlier reads.
                        int old_len = rawData.Length;
                        Array.Resize(ref rawData, old_len + numbytes);
                        Array.Copy(nData, 0, rawData, old_len, numbytes);
                        // start of message?

                        int sstart, eEnd;
                        GPLEventObj nMess;
                        // Parsing always restarts at offset 0; eEnd is only an output here.
                        sstart = 0; eEnd = old_len;
                        FindEvent(ref rawData, ref sstart, ref eEnd, ref msgStt);
                        // process all in message
                        if (msgStt <= 0)
                        {
                            do
                            {
                                // sstart and eEnd bound the frame body. After decoding, the scan
                                // resumes 4 bytes past eEnd to skip </E>.
                                nMess = DecodeMessage(ref rawData, sstart, eEnd);
                                QueueEvent(nMess);
                                // move on past this message
                                sstart = eEnd + 4;
                                FindEvent(ref rawData, ref sstart, ref eEnd, ref msgStt);

                            } while ((msgStt == 0));
                        }
                        //all messages have been processes move start to front
                        numbytes = rawData.Length - sstart;
                        // Bytes before sstart belong to frames already consumed; the remaining
                        // tail, an incomplete frame or nothing, is moved to the front. If no frame
                        // was found, sstart is still 0 and the whole buffer is kept.
                        Array.Copy(rawData, sstart, rawData, 0, numbytes);
                        Array.Resize(ref rawData, numbytes);
                    }
                }
            }
            catch (Exception exll)
            {
                // Any exception ends the thread after a console message; the connection is closed
                // just below.
                Console.WriteLine("ClientEventThread: " + exll.Message);
            }
            DisConnect();
        }

        /// <summary>
        /// Decodes a frame body that runs from spos up to epos, the '&lt;' of &lt;/E&gt;. The text
        /// before the first '&lt;' is "code,thread". An &lt;L&gt;n&lt;/L&gt; trailer is followed by
        /// n bytes of event data, and an 8-byte tag beginning with &lt;S carries
        /// "statusCode,statusString" up to its 9-byte closing tag. A body with no '&lt;' yields
        /// only an event code, taken from its first byte.
        /// </summary>
        private GPLEventObj DecodeMessage(ref byte[] msg, int spos, int epos)
        {
            GPLEventObj DecodeMessage = new GPLEventObj();
            int start;
            int len;
            int TrailStart = -1, tagEnd = -1, infoStart = -1, infoEnd = -1;
            start = Array.IndexOf(msg, l_angle, spos, epos - spos);
            if (start >= 0)
            {
                if (start + 3 > epos)
                {
                    throw (new Exception("EventClient Class: Message Format Error"));
                }
                switch (msg[start + 1])
                {
                    case  L_char: 
                        if (msg[start + 2] != r_angle)
                        {
                            throw (new Exception("EventClient Class: Message Format Error"));
                        }
                        TrailStart = start;
                        start = Array.IndexOf(msg, l_angle, start + 1, epos - start);
                        if (start < 0 || start + 3 > epos || msg[start + 1] != slash || msg[start + 2] != L_char || msg[start + 3] != r_angle)
                        {
                            throw (new Exception("EventClient Class: Message Format Error"));
                        }
                        tagEnd = start;
                        break;

                    case S_char: 
                        // The status opening tag must be exactly 8 bytes, with its '>' at offset
                        // 7; the closing tag must be 9 bytes, with its '>' at offset 8.
                        if (start + 7 > epos || msg[start + 7] != r_angle) // found Start of STATUS  Trailer
                        {
                            throw (new Exception("EventClient Class: Message Format Error")); // shortest possible trailer
                        }
                        infoStart = start;
                        start = Array.IndexOf(msg, l_angle, start + 1, epos - start);
                        if (start < 0 || start + 8 > epos || msg[start + 1] != slash || msg[start + 2] != S_char || msg[start + 8] != r_angle) // find the rest
                        {
                            throw (new Exception("EventClient Class: Message Format Error"));
                        }
                        infoEnd = start;
                        break;

                    default:
                        throw (new Exception("EventClient Class: Message Format Error"));
                }
            }

            if (infoStart >= 0)
            {
                len = infoStart - spos;
                string[] tags = Encoding.UTF8.GetString(msg, spos, len).Split(new char[] { ',' });
                DecodeMessage.EventCode = (GPLEventObj.GPLEvents)NumberUtils.ToInteger(tags[0]);
                DecodeMessage.EventThread = tags[1];
                // The status text lies between the 8-byte opening tag and the closing tag.
                len = infoEnd - infoStart - 8;
                string[] infos = Encoding.UTF8.GetString(msg, infoStart + 8, len).Split(new char[] { ',' });
                DecodeMessage.StatusCode = NumberUtils.ToInteger(infos[0]);
                DecodeMessage.StatusString = infos[1];
            }
            else if (TrailStart >= 0)
            {
                len = TrailStart - spos;
                string[] tags = Encoding.UTF8.GetString(msg, spos, len).Split(new char[] { ',' });
                DecodeMessage.EventCode = (GPLEventObj.GPLEvents)NumberUtils.ToInteger(tags[0]);
                DecodeMessage.EventThread = tags[1];
                len = tagEnd - TrailStart - 3;
                // Example: the body "3,T1<L>5</L>hello" gives code 3, thread "T1", length 5 and
                // data "hello". The length counts bytes, read from just after </L>.
                len = NumberUtils.ToInteger(Encoding.UTF8.GetString(msg, TrailStart + 3, len)); //Data length
                string ostr = Encoding.UTF8.GetString(msg, tagEnd + 4, len);
                DecodeMessage.EventData = ostr;
            }
            else
            {
                // Without a trailer only the first byte is read, e.g. "7" gives code 7, and any
                // further bytes are ignored.
                len = spos;
                DecodeMessage.EventCode = (GPLEventObj.GPLEvents)NumberUtils.ToInteger(Encoding.UTF8.GetString(msg, len, 1));
            }
            // Every decoded message is marked valid, because malformed frames throw instead of
            // returning.
            DecodeMessage.EventValid = true;
            return DecodeMessage;
        }
    }
}
