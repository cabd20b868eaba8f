using System;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;

namespace Ralvenia.Common.Communication.Protocols.PVRemote.Server
{
    public class VisionServerRemote
    {
        private ServerClassRemote _pvComm;

        public int pvPort;


        /// <summary>
        /// The port is 1450 plus a positive instance index; zero or negative uses 1450. For
        /// example, instance 2 listens on 1452.
        /// </summary>
        public VisionServerRemote(ILogService logService, int InstanceIdx)
        {
            if (InstanceIdx > 0)
            {
                pvPort = 1450 + InstanceIdx;
            }
            else
            {
                pvPort = 1450;
            }

            // Assigned through the property so the event handlers get attached.
            pvComm = new ServerClassRemote(logService, pvPort, false);
        }

        public virtual ServerClassRemote pvComm
        {
            // Synchronized locks this instance for the getter and the setter.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return _pvComm; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Handlers are detached from the old server before the swap, so a replaced server
                // no longer calls into this object.
                if (_pvComm != null)
                {
                    _pvComm.IncomingMessage -= pvComm_IncomingMessage;
                    _pvComm.DiagnosticMessage -= pvComm_DiagnosticMessage;
                    _pvComm.ConnectionClosed -= pvComm_ConnectionClosed;
                }

                _pvComm = value;
                if (_pvComm != null)
                {
                    _pvComm.IncomingMessage += pvComm_IncomingMessage;
                    _pvComm.DiagnosticMessage += pvComm_DiagnosticMessage;
                    _pvComm.ConnectionClosed += pvComm_ConnectionClosed;
                }
            }
        }

        #region Commands
        /// <summary>
        /// Handles one request from ServerClassRemote. Response is cleared first, so a null message
        /// leaves it empty. A command with too few tokens for the indexes it reads throws inside
        /// the switch and is answered by the catch with code -4011.
        /// </summary>
        private void pvComm_IncomingMessage(string Message, String SenderIP, ref String Response)
        {
            try
            {
                Response = "";

                if (Message != null)
                {
                    // Splits on single spaces only, so two spaces in a row produce an empty token
                    // and shift every later argument by one position.
                    string[] msgSplit = Message.Split(' ');

                    if (msgSplit != null && msgSplit.Length > 0)
                    {
                        // Only the command word is matched case-insensitively; the arguments keep
                        // their case.
                        switch ((msgSplit[0] ?? "").ToLower())
                        {
                            case "run":
                                Protocols.PVComm.VisionServer.PvResults Results = new Protocols.PVComm.VisionServer.PvResults();

                                // With no subscriber, the default PvResults is encoded.
                                ProcessRun?.Invoke(msgSplit[1], ref Results);
                                pvEncodeResponse(StringUtils.ToString(Results.Index), Results.Status, "", out Response);
                                break;
                            case "getresults":

                                Protocols.PVComm.VisionServer.PvResults GetResults = new Protocols.PVComm.VisionServer.PvResults();
                                Protocols.PVComm.VisionServer.PvLocation location = new Protocols.PVComm.VisionServer.PvLocation();
                                int ResultIndex = 0;
                                
                                string ProcName = msgSplit[1]; // Process name

                                // The result index is optional and defaults to 0.
                                if (msgSplit.Length > 2)
                                    ResultIndex = NumberUtils.ToInteger(msgSplit[2]);

                                else
                                    ResultIndex = 0;

                                // Any token after the index means a full pose is expected in
                                // tokens 3 to 8; supplying fewer than all six throws.
                                if (msgSplit.Length > 3)
                                {
                                    location.Xpos = NumberUtils.ConvertToSingle(msgSplit[3]);
                                    location.Ypos = NumberUtils.ConvertToSingle(msgSplit[4]);
                                    location.Zpos = NumberUtils.ConvertToSingle(msgSplit[5]);
                                    location.Yaw = NumberUtils.ConvertToSingle(msgSplit[6]);
                                    location.Pitch = NumberUtils.ConvertToSingle(msgSplit[7]);
                                    location.Roll = NumberUtils.ConvertToSingle(msgSplit[8]);
                                }

                                ProcessGetResults?.Invoke(ProcName, ResultIndex, location, ref GetResults);

                                // Field order is X Y Z Yaw Pitch Roll ObjectID InsStatus
                                // InsActual, each followed by a space. Info, when present, is
                                // appended as "(a b)".
                                string sRespData = StringUtils.ToString(GetResults.Xpos) + " ";
                                sRespData += StringUtils.ToString(GetResults.Ypos) + " ";
                                sRespData += StringUtils.ToString(GetResults.Zpos) + " ";
                                sRespData += StringUtils.ToString(GetResults.Yaw) + " ";
                                sRespData += StringUtils.ToString(GetResults.Pitch) + " ";
                                sRespData += StringUtils.ToString(GetResults.Roll) + " ";
                                sRespData += StringUtils.ToString(GetResults.ObjectID) + " ";
                                sRespData += NumberUtils.ConvertToInteger(GetResults.InsStatus).ToString() + " ";
                                sRespData += StringUtils.ToString(GetResults.InsActual) + " ";

                                if (GetResults.Info != null)
                                {
                                    sRespData += "(";
                                    for (int lIdx = 0; lIdx <= GetResults.Info.Length - 1; lIdx++)
                                        sRespData += StringUtils.ToString(GetResults.Info[lIdx]) + " ";
                                    // Removes the separator after the last Info item. An empty
                                    // Info array yields "()".
                                    sRespData = sRespData.TrimEnd(' ');
                                    sRespData += ")";
                                } 

                                // With status 0, a non-empty StatusStr replaces the whole pose
                                // string in the reply.
                                pvEncodeResponse(sRespData, GetResults.Status, GetResults.StatusStr, out Response);
                                break;
                            case "getstringresults":

                                Protocols.PVComm.VisionServer.PvResults GetStringResults = new Protocols.PVComm.VisionServer.PvResults();
                                Protocols.PVComm.VisionServer.PvLocation srtLocation = new Protocols.PVComm.VisionServer.PvLocation();
                                int sResultIndex = 0;

                                string sProcName = msgSplit[1]; // Process name

                                if (msgSplit.Length > 2)
                                    sResultIndex = NumberUtils.ConvertToInteger(msgSplit[2]);

                                else
                                    sResultIndex = 0;
                                
                                // Raises the same event as getresults, always with a default
                                // location.
                                ProcessGetResults?.Invoke(sProcName, sResultIndex, srtLocation, ref GetStringResults);

                                // The reply text comes only from srtData. With status 0 and an
                                // empty srtData the reply is just "0 ". A null srtData makes the
                                // encoder answer with -4091.
                                pvEncodeResponse("", GetStringResults.Status, GetStringResults.srtData, out Response);

                                break;
                            case "getallresults":

                                Protocols.PVComm.VisionServer.PvResults[] GetAllResults = null;

                                string ProcNameall = msgSplit[1]; // Process name
                                if (msgSplit.Length > 2)
                                    NumberUtils.ConvertToInteger(msgSplit[2]);

                                // If no handler assigns an array, GetAllResults stays null and the
                                // loop below throws, which gives -4011.
                                ProcessGetAllResults?.Invoke(ProcNameall, ref GetAllResults);

                                string sRespDataall = "";

                                // Record layout differs from getresults: Status Index ObjectID X Y
                                // Z Yaw Pitch Roll InsStatus InsActual, then an optional
                                // "(info...)" and an optional "[srtData]". Records are joined by
                                // "|", e.g. two results give "rec0|rec1" with no trailing bar.
                                for (int rIdx = 0, loopTo = GetAllResults.Length - 1; rIdx <= loopTo; rIdx++)
                                {
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Status) + " ";
                                    sRespDataall += StringUtils.ToString(rIdx) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].ObjectID) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Xpos) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Ypos) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Zpos) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Yaw) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Pitch) + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Roll) + " ";
                                    sRespDataall += NumberUtils.ConvertToInteger(GetAllResults[rIdx].InsStatus).ToString() + " ";
                                    sRespDataall += StringUtils.ToString(GetAllResults[rIdx].InsActual) + " ";

                                    if (GetAllResults[rIdx].Info != null)
                                    {
                                        sRespDataall += "(";
                                        for (int lIdx = 0; lIdx <= GetAllResults[rIdx].Info.Length - 1; lIdx++)
                                            sRespDataall += StringUtils.ToString(GetAllResults[rIdx].Info[lIdx]) + " ";
                                        sRespDataall = sRespDataall.TrimEnd(' ');
                                        sRespDataall += ")";
                                    }

                                    if (GetAllResults[rIdx].srtData != null && GetAllResults[rIdx].srtData.Length > 0)
                                    {
                                        sRespDataall += "[" + GetAllResults[rIdx].srtData + "]";
                                    }

                                    if (rIdx < GetAllResults.Length - 1)
                                        sRespDataall += "|";
                                }

                                // The overall code is always 0; each record's own status sits in
                                // its first field.
                                pvEncodeResponse(sRespDataall, 0, "", out Response);

                                break;

                            case "getnumresults":

                                Protocols.PVComm.VisionServer.PvResults GetNumResults = new Protocols.PVComm.VisionServer.PvResults();

                                string ProcNamenum = msgSplit[1]; // Process name

                                ProcessGetNumResults?.Invoke(ProcNamenum, ref GetNumResults);
                                // The handler returns the count in Index.
                                pvEncodeResponse(StringUtils.ToString(GetNumResults.Index), GetNumResults.Status, "", out Response);
                                break;
                            case "set":
                                string[] sData = null;
                                if (msgSplit.Length > 2)
                                {
                                    // Length - 3 + 1 equals Length - 2, so everything from token 2
                                    // on is copied. For example, "set zoom 1 2" gives {"1","2"}.
                                    sData = new string[msgSplit.Length - 3 + 1];
                                    for (int i = 2; i <= msgSplit.Length - 1; i++)
                                        sData[i - 2] = msgSplit[i];
                                }
                                int Status = 0;
                                RemoteSetCommand?.Invoke(msgSplit[1], ref sData, ref Status);
                                // Only the first data element is echoed. With no data tokens sData
                                // is null unless the handler assigns it.
                                pvEncodeResponse(sData[0], Status, "", out Response);
                                break;
                            case "load":
                                string[] ldData = null;
                                if (msgSplit.Length > 2)
                                {
                                    ldData = new string[msgSplit.Length - 3 + 1];
                                    for (int i = 2; i <= msgSplit.Length - 1; i++)
                                        ldData[i - 2] = msgSplit[i];
                                }
                                int ldStatus = 0;
                                RemoteLoadCommand?.Invoke(msgSplit[1], ref ldData, ref ldStatus);
                                // Unlike set, every data element is echoed, joined by single
                                // spaces.
                                pvEncodeResponse(string.Join(" ", ldData), ldStatus, "", out Response);
                                break;
                            case "property":
                                string value = null;
                                int Stat = 0;
                                string qry = "";
                                // Tokens from index 3 on are rejoined with single spaces. For get
                                // they are passed in as the initial value; for set they become the
                                // new value.
                                for (int x = 3, loopTo3 = msgSplit.Length - 1; x <= loopTo3; x++)
                                {
                                    qry = qry + msgSplit[x];
                                    if (x < msgSplit.Length - 1)
                                        qry += " ";
                                }

                                // The sub-command is compared case-sensitively while the tool name
                                // is lowercased. Any sub-command other than get or set leaves
                                // Response empty.
                                if (msgSplit[1] == "get")
                                {
                                    value = qry;
                                    PropertyQuery?.Invoke(PropertyAccess.GetValue, msgSplit[2].ToLower(), ref value, ref Stat);
                                    pvEncodeResponse(value, Stat, "", out Response);
                                }
                                else if (msgSplit[1] == "set")
                                {
                                    PropertyQuery?.Invoke(PropertyAccess.SetValue, msgSplit[2].ToLower(), ref qry, ref Stat);
                                    pvEncodeResponse("", Stat, "", out Response);
                                }
                                break;
                            case "help":
                                string hlpmsg = "";
                                hlpmsg += " -- HELP TOPICS --------------------------------\r\n";
                                hlpmsg += "help - help on base commands\r\n";
                                hlpmsg += "property get system.help - help on system object\r\n";
                                hlpmsg += "property get camcal.help - help on camcal object\r\n";
                                hlpmsg += "------------------------------------------------\r\n";
                                hlpmsg += "run {process name}\r\n";
                                hlpmsg += "getresults {ProcessName.Toolname} {index}\r\n";
                                hlpmsg += "getallresults {ProcessName.Toolname}\r\n";
                                hlpmsg += "getstringresults {ProcessName.ToolName} {index}\r\n";
                                hlpmsg += "getnumresults {ProcessName.Toolname}\r\n";
                                hlpmsg += "set {position/topmost/displaymode/zoom/layout} {data}\r\n";
                                hlpmsg += "property {set/get} {toolname.property}\r\n";
                                hlpmsg += "load {layout/project/importproject/image} {file}\r\n";
                                pvEncodeResponse(hlpmsg, 0, "", out Response);
                                break;
                            default:
                                // An unknown command word is answered with -4090.
                                pvEncodeResponse("", -4090, "", out Response);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Negative codes never use sData (see pvEncodeResponse), so this reply carries
                // only the -4011 code and its name, not ex.Message.
                pvEncodeResponse(ex.Message, -4011, "", out Response);
            }
        }

        /// <summary>
        /// Builds the reply as "&lt;code&gt; &lt;text&gt;\n". For code 0 the text is strRes if it
        /// is non-empty, otherwise sData. For a positive code with a non-empty strRes the text is
        /// strRes. In every other case the text is the ErrorCodes name; for an undefined value
        /// Enum.ToString gives the number, e.g. "-4090 -4090". strRes must be non-null because its
        /// Length is read.
        /// </summary>
        private void pvEncodeResponse(string sData, int sCode, string strRes, out string sResponse)
        {
            string temp;
            try
            {
                ErrorCodes Code = (ErrorCodes)sCode;
                if ((int)Code == 0)
                {
                    if (strRes.Length > 0)
                        temp = (StringUtils.ToString((int)Code) + " " + strRes);
                    else
                        temp = (StringUtils.ToString((int)Code) + " " + sData);
                }
                else if ((sCode > 0) && (strRes.Length > 0))
                    temp = (StringUtils.ToString((int)Code) + " " + strRes);
                else
                    temp = (StringUtils.ToString((int)Code) + " " + Code.ToString());
            }
            catch (Exception ex)
            {
                // Used when encoding itself throws, for example on a null strRes.
                temp = (StringUtils.ToString(-4091) + " " + ex.Message);
            }
            // Every reply ends with a single "\n".
            sResponse = temp + "\n";
        }

        private void pvComm_DiagnosticMessage(string Message)
        {
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int StopServer()
        {
            pvComm.StopServer();
            return 0;
        }

        /// <summary>
        /// Setting pvComm to null runs the setter, which detaches all three handlers.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (pvComm != null)
                {
                    pvComm.StopServer();
                    pvComm = null;
                }
            }
        }

        public delegate void ProcessRunEventHandler(string ProcessName, ref Protocols.PVComm.VisionServer.PvResults Results);
        public delegate void ProcessLoadEventHandler(string ProcessName, ref Protocols.PVComm.VisionServer.PvResults Results);
        public delegate void ProcessUnloadEventHandler(string ProcessName, ref Protocols.PVComm.VisionServer.PvResults Results);
        public delegate void ProcessGetResultsEventHandler(string ProcessName, int ResultIndex, PvLocation RobotLoc, ref Protocols.PVComm.VisionServer.PvResults Results);
        public delegate void ProcessGetAllResultsEventHandler(string ProcessName, ref Protocols.PVComm.VisionServer.PvResults[] Results);
        public delegate void ProcessGetNumResultsEventHandler(string ProcessName, ref Protocols.PVComm.VisionServer.PvResults Results);

        public event ProcessRunEventHandler ProcessRun;
        public event ProcessGetResultsEventHandler ProcessGetResults;
        public event ProcessGetAllResultsEventHandler ProcessGetAllResults;
        public event ProcessGetNumResultsEventHandler ProcessGetNumResults;
        public event ProcessLoadEventHandler ProcessLoad;
        public event ProcessUnloadEventHandler ProcessUnload;

        public delegate void RemoteSetCommandEventHandler(string Command, ref string[] CmdData, ref int Status);
        public delegate void RemoteLoadCommandEventHandler(string Command, ref string[] CmdData, ref int Status);
        public delegate void PropertyQueryEventHandler(Protocols.PVComm.PropertyAccess Access, string ToolName, ref string Value, ref int Status);
        

        public event RemoteSetCommandEventHandler RemoteSetCommand;
        public event RemoteLoadCommandEventHandler RemoteLoadCommand;
        public event PropertyQueryEventHandler PropertyQuery;

        /// <summary>
        /// A closed connection is forwarded to RemoteSetCommand the same way as a client sending
        /// "set displaymode closed".
        /// </summary>
        private void pvComm_ConnectionClosed()
        {
            string[] temp = { "closed" };
            int Status = 0;

            RemoteSetCommand?.Invoke("displaymode", ref temp, ref Status);
        }

        #endregion
    }
}
