/*
 * Runs a line-based TCP command session with a controller. Each transaction holds a shared lock
 * while it writes a CRLF-terminated text command, then blocks reading lines until a block running
 * from a '<data>' marker to '</status>' has arrived. DecodeMessage splits that block into data
 * text and a numeric status. The command-sending Internal methods start with CheckConnection, so
 * nothing can be sent until Connect has opened the socket, or after a keep-alive write has failed.
 * A System.Timers.Timer is stopped while an exchange runs and restarted afterwards, so its
 * 20-second tick lands only on an idle link. Higher-level helpers build project, thread,
 * breakpoint, stack, variable, error-log, directory and data-ID commands and parse the comma-,
 * pipe- or line-separated reply text into result objects.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ralvenia.Common.Communication.Protocols.GplComm
{
    /// <summary>
    /// Holds at most one controller connection at a time. The command methods throw a "Not
    /// connected" style exception until Connect has succeeded.
    /// </summary>
    public class Communications
    {
        #region Private Fields
        /// <summary>
        /// Replaced by a new TcpClient on each fresh connect and set to null by DisconnectInternal.
        /// isConnected and CheckConnection both test it for null before using it.
        /// </summary>
        private TcpClient comClient;
        /// <summary>
        /// Idle timer. ConnectInternal sets its interval to 20 seconds. Command paths disable it
        /// for the length of an exchange and re-enable it afterwards, which restarts the count. Its
        /// Elapsed handler runs on a thread-pool thread and does not take lockObject.
        /// </summary>
        private System.Timers.Timer ComTimer;
        private bool IsLoggingEnabled;
        /// <summary>
        /// Set to true by DataIdPut for IDs outside its exempt ranges. Inside the class it is
        /// cleared only through the DataModified setter.
        /// </summary>
        private bool bDataModified;
        private int LastPort;
        /// <summary>
        /// Chooses what ComTimer_Tick does: write a blank line when true, or only log to the
        /// console when false.
        /// </summary>
        private bool ComKeepAlive;
        /// <summary>
        /// Set when a keep-alive write fails. From then on, CheckConnection throws a
        /// GPLMessageException for every command until ConnectInternal clears the flag on a new
        /// connection attempt.
        /// </summary>
        private bool ComTimedOut;
        /// <summary>
        /// Evaluated on each read from the socket's last known state. It can stay true until a read
        /// or write notices that the peer has gone; CheckConnection tears the client down once it
        /// reads false.
        /// </summary>
        private bool isConnected =>  comClient is object && comClient.Connected;
        /// <summary>
        /// Serialises every send/receive pair. C# locks are re-entrant on the same thread, so
        /// ReadMessageObject and DisConnect can take the lock again while an Internal method
        /// already holds it.
        /// </summary>
        private readonly object lockObject = new object();
        private int gplEventPort = 1402;
        private string LastIPAddress = "";
        /// <summary>
        /// Used for every write and for the DataAvailable check. Replies are read only through
        /// RdStrm, which wraps the same socket stream.
        /// </summary>
        private NetworkStream NetStrm;
        private StreamReader RdStrm;
        /// <summary>
        /// Public event client. ConnectInternal sets it to null on every call, and ConnectEvent
        /// creates and starts a new one. DisconnectInternal stops its thread but leaves the
        /// reference in place.
        /// </summary>
        public EventClientClass GplEvents;
        #endregion

        #region Constructor
        /// <summary>
        /// Only wires up the tick handler. ConnectInternal is what sets the interval and enables
        /// the timer.
        /// </summary>
        public Communications()
        {
            ComTimer = new System.Timers.Timer();
            ComTimer.Elapsed += ComTimer_Tick;
        }

        #endregion

        #region Events

        public delegate void GplCommErrorEventHandler();
        /// <summary>
        /// Raised after a failed read or write has already disconnected the client, so handlers see
        /// IsActive as false. The keep-alive failure path does not raise it.
        /// </summary>
        public event GplCommErrorEventHandler GplCommError;

        public delegate void GplCommTransactionEventHandler();
        /// <summary>
        /// Raised from the finally block of each locked public command, so it fires even when the
        /// command throws. Connect raises it only when the connection succeeds.
        /// </summary>
        public event GplCommTransactionEventHandler GplCommTransaction;

        public delegate void GplLogSendMessageEventHandler(string Message);
        /// <summary>
        /// Receives the exact outgoing text, line ending included, when EnableMessageLogging is
        /// true.
        /// </summary>
        public event GplLogSendMessageEventHandler GplLogSendMessage;

        public delegate void GplLogRecieveMessageEventHandler(string Message);
        /// <summary>
        /// Receives the raw reply block, from the data marker through the status tag, when logging
        /// is on. A failed read leaves the buffer empty, so nothing is logged for it.
        /// </summary>
        public event GplLogRecieveMessageEventHandler GplLogRecieveMessage;
        #endregion
        #region Public Properties
        /// <summary>
        /// Reports the live socket state rather than a stored flag. It turns false as soon as
        /// DisconnectInternal nulls the client.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isConnected;
            }
        }

        /// <summary>
        /// Address string of the last successful Connect. It is empty before any connect and after
        /// a failed attempt, but DisConnect does not clear it.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return LastIPAddress;
            }
        }

        /// <summary>
        /// Port of the last successful Connect. It is reset to 0 only when a connect attempt
        /// throws.
        /// </summary>
        public int PortAddress
        {
            get
            {
                return LastPort;
            }
        }

        /// <summary>
        /// Read on every timer tick, so a change takes effect at the next idle interval without
        /// reconnecting.
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                return ComKeepAlive;
            }

            set
            {
                ComKeepAlive = value;
            }
        }

        public bool EnableMessageLogging
        {
            get
            {
                return IsLoggingEnabled;
            }

            set
            {
                IsLoggingEnabled = value;
            }
        }

        /// <summary>
        /// Lets callers read and reset the flag that DataIdPut raises; the rest of the class never
        /// resets it.
        /// </summary>
        public bool DataModified
        {
            get
            {
                return bDataModified;
            }

            set
            {
                bDataModified = value;
            }
        }
        #endregion
        #region "Public State Functions"

        #region Connect

        /// <summary>
        /// Returns true at once, without reconnecting, when a socket is already open. Exceptions
        /// from the attempt, such as unparsable address text or the 5-second connect timeout,
        /// propagate to the caller, and no transaction event is raised in that case.
        /// </summary>
        public bool Connect(string IpAddress, int Port)
        {
            bool bretValue;

            lock(lockObject)
            {
                bretValue = ConnectInternal(IpAddress, Port);
            }
            if (bretValue)
            {
                if (GplCommTransaction != null) GplCommTransaction();
            }
            return bretValue;
        }

        private bool ConnectInternal(string IpAddress, int Port)
        {
            bool bretValue;

            // Drops any previous event client reference even when an existing connection is
            // reused. Callers that need events must call ConnectEvent again after every Connect.
            GplEvents = null;
            try
            {
                bretValue = isConnected;
                if (!bretValue)
                {
                    // The interval and the time-out flag are reset before the socket is created,
                    // so a keep-alive failure from an earlier session does not block the new one.
                    ComTimer.Interval = 20000;
                    ComTimedOut = false;
                    comClient = new System.Net.Sockets.TcpClient();
                    // Disables Nagle buffering, so each short command line is sent at once instead
                    // of being held for coalescing.
                    comClient.NoDelay = true;
                    GplSetConnection(comClient);
                    System.Net.IPAddress ipadd = System.Net.IPAddress.Parse(IpAddress);
                    // Waits at most 5000 ms for the connect task. A timeout is turned into a
                    // SocketException, which the catch below rethrows after clearing the stored
                    // address and port.
                    if (!comClient.ConnectAsync(ipadd, Port).Wait(5000))
                        throw new System.Net.Sockets.SocketException(10060);
                    // Polls Connected up to 201 times with 100 ms sleeps, about 20 seconds in all;
                    // after a completed connect the first check normally succeeds. If it never
                    // becomes true, the method returns false without an exception and the streams
                    // are left unset.
                    for (int i = 0; i <= 200; i++)
                    {
                        bretValue = isConnected;
                        if (bretValue )
                            break;
                        System.Threading.Thread.Sleep(100);
                    }

                    if (bretValue)
                    {
                        // RdStrm buffers incoming bytes internally. Reading replies directly from
                        // NetStrm would therefore miss any data RdStrm has already pulled in.
                        NetStrm = comClient.GetStream();
                        RdStrm = new System.IO.StreamReader(comClient.GetStream());
                        LastIPAddress = IpAddress;
                        LastPort = Port;
                        // The idle timer starts only once the streams exist, because ComTimer_Tick
                        // writes to NetStrm.
                        ComTimer.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing these on failure keeps IPAddress and PortAddress from reporting a
                // target that never connected.
                LastIPAddress = "";
                LastPort = 0;
                throw ex;
            }

            return bretValue;
        }

        /// <summary>
        /// Creates the event client only while the command socket is open; EventClientClass
        /// receives just the address string. When not connected it returns the current GplEvents,
        /// which is null after any Connect call. It runs without taking lockObject.
        /// </summary>
        public EventClientClass ConnectEvent(string IpAddress)
        {
            if (this.isConnected)
            {
                this.GplEvents = new EventClientClass(IpAddress);
                this.GplEvents.StartClientThread();
            }
            return GplEvents;
        }

        #endregion
        #region DisConnect
        /// <summary>
        /// Works when already disconnected, because DisconnectInternal skips a null client.
        /// GplCommTransaction is raised in every case.
        /// </summary>
        public void DisConnect()
        {
            try
            {
                lock (lockObject)
                {
                    DisconnectInternal();
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        /// <summary>
        /// Closes and forgets the client and stops the event client thread. Exceptions from this
        /// teardown are swallowed, and the timer is disabled whether or not closing threw. NetStrm
        /// and RdStrm keep their old references.
        /// </summary>
        private void DisconnectInternal()
        {
            {
                try
                {
                    if (comClient is object)
                    {
                        comClient.Close();
                        // Runs after Close. It waits on the underlying socket and forces a
                        // shutdown if the socket still reports connected after about a second.
                        GplClearConnection(comClient);
                        comClient = null;
                    }

                    if (GplEvents is object)
                        GplEvents.StopClientThread();
                }
                catch (Exception)
                {
                }
                ComTimer.Enabled = false;
            }
        }
        #endregion
        /// <summary>
        /// Clears buffered output on the event client under the command lock. It does nothing when
        /// no event client exists.
        /// </summary>
        private void ClearOutputEvents()
        {
            lock (lockObject)
            {
                ClearOutputEventsInternal();
            }
        }

        private void ClearOutputEventsInternal()
        {
            if (GplEvents is object)
                GplEvents.ClearOutput();
        }

        #region SendCmd

        /// <summary>
        /// General request/response path. The write and the reply read both happen under
        /// lockObject, so concurrent callers cannot interleave replies. Errors from CheckConnection
        /// or the write propagate; read failures come back as an invalid MessageObj with status
        /// -999.
        /// </summary>
        public MessageObj SendCmd(string OutData)
        {
            try
            {
                lock (lockObject)
                {
                    return SendCmdInternal(OutData);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }
        private MessageObj SendCmdInternal(string OutData)
        {
            // CheckConnection may tear down a dead client first, so the isConnected test just
            // after it sees the result of that cleanup.
            CheckConnection();
            if (!isConnected)
                throw new Exception("Not Connected to Controller");

            // Stopping the timer keeps the keep-alive blank line from being scheduled in the
            // middle of this exchange; it is restarted at the end.
            ComTimer.Enabled = false;
            // ASCII encoding, unlike the UTF-8 used by the other senders, so any non-ASCII
            // character in OutData goes out as '?'.
            byte[] writeBuffer = Encoding.ASCII.GetBytes(OutData + "\r\n");

            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(OutData + "\r\n");
            }
            NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

            MessageObj objRcvdMessage = new MessageObj();
            // An empty command still sends a bare line ending but does not wait for a reply; the
            // caller receives a default MessageObj.
            if (OutData.Length > 0)
            {
                objRcvdMessage = ReadMessageObject();
            }

            // Re-enabling restarts the 20-second idle count from this moment.
            ComTimer.Enabled = true;
            return objRcvdMessage;
        }

        /// <summary>
        /// Writes the command and returns a default MessageObj without reading. Any reply the
        /// controller sends stays in the stream and is consumed by the next read, which skips lines
        /// until it finds a '&lt;data&gt;' marker.
        /// </summary>
        public MessageObj SendCmdNoWait(string OutData)
        {
            try
            {
                lock (lockObject)
                {
                    return SendCmdNoWaitInternal(OutData);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }
        private MessageObj SendCmdNoWaitInternal(string OutData)
        {
            CheckConnection();
            if (!isConnected)
                throw new Exception("Not Connected to Controller");

            ComTimer.Enabled = false;
            // UTF-8 encoding, so non-ASCII text goes out as multi-byte sequences rather than '?'.
            byte[] writeBuffer = Encoding.UTF8.GetBytes(OutData + "\r\n");

            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(OutData + "\r\n");
            }
            NetStrm.Flush();
            NetStrm.Write(writeBuffer, 0, writeBuffer.Length);
            MessageObj objRcvdMessage = new MessageObj();
            ComTimer.Enabled = true;
            return objRcvdMessage;
        }
        #endregion SendCmd
        #region Memory Functions
        /// <summary>
        /// Sends 'memory' and, when the status code is 0, reads the free and used figures from the
        /// second and third lines of the reply data. Each of those lines is split on ',' and ':'
        /// and fields 1 and 3 are used. For a line shaped like 'Free: 12.5MB, Blocks: 40', field 1
        /// is ' 12.5MB', which is lowercased and stripped of trailing 'm' and 'b' to ' 12.5'; field
        /// 3 is ' 40'.
        /// </summary>
        public MemoryStatusObj GetMemoryStatus()
        {
            MessageObj objMsgRcv = new MessageObj();
            MemoryStatusObj objMemStt = new MemoryStatusObj();
            string inMessage = "memory";
            try
            {
                objMsgRcv = SendCmd(inMessage);
                objMemStt.objRawMessage = objMsgRcv.objRawMessage;
                objMemStt.objStatusCode = objMsgRcv.objStatusCode;
                objMemStt.objStatusDesc = objMsgRcv.objStatusDesc;
                if (objMemStt.objStatusCode == 0)
                {
                    // The first line, index 0, is skipped. The split character is whatever
                    // StringUtils.ToChar returns for the two-character line ending.
                    string[] sl0 = objMsgRcv.objData.Split(StringUtils.ToChar("\r\n"));
                    string[] sl1 = sl0[1].Split(new char[] { ',', ':' });
                    string[] sl2 = sl0[2].Split(new char[] { ',', ':' });
                    objMemStt.objTotalFree = NumberUtils.ConvertToSingle(sl1[1].ToLower().Trim(new char[] { 'm', 'b' }));
                    objMemStt.objNumberFree = NumberUtils.ConvertToInteger(sl1[3]);
                    objMemStt.objTotalUsed = NumberUtils.ConvertToSingle(sl2[1].ToLower().Trim(new char[] { 'm', 'b' }));
                    objMemStt.objNumberUsed = NumberUtils.ConvertToInteger(sl2[3]);
                }
            }
            catch (Exception ex)
            {
                // Only a negative status already held in objMsgRcv becomes a returned result. Any
                // other exception, including a parse error on a status-0 reply, is rethrown.
                if (objMsgRcv.objStatusCode < 0)
                {
                    objMemStt.objStatusCode = objMsgRcv.objStatusCode;
                    objMemStt.objStatusDesc = objMsgRcv.objStatusDesc;
                }
                else
                    throw ex;
            }
            return objMemStt;
        }
        #endregion
        #region Message Decoder
        /// <summary>
        /// Callers can use it to collect a reply that SendCmdNoWait left unread. It takes the same
        /// lock as the senders.
        /// </summary>
        public MessageObj ReadMessageObject()
        {
            lock (lockObject)
            {
                return ReadMessageObjectInternal();
            }
        }

        /// <summary>
        /// Framing is purely textual rather than by byte count. A reply starts at a line containing
        /// '&lt;data&gt;' and ends once '&lt;/status&gt;' has been seen. Both searches run on a
        /// lowercased copy, so tag case does not matter at this stage.
        /// </summary>
        private MessageObj ReadMessageObjectInternal()
        {
            string strBuff = "";

            MessageObj outObj = new MessageObj();
            try
            {
                int iPos;
                do
                {
                    // At end of stream ReadLine returns null; a closed peer is treated as a read
                    // failure.
                    string line = RdStrm.ReadLine();
                    if (line == null)
                        throw new IOException("Connection closed by controller");
                    strBuff = line + "\r\n";
                    // InStr returning 0 means not found, so every line before the one holding the
                    // marker is discarded. Mid then cuts off any text ahead of the marker on that
                    // line.
                    iPos = StringUtils.InStr(strBuff.ToLower(), "<data>");
                }
                while (iPos == 0);
                strBuff = StringUtils.Mid(strBuff, iPos);

                // Each appended line gets a CRLF back because ReadLine strips the terminator. The
                // loop can end on a line that carries more text after '</status>'; DecodeMessage
                // ignores that text.
                do
                {
                    string nextLine = RdStrm.ReadLine();
                    if (nextLine == null)
                        throw new IOException("Connection closed by controller");
                    strBuff = strBuff + nextLine + "\r\n";
                }
                while (StringUtils.InStr(strBuff.ToLower(), "</status>") == 0);
                outObj.objRawMessage = strBuff;

                // Whatever the socket still has pending after the block is read and discarded one
                // character at a time, so a stray trailing line is not taken as the start of the
                // next reply.
                while(NetStrm.DataAvailable)
                {
                    RdStrm.Read();
                }
            }
            catch (SocketException)
            {
                // Both catch branches do the same work. Any read failure, including end of stream,
                // is reported in the returned object instead of thrown: status -999, objValid
                // false. The client is disconnected, re-entering the lock already held, and
                // GplCommError fires.
                strBuff = "";
                outObj.objValid = false;
                outObj.objStatusCode = -999;
                outObj.objStatusDesc = "Communication Timeout";
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
            }
            catch (Exception)
            {
                strBuff = "";
                outObj.objValid = false;
                outObj.objStatusCode = -999;
                outObj.objStatusDesc = "Communication Timeout";
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
            }
            // Only a non-empty buffer is decoded and logged. DecodeMessage can still throw
            // "Message Format Error" here, and that exception reaches the caller.
            if (strBuff.Length > 0)
            {
                outObj = DecodeMessage(strBuff);
                if (IsLoggingEnabled)
                {
                    if (GplLogRecieveMessage != null)
                        GplLogRecieveMessage(strBuff);
                }
            }

            return outObj;
        }
        #endregion
        #region DataID Processing
        /// <summary>
        /// Writes one data ID value and then reads the controller's reply. On return, the caller's
        /// DataID has been replaced by an object decoded from that reply, not updated in place.
        /// </summary>
        public void DataIdPut(ref DataIDObj DataID)
        {
            try
            {
                lock (lockObject)
                {
                    DataIdPutInternal(ref DataID);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        private void DataIdPutInternal(ref DataIDObj DataID)
        {
            string outMessage = "PC";
            string strMessage;
            // The ID is captured before DataID is overwritten below, so the modified-flag check
            // uses the requested ID rather than the one in the reply.
            int iTmp = DataID.objDataID;

            CheckConnection();
            if (DataID.objDataID == 0)
                throw new Exception("ID not valid");
            if (!isConnected)
                throw new Exception("Not Connected");

            try
            {
                ComTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DataIdPut: " + ex.Message);
            }
            // Array index 0 sends the value bare, and any other index wraps it in double quotes.
            // For ID 150, units 0 and 0, index 0 and value 5 the line is PC(150,0,0,0)=5; with
            // index 1 and value abc it is PC(150,0,0,1)="abc".
            if (DataID.objArrayIdx == 0)
            {
                strMessage = outMessage + "(" + StringUtils.ToString(DataID.objDataID) + ","
                + StringUtils.ToString(DataID.objDataUnit1) + "," + StringUtils.ToString(DataID.objDataUnit2) + "," + StringUtils.ToString(DataID.objArrayIdx)
                + ")=" + DataID.objDataValue + "\r\n";
            }
            else
            {
                strMessage = outMessage + "(" + StringUtils.ToString(DataID.objDataID) + ","
                + StringUtils.ToString(DataID.objDataUnit1) + "," + StringUtils.ToString(DataID.objDataUnit2) + "," + StringUtils.ToString(DataID.objArrayIdx)
                + ")=\"" + DataID.objDataValue + "\"\r\n";
            }
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(strMessage);
            }
            try
            {
                NetStrm.Write(writeBuffer, 0, writeBuffer.Length);
            }
            catch (SocketException ex)
            {
                // A write failure stores the socket error code, or -999 for other exceptions, on
                // DataID, then disconnects and raises GplCommError. The method does not return
                // here; execution goes on to read a reply below.
                DataID.objStatusCode = ex.ErrorCode;
                DataID.objStatusDesc = ex.Message;
                Console.WriteLine("DataIdPut: " + ex.ErrorCode);
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
            }
            catch (Exception ex)
            {
                DataID.objStatusCode = -999;
                DataID.objStatusDesc = ex.Message;
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
            }
            MessageObj objRcvdMessage = new MessageObj();
            objRcvdMessage = ReadMessageObject();
            // The decoded reply replaces the caller's object entirely, so any status the catch
            // blocks above wrote onto DataID is superseded by the decode result.
            DataID = DecodeDataID(objRcvdMessage);
            // Decides by ID range, using integer division, whether this write counts as a
            // modification. Below 1000, hundreds 3, 4 and 9 never set the flag, hundreds 1 and 2
            // set it unless the ID is one of the ten listed, and other hundreds set it. 1000–1999,
            // 3000–3999 and 14000–15999 never set it. 2000–2999 set it except for the four listed
            // IDs, and every other range sets it. So 156 leaves the flag unchanged, 157 sets it,
            // 2106 leaves it, 2107 sets it.
            int iTypeTmp = iTmp / 1000;
            switch (iTypeTmp)
            {
                case 0:
                    int iTmp2 = iTmp / 100;
                    switch (iTmp2)
                    {
                        case 3:
                        case 4:
                        case 9: break;
                        case 1:
                        case 2:
                            switch (iTmp)
                            {
                                case 156:
                                case 203:
                                case 213:
                                case 215:
                                case 241:
                                case 243:
                                case 245:
                                case 247:
                                case 248:
                                case 250: break;
                                default: bDataModified = true; break;
                            }
                            break;
                        default: bDataModified = true; break;
                    }
                    break;
                case 2:
                    switch (iTmp)
                    {
                        case 2100:
                        case 2106:
                        case 2108:
                        case 2800: break;
                        default:
                            bDataModified = true;
                            break;
                    }
                    break;
                case 1:
                case 3:
                case 14:
                case 15: break;

                default:
                    bDataModified = true;
                    break;
            }

            ComTimer.Enabled = true;
        }

        /// <summary>
        /// Reads one data ID. As with DataIdPut, a valid reply replaces the ref argument with a
        /// newly decoded object.
        /// </summary>
        public void DataIdGet(ref DataIDObj DataId)
        {
            try
            {
                lock (lockObject)
                {
                    DataIdGetInternal(ref DataId);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }
        /// <summary>
        /// The request is 'PD id,unit1,unit2,index', for example 'PD 150,0,0,0'. Unlike DataIdPut,
        /// every failure here, including a decode error, disconnects, raises GplCommError and
        /// rethrows.
        /// </summary>
        private void DataIdGetInternal(ref DataIDObj DataId)
        {
            string outMessage = "PD";
            CheckConnection();
            if (DataId.objDataID == 0)
                throw new Exception("ID not valid");
            if (!isConnected)
                throw new Exception("Not connected");

            try
            {
                ComTimer.Enabled = false;
                string strMessage = outMessage + " " + StringUtils.ToString(DataId.objDataID) + ","
                + StringUtils.ToString(DataId.objDataUnit1) + "," + StringUtils.ToString(DataId.objDataUnit2) + "," + StringUtils.ToString(DataId.objArrayIdx)
                + "\r\n";
                byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
                if (IsLoggingEnabled)
                {
                    if (GplLogSendMessage != null)
                        GplLogSendMessage(strMessage);
                }

                NetStrm.Write(writeBuffer, 0, writeBuffer.Length);
                MessageObj objRcvdMessage = new MessageObj();

                objRcvdMessage = ReadMessageObject();
                // An invalid reply keeps the caller's object and only copies the -999 status onto
                // it, so the requested ID fields stay as they were.
                if (objRcvdMessage.objValid)
                {
                    DataId = DecodeDataID(objRcvdMessage);
                }
                else
                {
                    DataId.objStatusCode = objRcvdMessage.objStatusCode;
                    DataId.objStatusDesc = objRcvdMessage.objStatusDesc;
                }
                ComTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
                throw ex;
            }
        }
        #endregion
        #region Project Functions
        /// <summary>
        /// Sends 'UNLOAD &lt;name&gt;' with the name unchanged. No catch surrounds the exchange, so
        /// a write failure propagates, while the public wrapper still raises GplCommTransaction.
        /// </summary>
        public CmdStatus UnloadProject(string ProjectName)
        {
            try
            {
                lock (lockObject)
                {
                    return UnloadProjectInternal(ProjectName);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        private CmdStatus UnloadProjectInternal(string ProjectName)
        {
            CheckConnection();
            // An empty name is rejected before any I/O. A null name throws a
            // NullReferenceException at the Length check.
            if (ProjectName.Length == 0)
            {
                throw new Exception("Project Name not valid");
            }
            if (!isConnected)
                throw new Exception("Not connected");

            ComTimer.Enabled = false;
            string First = ProjectName.Substring(0, 1);
            string Remainder = ProjectName.Substring(1, ProjectName.Length - 1);
            string proj = ProjectName;
            string strMessage = "UNLOAD " + proj + "\r\n";
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(strMessage);
            }


            NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

            MessageObj objRcvdMessage = new MessageObj();
            objRcvdMessage = ReadMessageObject();
            CmdStatus status = new CmdStatus();
            status.objResults = objRcvdMessage.objData;
            status.objStatusCode = objRcvdMessage.objStatusCode;
            status.objStatusDesc = objRcvdMessage.objStatusDesc;
            status.objValid = objRcvdMessage.objValid;
            ComTimer.Enabled = true;
            return status;
        }

        /// <summary>
        /// Starts a project with '-event' always set, and adds '-bex' when BreakOnException is
        /// true.
        /// </summary>
        public CmdStatus RunProject(string ProjectName, bool BreakOnException)
        {
            try
            {
                lock (lockObject)
                {
                    return RunProjectInternal(ProjectName, BreakOnException);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        private CmdStatus RunProjectInternal(string ProjectName, bool BreakOnException)
        {
            CheckConnection();
            if (ProjectName.Length == 0)
            {
                throw new Exception("Project Name not valid");
            }
            if (!isConnected)
                throw new Exception("Not connected");

            ComTimer.Enabled = false;
            string First = ProjectName.Substring(0, 1);
            string Remainder = ProjectName.Substring(1, ProjectName.Length - 1);
            // The name is normalised to a capital first letter and a lowercase rest: 'myPROJECT'
            // becomes 'Myproject', so the controller receives 'Start Myproject -event'.
            string proj = First.ToUpper() + Remainder.ToLower();
            string strMessage = "Start " + proj + " -event";
            if (BreakOnException)
                strMessage += " -bex";
            strMessage += "\r\n";
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(strMessage);
            }
            try
            {

                NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

                MessageObj objRcvdMessage = new MessageObj();
                objRcvdMessage = ReadMessageObject();
                CmdStatus status = new CmdStatus();
                status.objResults = objRcvdMessage.objData;
                status.objStatusCode = objRcvdMessage.objStatusCode;
                status.objStatusDesc = objRcvdMessage.objStatusDesc;
                status.objValid = objRcvdMessage.objValid;
                ComTimer.Enabled = true;
                return status;
            }
            catch (Exception ex)
            {
                // Failures from the write or from decoding the reply disconnect the client and
                // come back as a CmdStatus with code -1 and the exception text, not as an
                // exception. Read time-outs already arrive as status -999 from ReadMessageObject.
                this.DisConnect();
                if (GplCommError != null)
                    GplCommError();
                return new CmdStatus() { objStatusCode = -1, objStatusDesc = ex.Message };
            }
        }

        /// <summary>
        /// Overload that exposes every start switch. Unlike the two-argument overload, '-event' is
        /// sent only when TEvent is true.
        /// </summary>
        public CmdStatus RunProject(string ProjectName, string TName, bool Break, bool TEvent, int StackSize, bool Trace, bool BreakOnException)
        {
            try
            {
                lock (lockObject)
                {
                    return RunProjectInternal(ProjectName,  TName,  Break,  TEvent,  StackSize,  Trace,  BreakOnException);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        private CmdStatus RunProjectInternal(string ProjectName, string TName, bool Break, bool TEvent, int StackSize, bool Trace, bool BreakOnException)
        {
            CheckConnection();
            if (ProjectName.Length == 0)
            {
                throw new Exception("Project Name not valid");
            }
            if (!isConnected)
                throw new Exception("Not connected");

            ComTimer.Enabled = false;
            string First = ProjectName.Substring(0, 1);
            string Remainder = ProjectName.Substring(1, ProjectName.Length - 1);
            string proj = First.ToUpper() + Remainder.ToLower();
            // Each switch brings its own trailing space. For project 'demo' with Break, StackSize
            // 4096 and Trace, the line is 'Start Demo -break -stack 4096 -trace ' plus CRLF. With
            // no switches it is 'Start Demo ' plus CRLF, and a stack size of 0 or less leaves out
            // '-stack'.
            string Switches = "";
            if (Break == true)
                Switches = Switches + "-break ";
            if (TEvent == true)
                Switches = Switches + "-event ";
            if (StackSize > 0)
                Switches = Switches + "-stack " + StringUtils.ToString(StackSize) + " ";
            if (Trace == true)
                Switches = Switches + "-trace ";
            if (BreakOnException == true)
                Switches = Switches + "-bex ";

            string strMessage = "Start " + proj + " " + Switches + "\r\n";
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                { GplLogSendMessage(strMessage); }
            }
            try
            {

                NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

                MessageObj objRcvdMessage = new MessageObj();
                objRcvdMessage = ReadMessageObject();
                CmdStatus status = new CmdStatus();
                status.objResults = objRcvdMessage.objData;
                status.objStatusCode = objRcvdMessage.objStatusCode;
                status.objStatusDesc = objRcvdMessage.objStatusDesc;
                status.objValid = objRcvdMessage.objValid;
                ComTimer.Enabled = true;
                return status;
            }
            catch (Exception ex)
            {
                DisConnect();
                if (GplCommError != null)
                    GplCommError();
                return new CmdStatus() { objStatusCode = -1, objStatusDesc = ex.Message };
            }
        }

        /// <summary>
        /// Sends 'COMPILE &lt;name&gt;' keeping the name's case, unlike RunProject. Like
        /// UnloadProject, it lets write failures propagate.
        /// </summary>
        public CmdStatus CompileProject(string ProjectName)
        {
            try
            {
                lock (lockObject)
                {
                    return CompileProjectInternal(ProjectName);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        private CmdStatus CompileProjectInternal(string ProjectName)
        {
            CheckConnection();
            if (ProjectName.Length == 0)
            {
                throw new Exception("Project Name not valid");
            }
            if (!isConnected)
                throw new Exception("Not connected");

            ComTimer.Enabled = false;
            string First = ProjectName.Substring(0, 1);
            string Remainder = ProjectName.Substring(1, ProjectName.Length - 1);
            string proj = ProjectName;
            string strMessage = "COMPILE " + proj + "\r\n";
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(strMessage);
            }

            NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

            MessageObj objRcvdMessage = new MessageObj();
            objRcvdMessage = ReadMessageObject();
            CmdStatus status = new CmdStatus();
            status.objResults = objRcvdMessage.objData;
            status.objStatusCode = objRcvdMessage.objStatusCode;
            status.objStatusDesc = objRcvdMessage.objStatusDesc;
            status.objValid = objRcvdMessage.objValid;
            ComTimer.Enabled = true;
            return status;
        }

        public CmdStatus LoadProject(string FlashPath, string ProjectName)
        {
            try
            {
                lock (lockObject)
                {
                    return LoadProjectInternal(FlashPath, ProjectName);
                }
            }
            finally
            {
                if (GplCommTransaction != null)
                    GplCommTransaction();
            }
        }

        /// <summary>
        /// FlashPath and ProjectName are joined with no separator, so the path must already end
        /// with one: '/flash/' and 'Demo' give 'Load /flash/Demo'. Both arguments must be
        /// non-empty.
        /// </summary>
        private CmdStatus LoadProjectInternal(string FlashPath, string ProjectName)
        {
            CheckConnection();
            if (FlashPath.Length == 0)
            {
                throw new Exception("Flash Path not valid");
            }
            if (ProjectName.Length == 0)
            {
                throw new Exception("Project Name not valid");
            }
            if (!isConnected)
                throw new Exception("Not connected");

            ComTimer.Enabled = false;
            string proj = ProjectName;
            string strMessage = "Load " + FlashPath + proj + "\r\n";
            byte[] writeBuffer = Encoding.UTF8.GetBytes(strMessage);
            if (IsLoggingEnabled)
            {
                if (GplLogSendMessage != null)
                    GplLogSendMessage(strMessage);
            }

            NetStrm.Write(writeBuffer, 0, writeBuffer.Length);

            MessageObj objRcvdMessage = new MessageObj();
            objRcvdMessage = ReadMessageObject();
            CmdStatus status = new CmdStatus();
            status.objResults = objRcvdMessage.objData;
            status.objStatusCode = objRcvdMessage.objStatusCode;
            status.objStatusDesc = objRcvdMessage.objStatusDesc;
            status.objValid = objRcvdMessage.objValid;
            ComTimer.Enabled = true;
            return status;
        }
        #endregion
        #region Gpl Helper Functions
        /// <summary>
        /// Field positions within one thread record, from the name at 0 to the file line at 8.
        /// ThreadShow and ThreadShowAll use them as indices into the split reply.
        /// </summary>
        private enum TMess { ThreadName, ThreadState, StatusCode, StatusString, ProjectName, ProcessName, ProcessLine, FileName, FileLine }

        /// <summary>
        /// Builds 'Show &lt;Keyword&gt; &lt;arg&gt;' and sends it through SendCmd. ErrorLog is the
        /// exception: it goes out as 'Error &lt;arg&gt;' with no Show prefix. A switch not listed
        /// here sends just 'Show '. Exceptions from SendCmd propagate.
        /// </summary>
        public MessageObj GplShow(Switch Switch, string SwitchArg)
        {
            MessageObj objMsgRcv = new MessageObj();
            string command = "";
            switch (Switch)
            {
                case Switch.Thread:
                    command = "Thread " + SwitchArg;
                    break;
                case Switch.DIO:
                    command = "Dio " + SwitchArg;
                    break;
                case Switch.Break:
                    command = "Break " + SwitchArg;
                    break;
                case Switch.Variable:
                    command = "Variable " + SwitchArg;
                    break;
                case Switch.Stack:
                    command = "Stack " + SwitchArg;
                    break;
                case Switch.ErrorLog:
                    command = "Error " + SwitchArg;
                    break;
                case Switch.StartupLog:
                    command = "Startup " + SwitchArg;
                    break;
                default:
                    break;
            }
            string inMessage = "Show " + command;
            if (Switch == Switch.ErrorLog)
                inMessage = command;
            try
            {
                objMsgRcv = SendCmd(inMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return objMsgRcv;
        }

        /// <summary>
        /// Same pattern as GplShow but with the 'Set' prefix. Only Thread, Break and NoBreak
        /// produce a keyword; any other switch sends 'Set ' alone.
        /// </summary>
        public MessageObj GplSet(Switch Switch, string SwitchArg)
        {
            MessageObj objMsgRcv = new MessageObj();
            string command = "";
            switch (Switch)
            {
                case Switch.Thread:
                    command = "Thread " + SwitchArg;
                    break;
                case Switch.Break:
                    command = "Break " + SwitchArg;
                    break;
                case Switch.NoBreak:
                    command = "Nobreak " + SwitchArg;
                    break;
                default:
                    break;
            }

            string inMessage = "Set " + command;
            try
            {
                objMsgRcv = SendCmd(inMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return objMsgRcv;
        }

        /// <summary>
        /// Sends a two-line command: 'Set Global &lt;name&gt; &lt;project&gt;', then the value
        /// followed by the character with code 26. SendCmd appends a further CRLF, so an empty line
        /// follows the value line. SendCmd encodes as ASCII, so non-ASCII characters in the value
        /// arrive as '?'.
        /// </summary>
        public MessageObj GplSetGlobal(string VariableName, string VariableValue, string ProjectName)
        {
            MessageObj objMsgRcv = new MessageObj();
            string command = "Set Global " + VariableName + " " + ProjectName + "\r\n";
            command += VariableValue + ((char)26) + "\r\n";
            try
            {
                objMsgRcv = SendCmd(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return objMsgRcv;
        }

        /// <summary>
        /// The command already ends with CRLF and SendCmd appends another, so an empty line follows
        /// 'Show Global &lt;name&gt; &lt;project&gt;'.
        /// </summary>
        public MessageObj GplGetGlobal(string VariableName, string ProjectName)
        {
            MessageObj objMsgRcv = new MessageObj();
            string command = "Show Global " + VariableName + " " + ProjectName + "\r\n";
            try
            {
                objMsgRcv = SendCmd(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return objMsgRcv;
        }

        public MessageObj ThreadSet(string threadName, int lineNumber, bool Trace)
        {
            string strNameLine = threadName;
            if (lineNumber > 0)
                strNameLine += " -line " + StringUtils.ToString(lineNumber);
            if (Trace == true)
                strNameLine += " -trace";
            else
                strNameLine += " -notrace";
            return GplSet(Switch.Thread, strNameLine);
        }
        /// <summary>
        /// Sends 'Show Thread &lt;name&gt;' and parses the reply in one of two ways. With a
        /// non-empty name and at least eight fields, the reply is read as a single thread record
        /// laid out as TMess; otherwise it is read as a list of name/state pairs.
        /// </summary>
        public ThreadStatusObj ThreadShow(string ThreadName)
        {
            ThreadStatusObj ThreadStt = new ThreadStatusObj();
            MessageObj objMessage = new MessageObj();
            string switchArg = ThreadName;
            objMessage = GplShow(Switch.Thread,switchArg);
            ThreadStt.objData = objMessage.objData;
            ThreadStt.objRawMessage = objMessage.objRawMessage;
            ThreadStt.objStatusCode = objMessage.objStatusCode;
            ThreadStt.objStatusDesc = objMessage.objStatusDesc;
            ThreadStt.objValid = objMessage.objValid;
            // The reply is split both on the line-ending character from StringUtils.ToChar and on
            // commas, so records on separate lines become one flat field list. Each field is then
            // trimmed of CR, LF and spaces.
            string[] sTemp = objMessage.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(new char[] { StringUtils.ToChar("\r\n"), ',' });
            for (int j = 0, loopTo = sTemp.Length - 1; j <= loopTo; j++)
                sTemp[j] = sTemp[j].Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), StringUtils.ToChar("\r\n"), ' ' });
            if (ThreadName.Length > 0 & sTemp.Length >= 8)
            {
                ThreadStt.objThreadName = sTemp[(int)TMess.ThreadName];
                // Any state other than idle, running, paused or error leaves objThreadState at its
                // default.
                switch (sTemp[(int)TMess.ThreadState].ToLower() ?? "")
                {
                    case "idle":
                        {
                            ThreadStt.objThreadState = GplThreadState.Idle;
                            break;
                        }
                    case "running":
                        {
                            ThreadStt.objThreadState = GplThreadState.Running;
                            break;
                        }
                    case "paused":
                        {
                            ThreadStt.objThreadState = GplThreadState.Paused;
                            break;
                        }
                    case "error":
                        {
                            ThreadStt.objThreadState = GplThreadState.ThreadError;
                            break;
                        }
                }

                ThreadStt.objThreadStatus = NumberUtils.ConvertToInteger(sTemp[(int)TMess.StatusCode]);
                // The status text arrives quoted and has its surrounding double quotes removed.
                ThreadStt.objThreadStatusString = sTemp[(int)TMess.StatusString].Trim(new char[] { '"' });
                ThreadStt.objProjectName = sTemp[(int)TMess.ProjectName];
                ThreadStt.objProcessName = sTemp[(int)TMess.ProcessName];
                ThreadStt.objProcessLine = NumberUtils.ConvertToInteger(sTemp[(int)TMess.ProcessLine]);
                ThreadStt.objFileName = sTemp[(int)TMess.FileName];
                ThreadStt.objLineNumber = NumberUtils.ConvertToInteger(sTemp[(int)TMess.FileLine]);
            }
            else
            {
                // The pair arrays are sized round((n - 2) / 2 + 1). With six fields that is 3, one
                // slot per pair at positions 0, 2 and 4. A pair whose name is empty is skipped
                // without advancing i, which leaves the trailing slots null.
                ThreadStt.objThreadList = new string[(int)Math.Round((sTemp.Length - 2) / 2d + 1d)];
                ThreadStt.objThreadStt = new GplThreadState[(int)Math.Round((sTemp.Length - 2) / 2d + 1d)];
                int i = 0;
                int loopTo1 = sTemp.Length - 1;
                for (int j = 0; j <= loopTo1; j += 2)
                {
                    if (sTemp[j].Length > 0)
                    {
                        ThreadStt.objThreadList[i] = sTemp[j];
                        switch (sTemp[j + 1].ToLower() ?? "")
                        {
                            case "idle":
                                {
                                    ThreadStt.objThreadStt[i] = GplThreadState.Idle;
                                    break;
                                }
                            case "running":
                                {
                                    ThreadStt.objThreadStt[i] = GplThreadState.Running;
                                    break;
                                }
                            case "paused":
                                {
                                    ThreadStt.objThreadStt[i] = GplThreadState.Paused;
                                    break;
                                }
                            case "error":
                                {
                                    ThreadStt.objThreadStt[i] = GplThreadState.ThreadError;
                                    break;
                                }
                        }

                        i++;
                    }
                }
            }

            return ThreadStt;
        }

        /// <summary>
        /// Sends 'Show Thread  -web' (the argument carries its own leading space) and expects one
        /// thread per line, with '|'-separated fields in TMess order. Every element also carries a
        /// copy of the whole reply's data, raw text and status.
        /// </summary>
        public ThreadStatusObj[] ThreadShowAll()
        {
            MessageObj objMessage = new MessageObj();
            ThreadStatusObj[] ThreadStt;
            string switchArg = " -web";
            objMessage = GplShow(Switch.Thread, switchArg);
            string[] sTemp = objMessage.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(new char[] { StringUtils.ToChar("\r\n")});
            ThreadStt = new ThreadStatusObj[sTemp.Length];
            for (int j = 0, loopTo = sTemp.Length - 1; j <= loopTo; j++)
            {
                // An empty line anywhere discards the whole result and returns null. An empty
                // reply ends the same way, because trimming and splitting '' yields one empty
                // line.
                if (sTemp[j].Length == 0)
                {
                    ThreadStt = null;
                    break;
                }
                string[] ts = sTemp[j].Split(new char[] { '|' });
                ThreadStt[j] = new ThreadStatusObj();
                ThreadStt[j].objData = objMessage.objData;
                ThreadStt[j].objRawMessage = objMessage.objRawMessage;
                ThreadStt[j].objStatusCode = objMessage.objStatusCode;
                ThreadStt[j].objStatusDesc = objMessage.objStatusDesc;
                ThreadStt[j].objValid = objMessage.objValid;
                ThreadStt[j].objThreadName = ts[(int)TMess.ThreadName].Trim();
                switch (ts[(int)TMess.ThreadState].Trim().ToLower() ?? "")
                {
                    case "idle":
                        {
                            ThreadStt[j].objThreadState = GplThreadState.Idle;
                            break;
                        }
                    case "running":
                        {
                            ThreadStt[j].objThreadState = GplThreadState.Running;
                            break;
                        }
                    case "paused":
                        {
                            ThreadStt[j].objThreadState = GplThreadState.Paused;
                            break;
                        }
                    case "error":
                        {
                            ThreadStt[j].objThreadState = GplThreadState.ThreadError;
                            break;
                        }
                }

                // Fields 2 through 8 are read by literal index, matching the StatusCode through
                // FileLine positions of TMess. A line with fewer than nine fields throws
                // IndexOutOfRangeException.
                ThreadStt[j].objThreadStatus = NumberUtils.ConvertToInteger(ts[2]);
                ThreadStt[j].objThreadStatusString = ts[3].Trim(new char[] { ' ', '"' });
                ThreadStt[j].objProjectName = ts[4].Trim();
                ThreadStt[j].objProcessName = ts[5].Trim();
                ThreadStt[j].objProcessLine = NumberUtils.ConvertToInteger(ts[6].Trim());
                ThreadStt[j].objFileName = ts[7].Trim();
                ThreadStt[j].objLineNumber = NumberUtils.ConvertToInteger(ts[8]);
            }

            return ThreadStt;
        }
        /// <summary>
        /// Adds one mode switch per StepFlag; StepNext and unknown flags add none. SkipErrors
        /// appends '-noerror' unless the flag already did. So StepOver with SkipErrors and
        /// BreakOnException sends 'Step T1 -over -noerror -bex', while StepNoError with SkipErrors
        /// sends '-noerror' only once.
        /// </summary>
        public MessageObj ThreadStep(string ThreadName, StepFlags StepFlag, bool SkipErrors, bool BreakOnException)
        {
            string Args = ThreadName;
            switch (StepFlag)
            {
                case StepFlags.StepInto:
                    {
                        Args += " -into";
                        break;
                    }
                case StepFlags.StepNoError:
                    {
                        Args += " -noerror";
                        break;
                    }
                case StepFlags.StepOut:
                    {
                        Args += " -out";
                        break;
                    }
                case StepFlags.StepOver:
                    {
                        Args += " -over";
                        break;
                    }
                case StepFlags.StepNext:
                default:
                    {
                        break;
                    }
            }


            if (SkipErrors == true & StepFlag != StepFlags.StepNoError)
            {
                Args += " -noerror";
            }
            if (BreakOnException == true)
            {
                Args += " -bex";
            }

            return SendCmd("Step " + Args);
        }

        /// <summary>
        /// The switch order is fixed: 'Continue T1 -noerror -bex' when both options are set.
        /// </summary>
        public MessageObj ThreadContinue(string ThreadName, bool NoError, bool BreakOnException)
        {
            string Args = ThreadName;
            if (NoError)
            {
                Args += " -noerror";
            }
            if (BreakOnException)
            {
                Args += " -bex";
            }

            return SendCmd("Continue " + Args);
        }

        /// <summary>
        /// Sends 'Break &lt;name&gt;' directly. This is not the 'Set Break' breakpoint command that
        /// BreakPointSet uses.
        /// </summary>
        public MessageObj ThreadBreak(string ThreadName)
        {
            string Args = ThreadName;

            return SendCmd("Break " + Args);

        }

        public MessageObj ThreadStop(string ThreadName)
        {
            string Args = ThreadName;
            return SendCmd("Stop " + Args);
        }
        /// <summary>
        /// Sends the fixed 'softestop' command through the normal request/response path.
        /// </summary>
        public MessageObj SoftEstop()
        {
            return SendCmd("softestop");
        }

        /// <summary>
        /// Writes data ID 1700 at array index 1 with an empty value before sending 'Stop -a'.
        /// Because the index is not 0, the value goes out in quoted form, and 1700 falls in the
        /// 1000–1999 range, so DataModified is not set. If DataIdPut throws, 'Stop -a' is never
        /// sent.
        /// </summary>
        public MessageObj ThreadStopAll()
        {
            DataIDObj DataID = new DataIDObj();
            DataID.objDataID = 1700;
            DataID.objDataValue = "";
            DataID.objArrayIdx = 1;
            DataIdPut(ref DataID);
            return SendCmd("Stop -a");
        }

        public BreakPointObj BreakPointShow()
        {
            BreakPointObj BreakPoint = new BreakPointObj();
            MessageObj objMessage = new MessageObj();
            string switchArg  = "";
            objMessage = GplShow(Switch.Break, switchArg);
            BreakPoint.objData = objMessage.objData;
            BreakPoint.objRawMessage = objMessage.objRawMessage;
            BreakPoint.objStatusCode = objMessage.objStatusCode;
            BreakPoint.objStatusDesc = objMessage.objStatusDesc;
            BreakPoint.objValid = objMessage.objValid;
            // An empty reply returns before any array is resized, so the result arrays keep
            // whatever BreakPointObj starts with.
            if (BreakPoint.objData.Length == 0)
                return BreakPoint;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            // Lines are split on line feed only. The outer trim removes CR, LF and spaces from the
            // ends of the whole block, not from each line.
            string[] p = BreakPoint.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int j =0, loopTo = p.Length -1; j <= loopTo; j++)
            {
                string[] Values = p[j].Split(new char[] { ',' });
                Array.Resize(ref BreakPoint.objBreakNumber, j + 1);
                BreakPoint.objBreakNumber[j] = NumberUtils.ConvertToInteger(Values[0]);
                Array.Resize(ref BreakPoint.objProjectName, j + 1);
                BreakPoint.objProjectName[j] = Values[1].Trim();
                Array.Resize(ref BreakPoint.ObjProcessName, j + 1);
                BreakPoint.ObjProcessName[j] = Values[2].Trim();
                Array.Resize(ref BreakPoint.ObjProcessLine, j + 1);
                BreakPoint.ObjProcessLine[j] = NumberUtils.ConvertToInteger(Values[3]);
                Array.Resize(ref BreakPoint.ObjFileName, j + 1);
                BreakPoint.ObjFileName[j] = Values[4].Trim();
                Array.Resize(ref BreakPoint.ObjFileLine, j + 1);
                BreakPoint.ObjFileLine[j] = NumberUtils.ConvertToInteger(Values[5]);
                Array.Resize(ref BreakPoint.ObjHitCount, j + 1);
                BreakPoint.ObjHitCount[j] = NumberUtils.ConvertToInteger(Values[6]);
            }
            return BreakPoint;
        }

        /// <summary>
        /// A frame index is appended in brackets only when the thread name is non-empty and the
        /// frame is 0 or more. 'T1' with frame 2 sends 'Show Stack T1[2]', while frame -1 sends
        /// 'Show Stack T1'. Reply lines are parsed like BreakPointShow, with the frame size as the
        /// last of seven fields.
        /// </summary>
        public StackObj StackShow(string ThreadName, int FrameNumber)
        {
            StackObj Stack = new StackObj();
            MessageObj objMessage = new MessageObj();
            string switchArg = ThreadName;
            if (ThreadName.Length > 0 && FrameNumber >= 0)
                switchArg = switchArg + "[" + StringUtils.ToString(FrameNumber) + "]";
            objMessage = GplShow(Switch.Stack, switchArg);
            Stack.objData = objMessage.objData;
            Stack.objRawMessage = objMessage.objRawMessage;
            Stack.objStatusCode = objMessage.objStatusCode;
            Stack.objStatusDesc = objMessage.objStatusDesc;
            Stack.objValid = objMessage.objValid;
            if (Stack.objData.Length == 0)
                return Stack;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] vList = Stack.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(Int32 j = 0; j <= vList.Length - 1; j++)
            {
                string[] Values = vList[j].Split(new char[] { ',' });
                Array.Resize(ref Stack.objFrameNumber, j + 1);
                Stack.objFrameNumber[j] = NumberUtils.ConvertToInteger(Values[0]);
                Array.Resize(ref Stack.objProjectName, j + 1);
                Stack.objProjectName[j] = Values[1].Trim();
                Array.Resize(ref Stack.objProcessName, j + 1);
                Stack.objProcessName[j] = Values[2].Trim();
                Array.Resize(ref Stack.objProcessLine, j + 1);
                Stack.objProcessLine[j] = NumberUtils.ConvertToInteger(Values[3]);
                Array.Resize(ref Stack.objFileName, j + 1);
                Stack.objFileName[j] = Values[4].Trim();
                Array.Resize(ref Stack.objFileLine, j + 1);
                Stack.objFileLine[j] = NumberUtils.ConvertToInteger(Values[5]);
                Array.Resize(ref Stack.objFrameSize, j + 1);
                Stack.objFrameSize[j] = NumberUtils.ConvertToInteger(Values[6]);
            }
            return Stack;
        }

        /// <summary>
        /// Returns the number after the colon in the reply, or -1. errStt distinguishes empty data
        /// (-9999) from an invalid reply (-99999) and is 0 otherwise. For data '*12: 1', the
        /// leading '*' is trimmed, the split gives '12' and ' 1', and the result is
        /// ConvertToInteger(' 1').
        /// </summary>
        public int DIOShow(int DIOAddress, ref int errStt)
        {
            MessageObj objMessage = new MessageObj();
            errStt = 0;
            int retValue = -1;
            string switchArg = StringUtils.ToString(DIOAddress);
            objMessage = GplShow(Switch.DIO, switchArg);
            if (objMessage.objData.Length == 0)
                errStt =  -9999;
            else if (objMessage.objValid == false)
                errStt =  -99999;
            else
            {
                string[] sTemp = objMessage.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ', '*' }).Split(new char[] { ':' });
                if (sTemp.Length > 1)
                    retValue = NumberUtils.ConvertToInteger(sTemp[1]);
                else
                    retValue =  -1;
            }

            return retValue;
        }

        /// <summary>
        /// SwitchArgs is prefixed directly to the thread name with no space, so any option text
        /// must bring its own trailing space. Thread 'T1', frame 0 and variable 'count' with empty
        /// SwitchArgs send 'Show Variable T1 0 count'. Each reply line is stored unparsed in
        /// objVariableValue.
        /// </summary>
        public VariableObj VariableShow(string threadName, string variableName, int frameNum, string SwitchArgs)
        {
            VariableObj Variable = new VariableObj();
            MessageObj objMessage = new MessageObj();
            string switchArg = SwitchArgs + threadName + " " + StringUtils.ToString(frameNum) + " " + variableName;
            objMessage = GplShow(Switch.Variable, switchArg);
            Variable.objData = objMessage.objData;
            Variable.objRawMessage = objMessage.objRawMessage;
            Variable.objStatusCode = objMessage.objStatusCode;
            Variable.objStatusDesc = objMessage.objStatusDesc;
            Variable.objValid = objMessage.objValid;
            if (Variable.objData.Length == 0)
                return Variable;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] Values = Variable.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int j = 0, loopTo = Values.Length - 1; j <= loopTo; j++)
            {
                Array.Resize(ref Variable.objVariableValue, j + 1);
                Variable.objVariableValue[j] = Values[j];
            }

            return Variable;
        }

        /// <summary>
        /// Wraps GplSetGlobal and returns the reply lines unparsed, one per array element, after
        /// trimming CR, LF and spaces from the ends of the whole block.
        /// </summary>
        public VariableObj SetGlobal(string variableName, string variableValue, string ProjectName)
        {
            VariableObj Variable = new VariableObj();
            MessageObj objMessage = new MessageObj();
            objMessage = GplSetGlobal(variableName, variableValue, ProjectName);
            Variable.objData = objMessage.objData;
            Variable.objRawMessage = objMessage.objRawMessage;
            Variable.objStatusCode = objMessage.objStatusCode;
            Variable.objStatusDesc = objMessage.objStatusDesc;
            Variable.objValid = objMessage.objValid;
            if (Variable.objData.Length == 0)
                return Variable;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] Values = Variable.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int j = 0, loopTo = Values.Length - 1; j <= loopTo; j++)
            {
                Array.Resize(ref Variable.objVariableValue, j + 1);
                Variable.objVariableValue[j] = Values[j];
            }

            return Variable;
        }

        /// <summary>
        /// Reading counterpart of SetGlobal, built on GplGetGlobal with the same line splitting.
        /// </summary>
        public VariableObj GetGlobal(string variableName, string ProjectName)
        {
            VariableObj Variable = new VariableObj();
            MessageObj objMessage = new MessageObj();
            objMessage = GplGetGlobal(variableName, ProjectName);
            Variable.objData = objMessage.objData;
            Variable.objRawMessage = objMessage.objRawMessage;
            Variable.objStatusCode = objMessage.objStatusCode;
            Variable.objStatusDesc = objMessage.objStatusDesc;
            Variable.objValid = objMessage.objValid;
            if (Variable.objData.Length == 0)
                return Variable;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] Values = Variable.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int j = 0, loopTo = Values.Length - 1; j <= loopTo; j++)
            {
                Array.Resize(ref Variable.objVariableValue, j + 1);
                Variable.objVariableValue[j] = Values[j];
            }

            return Variable;
        }

        /// <summary>
        /// Sends 'ErrorLog &lt;select&gt;,&lt;value&gt;' directly through SendCmd rather than
        /// through GplShow. Reply fields are separated by ',' when Version is below 2.169 and by
        /// '|' from 2.169 on; 2.2, for example, uses '|'.
        /// </summary>
        public ErrorObj GetErrorMessages(string ErrSelect, int Value, double Version)
        {
            ErrorObj Err = new ErrorObj();
            MessageObj objMessage = new MessageObj();
            string switchArg = "ErrorLog ";
            string Args = ErrSelect + "," + StringUtils.ToString(Value);
            string splitChar = ",";
            if (Version >= 2.169)
                splitChar = "|";
            try
            {
                objMessage = SendCmd(switchArg + Args);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            Err.objData = objMessage.objData;
            Err.objRawMessage = objMessage.objRawMessage;
            Err.objStatusCode = objMessage.objStatusCode;
            Err.objStatusDesc = objMessage.objStatusDesc;
            Err.objValid = objMessage.objValid;
            if (Err.objData.Length == 0)
                return Err;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] sTemp = Err.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int i = 0, loopTo = sTemp.Length - 1; i <= loopTo; i++)
            {
                string[] ts = sTemp[i].Split(new char[] { StringUtils.ToChar(splitChar) });
                Array.Resize(ref Err.objErrorDate, i + 1);
                Err.objErrorDate[i] = ts[0].Trim();
                Array.Resize(ref Err.objErrorThread, i + 1);
                Array.Resize(ref Err.objErrorNumber, i + 1);
                Array.Resize(ref Err.objErrorDescription, i + 1);
                // A record with a second field is either a 'msg' line or a normal entry. A 'msg'
                // line shows as 'GPL: ' with thread '0', number 0 and the third field as its text.
                // A normal entry maps to date, thread, number and description: 'x|T1|-100|Lost'
                // yields thread T1, number -100 and description 'Lost'.
                if (ts.Length > 1)
                {
                    if (ts[1].Trim().ToLower() == "msg")
                    {
                        Err.objErrorDate[i] = "GPL: ";
                        Err.objErrorThread[i] = StringUtils.ToString(0);
                        Err.objErrorNumber[i] = 0;
                        Err.objErrorDescription[i] = ts[2].Trim();
                    }
                    else
                    {
                        Err.objErrorThread[i] = ts[1].Trim();
                        Err.objErrorNumber[i] = NumberUtils.ConvertToInteger(ts[2].Trim());
                        Err.objErrorDescription[i] = ts[3].Trim();
                    }
                }
                else if (ts.Length == 1)
                {
                    // A line with no separator is kept as continuation text behind a '...>: '
                    // prefix, with an empty description.
                    Err.objErrorDate[i] = "...>: " + ts[0];
                    Err.objErrorThread[i] = StringUtils.ToString(0);
                    Err.objErrorNumber[i] = 0;
                    Err.objErrorDescription[i] = "";
                }
                else
                {
                    Err.objErrorDate[i] = "...>: ";
                    Err.objErrorThread[i] = StringUtils.ToString(0);
                    Err.objErrorNumber[i] = 0;
                    Err.objErrorDescription[i] = "";
                }
            }

            return Err;
        }

        /// <summary>
        /// Sends 'dir -f /flash' and expects 'remaining/total'. '1024/4096' sets Remaining to 1024
        /// and TotalBytes to 4096 and returns 0. Any other shape returns -1 and leaves both ref
        /// arguments untouched.
        /// </summary>
        public int GetFreeFlash(ref int Remaining, ref int TotalBytes)
        {
            MessageObj objMessage = new MessageObj();
            string switchArg = "dir -f /flash";
            int result = -1;
            try
            {
                objMessage = SendCmd(switchArg);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (objMessage.objData.Length != 0)
            {
                string[] sTemp = objMessage.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(new char[] { '/' });
                if (sTemp.Length == 2)
                {
                    Remaining = NumberUtils.ConvertToInteger(sTemp[0]);
                    TotalBytes = NumberUtils.ConvertToInteger(sTemp[1]);
                    result = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps the path in backslashes, so Path 'flash' sends 'dir \flash\'. Each reply line,
        /// trimmed, becomes one objDir entry.
        /// </summary>
        public DirObj GetDirList(string Path)
        {
            DirObj Dir = new DirObj();
            MessageObj objMessage = new MessageObj();
            string switchArg = "dir \\";
            string Args = Path + "\\";
            try
            {
                objMessage = SendCmd(switchArg + Args);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            Dir.objData = objMessage.objData;
            Dir.objRawMessage = objMessage.objRawMessage;
            Dir.objStatusCode = objMessage.objStatusCode;
            Dir.objStatusDesc = objMessage.objStatusDesc;
            Dir.objValid = objMessage.objValid;
            if (Dir.objData.Length == 0)
                return Dir;
            char[] c1 = new char[1];
            c1[0] = StringUtils.ToChar("\n");
            string[] sTemp = Dir.objData.Trim(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n"), ' ' }).Split(c1);
            for(int i = 0, loopTo = sTemp.Length - 1; i <= loopTo; i++)
            {
                Array.Resize(ref Dir.objDir, i + 1);
                Dir.objDir[i] = sTemp[i].Trim();
            }

            return Dir;
        }
        /// <summary>
        /// Cuts the sections marked by the uppercase &lt;DATA&gt; and &lt;STATUS&gt; tags out of a
        /// raw reply. InStr gives a 1-based position and 0 when the text is absent, which the read
        /// loop also relies on. Null or empty input returns a default MessageObj.
        /// </summary>
        public MessageObj DecodeMessage(string MessageIn)
        {
            MessageObj outMessage = new MessageObj();
            if (MessageIn == null || MessageIn.Length == 0)
                return outMessage;
            outMessage.objRawMessage = MessageIn;
            // The offsets turn 1-based tag positions into 0-based Substring bounds. In
            // '<DATA>ab</DATA>' the opening tag is at 1, so iDataStart = 1 + 5 = 6, the index of
            // 'a'. The closing tag is at 9, so iDataEnd = 8 and Substring(6, 2) yields 'ab'. The
            // status section is handled the same way.
            int iDataStart = StringUtils.InStr(MessageIn, "<DATA>") + ("<DATA>".Length - 1);
            int iDataEnd = StringUtils.InStr(MessageIn, "</DATA>") - 1;
            int iStatusStart = StringUtils.InStr(MessageIn, "<STATUS>") + ("<STATUS>".Length - 1);
            int iStatusEnd = StringUtils.InStr(MessageIn, "</STATUS>") - 1;
            if (iDataStart <= 0 || iDataEnd <= 0 || iStatusStart <= 0 || iStatusEnd <= 0)
            {
                Console.WriteLine(MessageIn);
                throw new Exception("Message Format Error");
            }
            string strData = MessageIn.Substring(iDataStart, iDataEnd - iDataStart);
            string strStatus = MessageIn.Substring(iStatusStart, iStatusEnd - iStatusStart);
            outMessage.objData = strData;
            // The status text is 'code,description': 0,"OK" gives code 0 and description OK with
            // its quotes stripped. A code that fails to convert is logged and becomes 0, and the
            // message is still marked valid.
            string[] sTemp = strStatus.Split(new char[] { ',' });
            if (sTemp.Length != 0)
            {
                try
                {
                    outMessage.objStatusCode = NumberUtils.ConvertToInteger(sTemp[0]);
                }
                catch (Exception ex)
                {
                    outMessage.objStatusCode = 0;
                    Console.WriteLine("Comm.vb:DecodeMessage: " + ex.Message + "," + ex.StackTrace);
                }

                outMessage.objStatusDesc = sTemp[1].Trim(new char[] { '"' });
                outMessage.objValid = true;
            }
            else
            {
                outMessage.objStatusCode =  -999;
                outMessage.objStatusDesc = "Message Format Error";
            }

            return outMessage;
        }

        /// <summary>
        /// Builds a new DataIDObj from a reply. Null input returns an invalid object with no
        /// status, and an invalid message yields status -999. Otherwise the data is split at the
        /// first '=' outside quotes into a header, holding four comma-separated numbers and a
        /// quoted description, and a value.
        /// </summary>
        private DataIDObj DecodeDataID(MessageObj inMessageObj)
        {
            DataIDObj outDataID = new DataIDObj();
            outDataID.objIsValid = false;
            if (inMessageObj == null)
                return outDataID;
            outDataID.objStatusCode = inMessageObj.objStatusCode;
            outDataID.objStatusDesc = inMessageObj.objStatusDesc;
            if (inMessageObj.objValid == false)
            {
                outDataID.objStatusCode =  -999;
                outDataID.objStatusDesc = "*Communication Timeout*";
            }
            else
            {
                int iBreakPos = FindHeaderBreak(inMessageObj.objData);
                if (iBreakPos >= 0)
                {
                    string[] sTemp = new string[2];
                    sTemp[0] = inMessageObj.objData.Substring(0, iBreakPos);
                    sTemp[1] = inMessageObj.objData.Substring(iBreakPos + 1);
                    string strValue;
                    // For the header 150,0,0,0,"Speed" the first quote has 1-based position 11,
                    // which as a 0-based index points at 'S'. The next quote is found at 17, so
                    // end = 16 and Substring(11, 5) returns Speed.
                    int start = StringUtils.InStr(sTemp[0], StringUtils.ToString('"'));
                    int end = StringUtils.InStr(start + 1, sTemp[0], StringUtils.ToString('"')) - 1;
                    outDataID.objDataIDdescription = sTemp[0].Substring(start, end - start);
                    string[] temp = sTemp[0].Split(new char[] { ',' });
                    outDataID.objDataID = NumberUtils.ConvertToInteger(temp[0]);
                    outDataID.objDataUnit1 = NumberUtils.ConvertToInteger(temp[1]);
                    outDataID.objDataUnit2 = NumberUtils.ConvertToInteger(temp[2]);
                    outDataID.objArrayIdx = NumberUtils.ConvertToInteger(temp[3]);
                    // Surrounding quotes are dropped only when no quote remains inside the value.
                    // "12" becomes 12, while "say "hi"" still contains a quote after trimming, so
                    // it is kept whole with its quotes.
                    strValue = sTemp[1].Trim(new char[] { '"', ' ', StringUtils.ToChar("\r"), StringUtils.ToChar("\n") });
                    if (strValue.IndexOf('"') < 0)
                    {
                        outDataID.objDataValue = strValue;
                    }
                    else
                    {
                        outDataID.objDataValue = sTemp[1].Trim(new char[] { ' ', StringUtils.ToChar("\r"), StringUtils.ToChar("\n") });
                    }

                    // Only a numeric value changes objIsString, setting it to false; any other
                    // value leaves the DataIDObj default.
                    if (NumberUtils.IsNumeric(outDataID.objDataValue))
                        outDataID.objIsString = false;
                    outDataID.objIsValid = true;
                }
                else
                {
                    outDataID.objIsValid = false;
                }
            }
            return outDataID;
        }
        #endregion "__________________"
        #endregion "__________________"
        #region Private Functions

        /// <summary>
        /// Runs at the start of each command. A keep-alive failure blocks all commands by throwing
        /// until the next connect attempt. A client whose socket no longer reports connected is
        /// torn down without raising events, so the caller's following isConnected test throws.
        /// </summary>
        private void CheckConnection()
        {
            if (ComTimedOut)
            {
                throw new GPLMessageException() { GPLErrorType = GPLMessageException.ExceptionType.CommunicationTimeout };
            }
            if(comClient is object)
            {
                if(!comClient.Connected)
                {
                    DisconnectInternal();
                }
            }
        }

        /// <summary>
        /// Fires every 20 seconds while enabled, with AutoReset at its default, which happens only
        /// when no command has restarted the timer in that time. With KeepAlive on, it writes a
        /// bare line ending. If that write fails, it marks the link timed out, stops the timer and
        /// disconnects, which raises GplCommTransaction but not GplCommError.
        /// </summary>
        private void ComTimer_Tick(Object sender, System.Timers.ElapsedEventArgs e)
        {
            if (ComKeepAlive)
            {
                try
                {
                    Console.WriteLine("KeepAlive Ping Start");
                    byte[] writeBuffer = Encoding.UTF8.GetBytes("\r\n");
                    NetStrm.Write(writeBuffer, 0, writeBuffer.Length);
                    Console.WriteLine("KeepAlive Ping End");
                }
                catch (Exception)
                {
                    ComTimedOut = true;
                    ComTimer.Enabled = false;
                    this.DisConnect();
                }
            }
            else
            {
                Console.WriteLine("Communication Timeout");
            }
        }
        #endregion
        /// <summary>
        /// Returns the index of the first '=' outside double quotes, or -1. Each quote flips the
        /// in-quotes state, so in 1,0,0,0,"a=b"=5 the '=' inside the description is skipped and the
        /// one before 5 is returned.
        /// </summary>
        private int FindHeaderBreak(string text)
        {
            int equalPos = -1;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                Char currChar = text[i];
                if (currChar == '"')
                {
                    if (!inQuotes)
                    {
                        inQuotes = true; //open the quote
                    }
                    else
                        inQuotes = false; //close the quote
                }
                if (currChar == '=' & inQuotes == false)
                {
                    equalPos = i;
                    break;
                }
            }
            return equalPos;
        }

        public MessageObj BreakPointSet(string projectName, string fileName, int lineNumber)
        {
            string strNameLine = projectName;
            strNameLine += " \"" + fileName + "\"";
            if (lineNumber >= 0)
                strNameLine += StringUtils.ToString(lineNumber);
            else
                strNameLine += "0";

            return GplSet(Switch.Break, strNameLine);

        }

        /// <summary>
        /// Same layout as BreakPointSet but for 'Set Nobreak'. The file part is left out when null
        /// or empty and the line part when negative, so passing only a project name sends 'Set
        /// Nobreak Demo'.
        /// </summary>
        public MessageObj BreakPointClear(string projectName, string fileName, int lineNumber)
        {
            string strNameLine = projectName;
            if (fileName != null && fileName.Length > 0)
                strNameLine += " \"" + fileName + "\"";
            if (lineNumber >= 0)
                strNameLine += StringUtils.ToString(lineNumber);

            return GplSet(Switch.NoBreak, strNameLine);

        }
        /// <summary>
        /// Waits up to about one second, checking every 100 ms, for the socket to report
        /// disconnected. If it still reports connected on the eleventh check, it calls Shutdown in
        /// both directions; a socket that drops sooner ends the loop without a shutdown.
        /// </summary>
        public static void GplClearConnection(TcpClient tclient)
        {
            Socket sock = tclient.Client;
            if (sock is object)
            {
                int cnt = 0;
                while (sock.Connected == true)
                {
                    cnt += 1;
                    if (cnt > 10)
                    {
                        sock.Shutdown(SocketShutdown.Both);
                        break;
                    }
                    Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// Sets DontRoute on the socket before connecting, except on Unix platforms, where it
        /// returns without changes. Failures are only written to the console, and the connect goes
        /// ahead.
        /// </summary>
        public static void GplSetConnection(TcpClient tclient)
        {
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
                return;
            try
            {
                tclient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            }
            catch (SocketException ex)
            {
                Console.WriteLine("GplSetConnection: " + ex.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("GplSetConnection: " + ex.ToString());
            }
        }
    }
}
