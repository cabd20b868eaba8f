/*
 * Maps dotted keywords such as "Math.Sqrt" or "Robot.Where" to topic pages inside a compiled HTML
 * Help file, and opens that file through the Windows HtmlHelp entry point in hhctrl.ocx. The
 * constructor stores the help folder and file name and then fills the keyword table once through
 * InitializeHelpTopicLinks, which calls AddKeywordHelp for each entry. ShowHelp opens the file at
 * its default page. ShowKeywordHelp looks up an exact keyword match and opens that topic, or the
 * default page when there is no match. Both routes end in OpenHelpFile, which builds "file::topic"
 * and hands it to the native call, logging rather than rethrowing any exception raised by that
 * call.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ralvenia.Wpf.Common.Resources.Services.Help
{
    /// <summary>
    /// Implements IHelpService through ShowHelp and ShowKeywordHelp. The language and log services
    /// go straight to the PropertyNotifierBase constructor. This class raises no property
    /// notifications of its own. Its state is the two path parts and the keyword table, all set
    /// during construction and only read afterwards.
    /// </summary>
    public class HelpService : PropertyNotifierBase, IHelpService
    {
        /// <summary>
        /// Folder that holds the help file, joined with helpFileName by Path.Combine each time help
        /// is opened. It is stored exactly as passed, with no check for null, existence or a
        /// trailing separator.
        /// </summary>
        private readonly string helpPath;
        /// <summary>
        /// File name of the compiled help file, combined under helpPath at open time. If it is an
        /// absolute path, Path.Combine returns it unchanged and helpPath is ignored.
        /// </summary>
        private readonly string helpFileName;
        /// <summary>
        /// Keyword-to-topic table. A key is either a bare class name such as "Array" or a
        /// "Class.Member" form such as "Array.Rank", and lookups match it case-sensitively. A value
        /// is a forward-slash topic path inside the help file, placed after "::" when the file is
        /// opened. The readonly modifier only fixes the reference; the contents are written during
        /// construction by AddKeywordHelp.
        /// </summary>
        private readonly Dictionary<string, string> keywordHelpTopicLinks;

        /// <summary>
        /// The two services are passed through to the base class. helpPath and helpFileName are not
        /// validated here, so a bad value only shows up later, when ShowHelp or ShowKeywordHelp
        /// combines them.
        /// </summary>
        public HelpService(ILanguageService languageService, ILogService logService, string helpPath, string helpFileName)
            : base(languageService, logService)
        {
            // Only stored at this point; the full help path is rebuilt on each open, so the file
            // can be replaced between calls without rebuilding the service.
            this.helpPath = helpPath;
            this.helpFileName = helpFileName;
            // The dictionary has to exist before InitializeHelpTopicLinks runs, because
            // AddKeywordHelp writes straight into it. Reversing these two statements would raise a
            // NullReferenceException on the first entry.
            keywordHelpTopicLinks = new Dictionary<string, string>();
            // Fills the whole table inside the constructor, so each HelpService instance builds
            // its own copy. Any exception from AddKeywordHelp, such as a repeated key, aborts
            // construction and no instance is returned.
            InitializeHelpTopicLinks();
        }

        /// <summary>
        /// Command code passed as uCommand to HtmlHelp. It asks the help viewer to open and show
        /// the topic named in the file string. With this command the topic comes from the
        /// "file::topic" text, so dwData is passed as 0.
        /// </summary>
        private const uint HH_DISPLAY_TOPIC = 0x0000;
        /// <summary>
        /// No CharSet is given, so the default ANSI setting applies: the path string is marshalled
        /// as ANSI text and the ANSI export of HtmlHelp is bound. SetLastError makes the runtime
        /// capture the Win32 error code after the call, but nothing in this class reads it. Because
        /// the method is public static, other code can call HtmlHelp directly without going through
        /// this service.
        /// </summary>
        [DllImport("hhctrl.ocx", SetLastError = true)]
        public static extern IntPtr HtmlHelp(
          IntPtr hwndCaller,
          string pszFile,
          uint uCommand,
          int dwData
        );

        /// <summary>
        /// Written as one flat series of calls grouped by class. In most groups the bare class key
        /// comes first and opens the group's introduction page, followed by one key per member.
        /// Several keys can share one topic page, but a key may appear only once, because
        /// Dictionary.Add rejects repeats.
        /// </summary>
        private void InitializeHelpTopicLinks()
        {
            // Array group. The bare key opens the array introduction page, and GetUpperBound,
            // Length and Rank each open their own page in the same folder.
            AddKeywordHelp("Array", "Controller_Software/Software_Reference/GPL_Dictionary/Array/arrayintro.htm");
            AddKeywordHelp("Array.GetUpperBound", "Controller_Software/Software_Reference/GPL_Dictionary/Array/getupperbound.htm");
            AddKeywordHelp("Array.Length", "Controller_Software/Software_Reference/GPL_Dictionary/Array/alength.htm");
            AddKeywordHelp("Array.Rank", "Controller_Software/Software_Reference/GPL_Dictionary/Array/rank.htm");

            // Constants group. Unlike most groups, it points into the Introduction_To_The_Software
            // section instead of the GPL_Dictionary reference.
            AddKeywordHelp("Constants", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            // Each named constant opens the same data-type page as the bare Constants key. The
            // mapping has no per-constant anchor, so looking up "Constants.GPL_Flip" and
            // "Constants.GPL_CR" shows identical content.
            AddKeywordHelp("Constants.GPL_CR", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_LF", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Righty", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Lefty", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Above", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Below", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Flip", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_NoFlip", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");
            AddKeywordHelp("Constants.GPL_Single", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/data_type_and_variables.htm");

            // Modbus group. Here the bare key and Modbus.New share the introduction page, while
            // each read and write operation has its own mb_ page.
            AddKeywordHelp("Modbus", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/modbusintro.htm");
            // Modbus.New reuses the introduction page rather than a separate constructor page,
            // unlike StreamWriter.New and XmlDoc.New further down.
            AddKeywordHelp("Modbus.New", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/modbusintro.htm");
            AddKeywordHelp("Modbus.Close", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_close.htm");
            AddKeywordHelp("Modbus.ReadCoils", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_readcoils.htm");
            AddKeywordHelp("Modbus.ReadDeviceID", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_readdeviceid.htm");
            AddKeywordHelp("Modbus.ReadDiscreteInputs", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_readdisin.htm");
            AddKeywordHelp("Modbus.ReadHoldingRegisters", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_readhldreg.htm");
            AddKeywordHelp("Modbus.ReadInputRegisters", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_readinpreg.htm");
            AddKeywordHelp("Modbus.Timeout", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_timeout.htm");
            AddKeywordHelp("Modbus.WriteMultipleCoils", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_writemcoils.htm");
            AddKeywordHelp("Modbus.WriteMultipleRegisters", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_writemregs.htm");
            AddKeywordHelp("Modbus.WriteSingleCoil", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_writescoils.htm");
            AddKeywordHelp("Modbus.WriteSingleRegister", "Controller_Software/Software_Reference/GPL_Dictionary/Modbus/mb_writesreg.htm");

            // StreamWriter group. The bare key and New both open the constructor page, and each
            // member has its own page with a _wr suffix under File_Serial/StreamWriter.
            AddKeywordHelp("StreamWriter", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/construct_sw.htm");
            AddKeywordHelp("StreamWriter.New", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/construct_sw.htm");
            AddKeywordHelp("StreamWriter.AutoFlush", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/autoflush_wr.htm");
            AddKeywordHelp("StreamWriter.Close", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/close_wr.htm");
            AddKeywordHelp("StreamWriter.Flush", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/flush_wr.htm");
            AddKeywordHelp("StreamWriter.NewLine", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/newline_wr.htm");
            AddKeywordHelp("StreamWriter.Write", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/write_wr.htm");
            AddKeywordHelp("StreamWriter.WriteLine", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamWriter/writeline_wr.htm");
            // StreamReader group, following the same pattern as StreamWriter. The bare key and New
            // open the constructor page, and the members use the _sr suffix.
            AddKeywordHelp("StreamReader", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/construct_sr.htm");
            AddKeywordHelp("StreamReader.New", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/construct_sr.htm");
            AddKeywordHelp("StreamReader.Close", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/close_sr.htm");
            AddKeywordHelp("StreamReader.Peek", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/peek_sr.htm");
            AddKeywordHelp("StreamReader.Read", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/read_sr.htm");
            AddKeywordHelp("StreamReader.ReadLine", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/StreamReader/readline_sr.htm");

            // File group. The bare key opens the shared File_Serial introduction page, one folder
            // above the File member pages. Several member keys and page names differ, for example
            // Copy opens copyfile.htm and GetDirectories opens getdir.htm, so keys cannot be
            // derived from file names.
            AddKeywordHelp("File", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/fileserialintro.htm");
            AddKeywordHelp("File.ComputeCRC", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/computecrc.htm");
            AddKeywordHelp("File.ComputeLength", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/computelength.htm");
            AddKeywordHelp("File.Copy", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/copyfile.htm");
            AddKeywordHelp("File.CreateDirectory", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/createdir.htm");
            AddKeywordHelp("File.DeleteDirectory", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/deletedir.htm");
            AddKeywordHelp("File.DeleteFile", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/deletefile.htm");
            AddKeywordHelp("File.GetDirectories", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/getdir.htm");
            AddKeywordHelp("File.GetFiles", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/getfiles.htm");
            AddKeywordHelp("File.Length", "Controller_Software/Software_Reference/GPL_Dictionary/File_Serial/File/filelength.htm");

            // Network classes start here. UdpClient, TcpListener, TcpClient and IPEndPoint each
            // keep their pages in their own Network subfolder, and for each of them the bare key
            // and New open the constructor page.
            AddKeywordHelp("UdpClient", "Controller_Software/Software_Reference/GPL_Dictionary/Network/UdpClient/construct_udpc.htm");
            AddKeywordHelp("UdpClient.New", "Controller_Software/Software_Reference/GPL_Dictionary/Network/UdpClient/construct_udpc.htm");
            AddKeywordHelp("UdpClient.Client", "Controller_Software/Software_Reference/GPL_Dictionary/Network/UdpClient/client_udpc.htm");
            AddKeywordHelp("UdpClient.Close", "Controller_Software/Software_Reference/GPL_Dictionary/Network/UdpClient/close_udpc.htm");

            // TcpListener group. Listening operations such as Start, Pending, AcceptSocket and
            // Stop each have their own _tcpl page.
            AddKeywordHelp("TcpListener", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/construct_tcpl.htm");
            AddKeywordHelp("TcpListener.New", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/construct_tcpl.htm");
            AddKeywordHelp("TcpListener.AcceptSocket", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/accept_tcpl.htm");
            AddKeywordHelp("TcpListener.Close", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/close_tcpl.htm");
            AddKeywordHelp("TcpListener.Pending", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/pending_tcpl.htm");
            AddKeywordHelp("TcpListener.Start", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/start_tcpl.htm");
            AddKeywordHelp("TcpListener.Stop", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpListener/stop_tcpl.htm");
            // TcpClient group. It covers only the constructor, the Client property and Close.
            AddKeywordHelp("TcpClient", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpClient/construct_tcpc.htm");
            AddKeywordHelp("TcpClient.New", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpClient/construct_tcpc.htm");
            AddKeywordHelp("TcpClient.Client", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpClient/client_tcpc.htm");
            AddKeywordHelp("TcpClient.Close", "Controller_Software/Software_Reference/GPL_Dictionary/Network/TcpClient/close_tcpc.htm");


            // IPEndPoint group. Besides construction, only the IPAddress and Port members are
            // mapped.
            AddKeywordHelp("IPEndPoint", "Controller_Software/Software_Reference/GPL_Dictionary/Network/IPEndPoint/construct_ipe.htm");
            AddKeywordHelp("IPEndPoint.New", "Controller_Software/Software_Reference/GPL_Dictionary/Network/IPEndPoint/construct_ipe.htm");
            AddKeywordHelp("IPEndPoint.IPAddress", "Controller_Software/Software_Reference/GPL_Dictionary/Network/IPEndPoint/ipaddr_ipe.htm");
            AddKeywordHelp("IPEndPoint.Port", "Controller_Software/Software_Reference/GPL_Dictionary/Network/IPEndPoint/port_ipe.htm");

            // Socket group. The bare Socket key has no Socket-specific introduction page; it opens
            // the general Network introduction instead.
            AddKeywordHelp("Socket", "Controller_Software/Software_Reference/GPL_Dictionary/Network/networkintro.htm");
            // KeepAlive also opens the Network introduction page, while the remaining Socket
            // members open their own _sock pages under Network/Socket.
            AddKeywordHelp("Socket.KeepAlive", "Controller_Software/Software_Reference/GPL_Dictionary/Network/networkintro.htm");
            AddKeywordHelp("Socket.Available", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/available_sock.htm");
            AddKeywordHelp("Socket.Blocking", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/blocking_sock.htm");
            AddKeywordHelp("Socket.Close", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/close_sock.htm");
            AddKeywordHelp("Socket.Connect", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/connect_sock.htm");
            AddKeywordHelp("Socket.Receive", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/receive_sock.htm");
            AddKeywordHelp("Socket.ReceiveFrom", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/receivefrom_sock.htm");
            AddKeywordHelp("Socket.ReceiveTimeout", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/receivetimeout_sock.htm");
            AddKeywordHelp("Socket.RemoteEndPoint", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/remoteendpoint.htm");
            AddKeywordHelp("Socket.Send", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/send_sock.htm");
            AddKeywordHelp("Socket.SendTimeout", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/sendtimeout_sock.htm");
            AddKeywordHelp("Socket.SendTo", "Controller_Software/Software_Reference/GPL_Dictionary/Network/Socket/sendto_sock.htm");

            // Exception group. The bare key opens the exception-handling introduction, and each
            // property or method has its own exc_ page.
            AddKeywordHelp("Exception", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exception_intro.htm");
            AddKeywordHelp("Exception.Axis", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_axis.htm");
            AddKeywordHelp("Exception.Clone", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_clone.htm");
            AddKeywordHelp("Exception.ErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_code.htm");
            AddKeywordHelp("Exception.Message", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_message.htm");
            AddKeywordHelp("Exception.Qualifier", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_qualifier.htm");
            AddKeywordHelp("Exception.RobotNum", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_robot.htm");
            AddKeywordHelp("Exception.RobotError", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_roboterror.htm");
            // Exception.Details has no page of its own; it opens the same exc_message page as
            // Exception.Message.
            AddKeywordHelp("Exception.Details", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/exc_message.htm");
            AddKeywordHelp("Exception.UpdateErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/Exception_Handling/updateerrorcode.htm");

            // Math group. The constants E and PI are mapped the same way as the functions, each to
            // its own page, so callers do not need to tell constants and functions apart.
            AddKeywordHelp("Math", "Controller_Software/Software_Reference/GPL_Dictionary/Math/mathintro.htm");
            AddKeywordHelp("Math.Abs", "Controller_Software/Software_Reference/GPL_Dictionary/Math/abs.htm");
            AddKeywordHelp("Math.Acos", "Controller_Software/Software_Reference/GPL_Dictionary/Math/acos.htm");
            AddKeywordHelp("Math.Asin", "Controller_Software/Software_Reference/GPL_Dictionary/Math/asin.htm");
            AddKeywordHelp("Math.Atan", "Controller_Software/Software_Reference/GPL_Dictionary/Math/atan.htm");
            AddKeywordHelp("Math.Atan2", "Controller_Software/Software_Reference/GPL_Dictionary/Math/atan2.htm");
            AddKeywordHelp("Math.Ceiling", "Controller_Software/Software_Reference/GPL_Dictionary/Math/ceiling.htm");
            AddKeywordHelp("Math.Cos", "Controller_Software/Software_Reference/GPL_Dictionary/Math/cos.htm");
            AddKeywordHelp("Math.Cosh", "Controller_Software/Software_Reference/GPL_Dictionary/Math/cosh.htm");
            AddKeywordHelp("Math.E", "Controller_Software/Software_Reference/GPL_Dictionary/Math/e.htm");
            AddKeywordHelp("Math.Exp", "Controller_Software/Software_Reference/GPL_Dictionary/Math/exp.htm");
            AddKeywordHelp("Math.Floor", "Controller_Software/Software_Reference/GPL_Dictionary/Math/floor.htm");
            AddKeywordHelp("Math.Log", "Controller_Software/Software_Reference/GPL_Dictionary/Math/log.htm");
            AddKeywordHelp("Math.Log10", "Controller_Software/Software_Reference/GPL_Dictionary/Math/log10.htm");
            AddKeywordHelp("Math.Max", "Controller_Software/Software_Reference/GPL_Dictionary/Math/max.htm");
            AddKeywordHelp("Math.Min", "Controller_Software/Software_Reference/GPL_Dictionary/Math/min.htm");
            AddKeywordHelp("Math.PI", "Controller_Software/Software_Reference/GPL_Dictionary/Math/pi.htm");
            AddKeywordHelp("Math.Pow", "Controller_Software/Software_Reference/GPL_Dictionary/Math/pow.htm");
            AddKeywordHelp("Math.Sign", "Controller_Software/Software_Reference/GPL_Dictionary/Math/sign.htm");
            AddKeywordHelp("Math.Sin", "Controller_Software/Software_Reference/GPL_Dictionary/Math/sin.htm");
            AddKeywordHelp("Math.Sinh", "Controller_Software/Software_Reference/GPL_Dictionary/Math/sinh.htm");
            AddKeywordHelp("Math.Sqrt", "Controller_Software/Software_Reference/GPL_Dictionary/Math/sqrt.htm");
            AddKeywordHelp("Math.Tan", "Controller_Software/Software_Reference/GPL_Dictionary/Math/tan.htm");
            AddKeywordHelp("Math.Tanh", "Controller_Software/Software_Reference/GPL_Dictionary/Math/tanh.htm");

            // Signal group. Besides the introduction it maps only the AIO and DIO members.
            AddKeywordHelp("Signal", "Controller_Software/Software_Reference/GPL_Dictionary/Signal/signalintro.htm");
            AddKeywordHelp("Signal.AIO", "Controller_Software/Software_Reference/GPL_Dictionary/Signal/aio.htm");
            AddKeywordHelp("Signal.DIO", "Controller_Software/Software_Reference/GPL_Dictionary/Signal/dio.htm");

            // Move group. It covers plain motion commands such as Approach, Arc and Circle as well
            // as entries for special modes such as jog, real-time modification, speed DAC, torque
            // and velocity control, and StopSpecialModes.
            AddKeywordHelp("Move", "Controller_Software/Software_Reference/GPL_Dictionary/Move/moveintro.htm");
            AddKeywordHelp("Move.Approach", "Controller_Software/Software_Reference/GPL_Dictionary/Move/Approach.htm");
            AddKeywordHelp("Move.Arc", "Controller_Software/Software_Reference/GPL_Dictionary/Move/arc.htm");
            AddKeywordHelp("Move.Circle", "Controller_Software/Software_Reference/GPL_Dictionary/Move/circle.htm");
            AddKeywordHelp("Move.Delay", "Controller_Software/Software_Reference/GPL_Dictionary/Move/Delay.htm");
            AddKeywordHelp("Move.Extra", "Controller_Software/Software_Reference/GPL_Dictionary/Move/extra.htm");
            AddKeywordHelp("Move.ForceOverlap", "Controller_Software/Software_Reference/GPL_Dictionary/Move/forceoverlap.htm");
            AddKeywordHelp("Move.Loc", "Controller_Software/Software_Reference/GPL_Dictionary/Move/Loc.htm");
            AddKeywordHelp("Move.OneAxis", "Controller_Software/Software_Reference/GPL_Dictionary/Move/OneAxis.htm");
            AddKeywordHelp("Move.Rel", "Controller_Software/Software_Reference/GPL_Dictionary/Move/Rel.htm");
            AddKeywordHelp("Move.SetJogCommand", "Controller_Software/Software_Reference/GPL_Dictionary/Move/jogcommand.htm");
            AddKeywordHelp("Move.SetRealTimeMod", "Controller_Software/Software_Reference/GPL_Dictionary/Move/setrtmod.htm");
            AddKeywordHelp("Move.SetSpeeds", "Controller_Software/Software_Reference/GPL_Dictionary/Move/setspeeds.htm");
            AddKeywordHelp("Move.SetTorques", "Controller_Software/Software_Reference/GPL_Dictionary/Move/settorques.htm");
            AddKeywordHelp("Move.StartJogMode", "Controller_Software/Software_Reference/GPL_Dictionary/Move/startjogmode.htm");
            AddKeywordHelp("Move.StartRealTimeMod", "Controller_Software/Software_Reference/GPL_Dictionary/Move/startrtmod.htm");
            AddKeywordHelp("Move.StartSpeedDAC", "Controller_Software/Software_Reference/GPL_Dictionary/Move/startspeeddac.htm");
            AddKeywordHelp("Move.StartTorqueCntrl", "Controller_Software/Software_Reference/GPL_Dictionary/Move/starttorquecntrl.htm");
            AddKeywordHelp("Move.StartVelocityCntrl", "Controller_Software/Software_Reference/GPL_Dictionary/Move/startvelocitycntrl.htm");
            AddKeywordHelp("Move.StopSpecialModes", "Controller_Software/Software_Reference/GPL_Dictionary/Move/stopspecialmodes.htm");
            AddKeywordHelp("Move.Trigger", "Controller_Software/Software_Reference/GPL_Dictionary/Move/trigger.htm");
            AddKeywordHelp("Move.WaitForEOM", "Controller_Software/Software_Reference/GPL_Dictionary/Move/waitforoem.htm");

            // RefFrame group. Its topic pages live in a folder named Reference_Frame, which
            // differs from the key prefix, and most member pages carry an rf_ prefix.
            AddKeywordHelp("RefFrame", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/refframeintro.htm");
            AddKeywordHelp("RefFrame.Type", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/rf_type.htm");
            AddKeywordHelp("RefFrame.Loc", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/rf_loc.htm");
            AddKeywordHelp("RefFrame.Pos", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/rf_pos.htm");
            AddKeywordHelp("RefFrame.PosWrtRef", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/rf_poswrtref.htm");
            AddKeywordHelp("RefFrame.Text", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/rf_text.htm");
            // Pallet-related members of RefFrame. Each opens its own page without the rf_ prefix
            // used by the general members above.
            AddKeywordHelp("RefFrame.PalletIndex", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletindex.htm");
            AddKeywordHelp("RefFrame.PalletMaxIndex", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletmaxindex.htm");
            AddKeywordHelp("RefFrame.PalletNextPos", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletnextpos.htm");
            AddKeywordHelp("RefFrame.PalletOrder", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletorder.htm");
            AddKeywordHelp("RefFrame.PalletPitch", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletpitch.htm");
            AddKeywordHelp("RefFrame.PalletRowColLay", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/palletrowcollay.htm");
            // Conveyor-related members of RefFrame, again mapped to pages without the rf_ prefix.
            AddKeywordHelp("RefFrame.ConveyorOffset", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/conveyoroffset.htm");
            AddKeywordHelp("RefFrame.ConveyorRobot", "Controller_Software/Software_Reference/GPL_Dictionary/Reference_Frame/conveyorrobot.htm");

            // Location group, the largest member list in the table. Many page names here start
            // with a capital letter, for example Angle.htm, while others are lower case, so the
            // topic text has to be copied exactly as it appears in the help file.
            AddKeywordHelp("Location", "Controller_Software/Software_Reference/GPL_Dictionary/Location/locationintro.htm");
            AddKeywordHelp("Location.Angle", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Angle.htm");
            AddKeywordHelp("Location.Angles", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Angles.htm");
            AddKeywordHelp("Location.Clone", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Clone.htm");
            AddKeywordHelp("Location.Config", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Config.htm");
            AddKeywordHelp("Location.ConveyorLimit", "Controller_Software/Software_Reference/GPL_Dictionary/Location/conveyorlimits.htm");
            AddKeywordHelp("Location.Distance", "Controller_Software/Software_Reference/GPL_Dictionary/Location/distance.htm");
            AddKeywordHelp("Location.Here", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Here.htm");
            AddKeywordHelp("Location.Here3", "/Controller_Software/Software_Reference/GPL_Dictionary/Location/here3.htm");
            AddKeywordHelp("Location.Inverse", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Inverse.htm");
            AddKeywordHelp("Location.KineSol", "Controller_Software/Software_Reference/GPL_Dictionary/Location/KineSol.htm");
            AddKeywordHelp("Location.Mul", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Mul.htm");
            AddKeywordHelp("Location.Normalize", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Normalize.htm");
            AddKeywordHelp("Location.Pitch", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Pitch.htm");
            AddKeywordHelp("Location.Pos", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Pos.htm");
            AddKeywordHelp("Location.PosWrtRef", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Poswrtref.htm");
            AddKeywordHelp("Location.RefFrame", "Controller_Software/Software_Reference/GPL_Dictionary/Location/refframe.htm");
            AddKeywordHelp("Location.Roll", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Roll.htm");
            AddKeywordHelp("Location.Text", "Controller_Software/Software_Reference/GPL_Dictionary/Location/text.htm");
            AddKeywordHelp("Location.Type", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Type.htm");
            AddKeywordHelp("Location.X", "Controller_Software/Software_Reference/GPL_Dictionary/Location/X.htm");
            AddKeywordHelp("Location.XYZ", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Xyz.htm");
            AddKeywordHelp("Location.XYZInc", "Controller_Software/Software_Reference/GPL_Dictionary/Location/xyzinc.htm");
            AddKeywordHelp("Location.XYZValue", "Controller_Software/Software_Reference/GPL_Dictionary/Location/xyzvalue.htm");
            AddKeywordHelp("Location.Y", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Y.htm");
            AddKeywordHelp("Location.Yaw", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Yaw.htm");
            AddKeywordHelp("Location.Z", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Z.htm");
            AddKeywordHelp("Location.ZClearance", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Zclearance.htm");
            AddKeywordHelp("Location.ZWorld", "Controller_Software/Software_Reference/GPL_Dictionary/Location/Zworld.htm");

            // Profile group. Its pages sit in a Profile_class folder; Text and Clone use the
            // pf_text and profileclone page names rather than the plain member name.
            AddKeywordHelp("Profile", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/profileintro.htm");
            AddKeywordHelp("Profile.Speed", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/Speed_property.htm");
            AddKeywordHelp("Profile.Speed2", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/Speed2.htm");
            AddKeywordHelp("Profile.Accel", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/Accel.htm");
            AddKeywordHelp("Profile.Decel", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/Decel.htm");
            AddKeywordHelp("Profile.AccelRamp", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/AccelRamp.htm");
            AddKeywordHelp("Profile.DecelRamp", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/DecelRamp.htm");
            AddKeywordHelp("Profile.Straight", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/Straight.htm");
            AddKeywordHelp("Profile.InRange", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/InRange.htm");
            AddKeywordHelp("Profile.Text", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/pf_text.htm");
            AddKeywordHelp("Profile.Clone", "Controller_Software/Software_Reference/GPL_Dictionary/Profile_class/profileclone.htm");

            // Controller group. It covers command execution, project load and unload, power state,
            // timing, dialogs and system messages, each with its own page.
            AddKeywordHelp("Controller", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/cntrlclassintro.htm");
            AddKeywordHelp("Controller.Command", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/c_command.htm");
            AddKeywordHelp("Controller.Load", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/load.htm");
            AddKeywordHelp("Controller.Unload", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/unload.htm");
            AddKeywordHelp("Controller.ErrorLog", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/errorlog.htm");
            AddKeywordHelp("Controller.PDb", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/pdb.htm");
            AddKeywordHelp("Controller.PDbNum", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/Pdbnum.htm");
            AddKeywordHelp("Controller.RecordButton", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/recordbutton.htm");
            AddKeywordHelp("Controller.PowerEnabled", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/Powerenabled.htm");
            AddKeywordHelp("Controller.PowerState", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/PowerState.htm");
            AddKeywordHelp("Controller.SleepTick", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/Sleeptick.htm");
            AddKeywordHelp("Controller.SoftEstop", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/softestop.htm");
            AddKeywordHelp("Controller.Tick", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/Tick.htm");
            AddKeywordHelp("Controller.Timer", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/Timer.htm");
            AddKeywordHelp("Controller.ShowDialog", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/showdialog.htm");
            AddKeywordHelp("Controller.ShowDialogMCP", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/showdialogmcp.htm");
            AddKeywordHelp("Controller.SystemMessage", "Controller_Software/Software_Reference/GPL_Dictionary/Controller/systemmessage.htm");

            // String group. Function-style names (Asc, Chr, Len, Mid, UCase, LCase) and
            // method-style names (IndexOf, Substring, Length, ToUpper, ToLower) are separate keys
            // with separate pages.
            AddKeywordHelp("String", "Controller_Software/Software_Reference/GPL_Dictionary/String/stringintro.htm");
            AddKeywordHelp("String.Asc", "Controller_Software/Software_Reference/GPL_Dictionary/String/asc.htm");
            AddKeywordHelp("String.Chr", "Controller_Software/Software_Reference/GPL_Dictionary/String/chr.htm");
            AddKeywordHelp("String.Format", "Controller_Software/Software_Reference/GPL_Dictionary/String/format.htm");
            AddKeywordHelp("String.FromBitString", "Controller_Software/Software_Reference/GPL_Dictionary/String/frombitstring.htm");
            AddKeywordHelp("String.ToBitString", "Controller_Software/Software_Reference/GPL_Dictionary/String/tobitstring.htm");
            AddKeywordHelp("String.Instr", "Controller_Software/Software_Reference/GPL_Dictionary/String/instr.htm");
            AddKeywordHelp("String.LCase", "Controller_Software/Software_Reference/GPL_Dictionary/String/lcase.htm");
            AddKeywordHelp("String.Len", "Controller_Software/Software_Reference/GPL_Dictionary/String/len.htm");
            AddKeywordHelp("String.Mid", "Controller_Software/Software_Reference/GPL_Dictionary/String/mid.htm");
            AddKeywordHelp("String.UCase", "Controller_Software/Software_Reference/GPL_Dictionary/String/ucase.htm");
            AddKeywordHelp("String.Compare", "Controller_Software/Software_Reference/GPL_Dictionary/String/compare.htm");
            AddKeywordHelp("String.IndexOf", "Controller_Software/Software_Reference/GPL_Dictionary/String/indexof.htm");
            AddKeywordHelp("String.Length", "Controller_Software/Software_Reference/GPL_Dictionary/String/length.htm");
            AddKeywordHelp("String.Split", "Controller_Software/Software_Reference/GPL_Dictionary/String/split.htm");
            AddKeywordHelp("String.Substring", "Controller_Software/Software_Reference/GPL_Dictionary/String/substring.htm");
            AddKeywordHelp("String.ToLower", "Controller_Software/Software_Reference/GPL_Dictionary/String/tolower.htm");
            AddKeywordHelp("String.ToUpper", "Controller_Software/Software_Reference/GPL_Dictionary/String/toupper.htm");
            AddKeywordHelp("String.Trim", "Controller_Software/Software_Reference/GPL_Dictionary/String/trim.htm");
            AddKeywordHelp("String.TrimEnd", "Controller_Software/Software_Reference/GPL_Dictionary/String/trimend.htm");
            AddKeywordHelp("String.TrimStart", "Controller_Software/Software_Reference/GPL_Dictionary/String/trimstart.htm");

            // Function group. The conversion functions from CBool to CStr, plus Fix, Int, Rnd and
            // Hex, have pages in Function_Dictionary.
            AddKeywordHelp("Function", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/functionintro.htm");
            AddKeywordHelp("Function.CBool", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cbool.htm");
            AddKeywordHelp("Function.CByte", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cbyte.htm");
            AddKeywordHelp("Function.CDbl", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cdbl.htm");
            AddKeywordHelp("Function.CInt", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cint.htm");
            AddKeywordHelp("Function.CShort", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cshort.htm");
            AddKeywordHelp("Function.CSng", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/csng.htm");
            AddKeywordHelp("Function.CStr", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/cstr.htm");
            AddKeywordHelp("Function.Fix", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/fix.htm");
            AddKeywordHelp("Function.Int", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/int.htm");
            AddKeywordHelp("Function.Rnd", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/rnd.htm");
            // These Function.* keys open pages in the String folder, so the function form and the
            // String form of the same operation show one shared topic. For example,
            // "Function.UCase" and "String.UCase" both open ucase.htm.
            AddKeywordHelp("Function.UCase", "Controller_Software/Software_Reference/GPL_Dictionary/String/ucase.htm");
            AddKeywordHelp("Function.LCase", "Controller_Software/Software_Reference/GPL_Dictionary/String/lcase.htm");
            AddKeywordHelp("Function.Format", "Controller_Software/Software_Reference/GPL_Dictionary/String/format.htm");
            AddKeywordHelp("Function.Asc", "Controller_Software/Software_Reference/GPL_Dictionary/String/asc.htm");
            AddKeywordHelp("Function.Chr", "Controller_Software/Software_Reference/GPL_Dictionary/String/chr.htm");
            AddKeywordHelp("Function.Instr", "Controller_Software/Software_Reference/GPL_Dictionary/String/instr.htm");
            AddKeywordHelp("Function.Mid", "Controller_Software/Software_Reference/GPL_Dictionary/String/mid.htm");
            AddKeywordHelp("Function.FromBitString", "Controller_Software/Software_Reference/GPL_Dictionary/String/frombitstring.htm");
            AddKeywordHelp("Function.ToBitString", "Controller_Software/Software_Reference/GPL_Dictionary/String/tobitstring.htm");
            AddKeywordHelp("Function.Len", "Controller_Software/Software_Reference/GPL_Dictionary/String/len.htm");
            AddKeywordHelp("Function.Hex", "Controller_Software/Software_Reference/GPL_Dictionary/Function_Dictionary/hex.htm");

            // Latch group. Each member opens a lat_ page under the Latch folder.
            AddKeywordHelp("Latch", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/latchintro.htm");
            AddKeywordHelp("Latch.Angle", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_angle.htm");
            AddKeywordHelp("Latch.ErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_errorcode.htm");
            AddKeywordHelp("Latch.Count", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_count.htm");
            AddKeywordHelp("Latch.Flush", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_flush.htm");
            AddKeywordHelp("Latch.Location", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_location.htm");
            AddKeywordHelp("Latch.Result", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_result.htm");
            AddKeywordHelp("Latch.Signal", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_signal.htm");
            AddKeywordHelp("Latch.ThreadEvent", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_threadevent.htm");
            AddKeywordHelp("Latch.Timestamp", "Controller_Software/Software_Reference/GPL_Dictionary/Latch/lat_timestamp.htm");

            // Robot group. Keys cover robot state, motion destinations, homing, payload and
            // joint/motor conversion.
            AddKeywordHelp("Robot", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/robotintro.htm");
            AddKeywordHelp("Robot.Attached", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Attached.htm");
            AddKeywordHelp("Robot.Base", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/base.htm");
            AddKeywordHelp("Robot.CartMode", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/cartmode.htm");
            AddKeywordHelp("Robot.Custom", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/custom.htm");
            AddKeywordHelp("Robot.DefLinComp", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/deflincomp.htm");
            AddKeywordHelp("Robot.Dest", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Dest.htm");
            AddKeywordHelp("Robot.DestAngles", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Destangles.htm");
            // ForceControl, ForceAngles and ForceVector have no individual pages; each opens the
            // Robot introduction page.
            AddKeywordHelp("Robot.ForceControl", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/robotintro.htm");
            AddKeywordHelp("Robot.ForceAngles", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/robotintro.htm");
            AddKeywordHelp("Robot.ForceVector", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/robotintro.htm");
            AddKeywordHelp("Robot.Home", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Home.htm");
            AddKeywordHelp("Robot.HomeAll", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Homeall.htm");
            AddKeywordHelp("Robot.JointToMotor", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/jointtomotor.htm");
            AddKeywordHelp("Robot.LastProfile", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/lastprofile.htm");
            AddKeywordHelp("Robot.MotorTempStatus", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/motortempstatus.htm");
            AddKeywordHelp("Robot.MotorToJoint", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/motortojoint.htm");
            AddKeywordHelp("Robot.Payload", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/payload.htm");
            AddKeywordHelp("Robot.RapidDecel", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Rapiddecel.htm");
            AddKeywordHelp("Robot.RealTimeModAcm", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/rtmodaccum.htm");
            AddKeywordHelp("Robot.RestartBase", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/restartbase.htm");
            AddKeywordHelp("Robot.RestartTool", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/restarttool.htm");
            AddKeywordHelp("Robot.Selected", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Selected.htm");
            // Key text and page name differ here: Source opens origin.htm and SourceAngles opens
            // originangles.htm. The key is what callers must pass, and the value is what the help
            // file must contain.
            AddKeywordHelp("Robot.Source", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/origin.htm");
            AddKeywordHelp("Robot.SourceAngles", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/originangles.htm");
            AddKeywordHelp("Robot.Tool", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/tool.htm");
            AddKeywordHelp("Robot.TrajState", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/TrajState.htm");
            AddKeywordHelp("Robot.Where", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Where.htm");
            AddKeywordHelp("Robot.WhereAngles", "Controller_Software/Software_Reference/GPL_Dictionary/Robot/Whereangles.htm");

            // Console group. Only Write and WriteLine are mapped besides the introduction.
            AddKeywordHelp("Console", "Controller_Software/Software_Reference/GPL_Dictionary/Console/consoleintro.htm");
            AddKeywordHelp("Console.Write", "Controller_Software/Software_Reference/GPL_Dictionary/Console/c_write.htm");
            AddKeywordHelp("Console.WriteLine", "Controller_Software/Software_Reference/GPL_Dictionary/Console/c_writeline.htm");

            // Thread group. Thread.New opens new.htm rather than the introduction page, unlike the
            // bare Thread key.
            AddKeywordHelp("Thread", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/threadintro.htm");
            AddKeywordHelp("Thread.New", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/new.htm");
            AddKeywordHelp("Thread.Abort", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/abort.htm");
            AddKeywordHelp("Thread.Argument", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/argument.htm");
            AddKeywordHelp("Thread.CurrentThread", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/currentthread.htm");
            AddKeywordHelp("Thread.Join", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/join.htm");
            AddKeywordHelp("Thread.Name", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/name.htm");
            AddKeywordHelp("Thread.Project", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/project.htm");
            AddKeywordHelp("Thread.Resume", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/resume.htm");
            AddKeywordHelp("Thread.Schedule", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/schedule.htm");
            AddKeywordHelp("Thread.SendEvent", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/sendevent.htm");
            AddKeywordHelp("Thread.Sleep", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/sleep.htm");
            AddKeywordHelp("Thread.Start", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/start.htm");
            AddKeywordHelp("Thread.StartProcedure", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/startprocedure.htm");
            AddKeywordHelp("Thread.Suspend", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/suspend.htm");
            AddKeywordHelp("Thread.TestAndSet", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/testandset.htm");
            AddKeywordHelp("Thread.ThreadState", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/threadstate.htm");
            // WaitEvent has no page of its own and falls back to the Thread introduction page.
            AddKeywordHelp("Thread.WaitEvent", "Controller_Software/Software_Reference/GPL_Dictionary/Thread/threadintro.htm");

            // Vision group. The member pages use a vs_ prefix in the Vision folder.
            AddKeywordHelp("Vision", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/visionintro.htm");
            AddKeywordHelp("Vision.Process", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_process.htm");
            AddKeywordHelp("Vision.ErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_errorcode.htm");
            AddKeywordHelp("Vision.Status", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_status.htm");
            AddKeywordHelp("Vision.Disconnect", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_disconnect.htm");
            AddKeywordHelp("Vision.ResultCount", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_resultcount.htm");
            AddKeywordHelp("Vision.Result", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_result.htm");
            // ToolProperty opens the Vision introduction page instead of a member page.
            AddKeywordHelp("Vision.ToolProperty", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/visionintro.htm");
            AddKeywordHelp("Vision.Instance", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_instance.htm");
            AddKeywordHelp("Vision.IPAddress", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vs_ipaddress.htm");

            // VisResult shares the Vision folder with a vsr_ page prefix. Its bare key and the Id
            // member open the Vision introduction page, because there is no separate VisResult
            // introduction.
            AddKeywordHelp("VisResult", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/visionintro.htm");
            AddKeywordHelp("VisResult.Id", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/visionintro.htm");
            AddKeywordHelp("VisResult.ErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_errorcode.htm");
            AddKeywordHelp("VisResult.Info", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_info.htm");
            AddKeywordHelp("VisResult.InfoCount", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_infocount.htm");
            AddKeywordHelp("VisResult.InfoString", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_infostring.htm");
            AddKeywordHelp("VisResult.Loc", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_loc.htm");
            AddKeywordHelp("VisResult.InspectPassed", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_ins_status.htm");
            AddKeywordHelp("VisResult.InspectActual", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_ins_actual.htm");
            AddKeywordHelp("VisResult.ProcessID", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_processid.htm");
            AddKeywordHelp("VisResult.Type", "Controller_Software/Software_Reference/GPL_Dictionary/Vision/vsr_type.htm");

            // The extra spaces in this block fall between the arguments and are not inside the
            // string literals, so they do not change any key. The keys themselves contain dots,
            // commas and spaces, and a caller must pass them character for character.
            AddKeywordHelp("Statements",          "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/statementintro.htm");
            AddKeywordHelp("Statements.Call",                "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/call.htm");
            AddKeywordHelp("Statements.Const",               "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/const.htm");
            AddKeywordHelp("Statements.Dim",                 "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/dim.htm");
            AddKeywordHelp("Statements.Do..Loop",            "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/doloop.htm");
            // The comma and the mixed-case "ElseIF" are part of the key. Lookup is case-sensitive,
            // so "Statements.Else,ElseIf" would not match and would open the default page.
            AddKeywordHelp("Statements.Else,ElseIF",         "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/elseelseif.htm");
            // Multi-word keys such as "Statements.Select..Case..End Select" include the inner
            // space, so a caller must pass the full phrase exactly as written here.
            AddKeywordHelp("Statements.Select..Case..End Select", "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/SelectCase.htm");
            AddKeywordHelp("Statements.End",                 "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/end.htm");
            AddKeywordHelp("Statements.Exit",                "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/exit.htm");
            AddKeywordHelp("Statements.For...Next",          "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/fornext.htm");
            AddKeywordHelp("Statements.Function",            "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/function.htm");
            AddKeywordHelp("Statements.Goto",                "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/goto.htm");
            AddKeywordHelp("Statements.If..Then..Else...End If", "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/ifthenelse.htm");
            AddKeywordHelp("Statements.Loop",                "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/loop.htm");
            AddKeywordHelp("Statements.Next",                "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/next.htm");
            AddKeywordHelp("Statements.Return",              "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/return.htm");
            AddKeywordHelp("Statements.Sub",                 "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/sub.htm");
            AddKeywordHelp("Statements.While...End While",   "Controller_Software/Software_Reference/GPL_Dictionary/Statement_Dictionary/whileend.htm");

            // XmlDoc group. The bare key opens a page in the Introduction section's XML_Intro
            // folder, while New and the members open reference pages under
            // GPL_Dictionary/XML/XmlDoc.
            AddKeywordHelp("XmlDoc", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/XML_Intro/xmldoc_class_xml.htm");
            AddKeywordHelp("XmlDoc.New", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/construct_xmldoc.htm");
            AddKeywordHelp("XmlDoc.CreateNode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/createnode_xmldoc.htm");
            AddKeywordHelp("XmlDoc.DecodeEntities", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/decode_xmldoc.htm");
            AddKeywordHelp("XmlDoc.DocumentElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/doc_element_xmldoc.htm");
            AddKeywordHelp("XmlDoc.EncodeEntities", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/encode_xmldoc.htm");
            AddKeywordHelp("XmlDoc.LoadFile", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/loadfile_xmldoc.htm");
            AddKeywordHelp("XmlDoc.LoadString", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/loadstring_xmldoc.htm");
            AddKeywordHelp("XmlDoc.SaveFile", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/savefile_xmldoc.htm");
            AddKeywordHelp("XmlDoc.SaveString", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/savestring_xmldoc.htm");
            AddKeywordHelp("XmlDoc.ErrorCode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/errorcode_xmldoc.htm");
            AddKeywordHelp("XmlDoc.Message", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlDoc/message_xmldoc.htm");

            // XmlNode group, with the same split as XmlDoc. The bare key opens the XML_Intro class
            // page, and each member opens an _xmlnode page under GPL_Dictionary/XML/XmlNode.
            AddKeywordHelp("XmlNode", "Controller_Software/Introduction_To_The_Software/Guidance_Programming_Language/XML_Intro/xmlnode_class_xml.htm");
            AddKeywordHelp("XmlNode.AddAttribute", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/addattribute_xmlnode.htm");
            AddKeywordHelp("XmlNode.AddElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/addelement_xmlnode.htm");
            AddKeywordHelp("XmlNode.AddElementNode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/addelementnode_xmlnode.htm");
            AddKeywordHelp("XmlNode.AppendChild", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/appendchild_xmlnode.htm");
            AddKeywordHelp("XmlNode.ChildNodeCount", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/childnodecount_xmlnode.htm");
            AddKeywordHelp("XmlNode.Clone", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/clone_xmlnode.htm");
            AddKeywordHelp("XmlNode.FirstChild", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/firstchild_xmlnode.htm");
            AddKeywordHelp("XmlNode.GetAttribute", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/getattribute_xmlnode.htm");
            AddKeywordHelp("XmlNode.GetAttributeNode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/getattributenode_xmlnode.htm");
            AddKeywordHelp("XmlNode.GetElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/getelement_xmlnode.htm");
            AddKeywordHelp("XmlNode.GetElementNode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/getelementnode_xmlnode.htm");
            AddKeywordHelp("XmlNode.HasAttribute", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/hasattribute_xmlnode.htm");
            AddKeywordHelp("XmlNode.HasChildNodes", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/haschildnodes_xmlnode.htm");
            AddKeywordHelp("XmlNode.HasElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/haselement_xmlnode.htm");
            AddKeywordHelp("XmlNode.InsertAfter", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/insertafter_xmlnode.htm");
            AddKeywordHelp("XmlNode.InsertBefore", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/insertbefore_xmlnode.htm");
            AddKeywordHelp("XmlNode.LastChild", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/lastchild_xmlnode.htm");
            AddKeywordHelp("XmlNode.Name", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/name_xmlnode.htm");
            AddKeywordHelp("XmlNode.NextSibling", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/nextsibling_xmlnode.htm");
            AddKeywordHelp("XmlNode.OwnerDocument", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/ownerdoc_xmlnode.htm");
            AddKeywordHelp("XmlNode.ParentNode", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/parentnode_xmlnode.htm");
            AddKeywordHelp("XmlNode.PreviousSibling", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/previoussibling_xmlnode.htm");
            AddKeywordHelp("XmlNode.RemoveAttribute", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/removeattribute_xmlnode.htm");
            AddKeywordHelp("XmlNode.RemoveChild", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/removechild_xmlnode.htm");
            AddKeywordHelp("XmlNode.RemoveElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/removeelement_xmlnode.htm");
            AddKeywordHelp("XmlNode.ReplaceChild", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/replacechild_xmlnode.htm");
            AddKeywordHelp("XmlNode.SetAttribute", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/setattribute_xmlnode.htm");
            AddKeywordHelp("XmlNode.SetElement", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/setelement_xmlnode.htm");
            AddKeywordHelp("XmlNode.Type", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/type_xmlnode.htm");
            AddKeywordHelp("XmlNode.Value", "Controller_Software/Software_Reference/GPL_Dictionary/XML/XmlNode/value_xmlnode.htm");
        }

        /// <summary>
        /// Opens the help file without choosing a topic, so the viewer shows whatever page the help
        /// file itself sets as its start page.
        /// </summary>
        public void ShowHelp()
        {
            // Relies on the empty default of helpTopic, which makes OpenHelpFile pass the bare
            // file path without a "::" part.
            OpenHelpFile();
        }

        /// <summary>
        /// Falls back to the default page instead of failing when the keyword is unknown. A null
        /// keyword takes the same route: no stored key equals null, so the lookup returns null and
        /// nothing throws, whereas the dictionary indexer would throw ArgumentNullException on a
        /// null key.
        /// </summary>
        public void ShowKeywordHelp(string keyword)
        {
            // Starts empty so that a failed lookup reaches OpenHelpFile with an empty topic, which
            // opens the file at its start page.
            string helpLink = "";
            // Scans the keys one by one with string equality, which is ordinal and case-sensitive
            // like the dictionary's default comparer. For example, "Math.Sqrt" finds its key,
            // while "math.sqrt" or "Math.Sqrt " with a trailing space returns null.
            string matchingKey = keywordHelpTopicLinks.Keys.FirstOrDefault(k => k == keyword);
            // Keys are unique, so the scan finds at most one match, and null here means only that
            // no key matched.
            if (matchingKey != null)
            {
                // The key came from the dictionary's own Keys collection, so this indexer cannot
                // throw KeyNotFoundException.
                helpLink = keywordHelpTopicLinks[matchingKey];
            }
            // Worked example: with helpPath "Docs" and helpFileName "Manual.chm", the keyword
            // "Math.Sqrt" reaches OpenHelpFile as
            // "Controller_Software/Software_Reference/GPL_Dictionary/Math/sqrt.htm", and the
            // viewer is asked for
            // Docs\Manual.chm::Controller_Software/Software_Reference/GPL_Dictionary/Math/sqrt.htm.
            OpenHelpFile(helpLink);
        }

        /// <summary>
        /// Shared by both public entry points. An empty or null topic opens the file alone, and any
        /// other value is treated as a topic path inside the file.
        /// </summary>
        private void OpenHelpFile(string helpTopic = "")
        {
            // Path.Combine adds a separator only when helpPath lacks one, and an empty helpPath
            // leaves the bare file name, which is then resolved relative to the current directory.
            // This call sits outside the try block, so a null helpPath or helpFileName throws
            // ArgumentNullException to the caller instead of being logged.
            string path = Path.Combine(helpPath, helpFileName);
            // Uses the HTML Help "file::topic" form to address a page inside a compiled help file.
            // For example, "Docs\Manual.chm" with topic "X/y.htm" becomes
            // "Docs\Manual.chm::X/y.htm", while an empty topic leaves "Docs\Manual.chm" unchanged.
            string helpLink = !string.IsNullOrEmpty(helpTopic) ? path + "::" + helpTopic : path ?? "";
            // The try block covers only the native call, so failures in building the path are not
            // caught here.
            try
            {
                // A zero caller handle gives the help window no owner. The first call loads
                // hhctrl.ocx, and a missing library or entry point raises DllNotFoundException or
                // EntryPointNotFoundException, which the catch below takes. The returned window
                // handle is discarded, so a zero return is not turned into an exception or a log
                // entry.
                HtmlHelp(IntPtr.Zero, helpLink, HH_DISPLAY_TOPIC, 0);
            }
            catch (Exception exception)
            {
                // The exception is logged and then dropped, so callers of ShowHelp and
                // ShowKeywordHelp get no signal that help did not open.
                LogException(exception);
            }
        }

        /// <summary>
        /// Only writer of the keyword table, and called only from InitializeHelpTopicLinks during
        /// construction.
        /// </summary>
        private void AddKeywordHelp(string keyword, string helpLink)
        {
            // Dictionary.Add throws ArgumentException if the keyword is already present and
            // ArgumentNullException if it is null, either of which aborts the constructor.
            // Repeated topic values are allowed, which is how several keywords share one page.
            keywordHelpTopicLinks.Add(keyword, helpLink);
        }
    }
}
