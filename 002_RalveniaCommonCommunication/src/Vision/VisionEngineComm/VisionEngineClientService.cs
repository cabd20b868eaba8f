using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Communication.Protocols.PVRemote.Client;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// Client of the vision server over its remote text protocol (<see cref="ClientConnectionRemote"/>):
    /// "run", "load project", "getallresults" and "property get/set" on the server's objects
    /// ("system", "camera", tools, processes, "classifierengine", "objectfinderengine").
    /// Requests run one at a time on a background executor; <see cref="IsRunning"/> is true
    /// until it has run and failures are reported through <see cref="ErrorDetected"/>. After each
    /// request that changes the project, the listings are read again.
    /// </summary>
    public class VisionEngineClientService : NotifierBase, IVisionEngineClientService
    {
        #region Members

        /// <summary>Port of the server's remote protocol.</summary>
        public const int DefaultPort = 1450;

        /// <summary>Milliseconds between two reads while live.</summary>
        private const int LiveReadInterval = 40;

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private readonly IResultConverterFactory resultConverterFactory;
        /// <summary>
        /// Every request goes through this executor, so the server sees one request at a time.
        /// </summary>
        private readonly BackgroundExecutor executor;
        private readonly object connectionLock = new object();
        private ClientConnectionRemote connection;
        /// <summary>
        /// Volatile because it is written on the caller's thread and read inside requests on the
        /// executor's thread.
        /// </summary>
        private volatile bool cancelRequested;
        /// <summary>
        /// Incremented only inside requests; each live read loop keeps the number it started with
        /// and stops once this has moved on.
        /// </summary>
        private int liveRun;

        private string connectedAddress = string.Empty;
        private bool isLive;
        private string engineVersion = string.Empty;
        private string activeProjectName = string.Empty;
        private bool isActiveProjectModified;
        /// <summary>
        /// The listings start as empty arrays rather than null, so readers can enumerate them
        /// before any connection.
        /// </summary>
        private string[] availableProjects = new string[0];
        private LicenseInformation licenses = new LicenseInformation(null, null);
        private RemoteCamera[] cameras = new RemoteCamera[0];
        private VisionToolType[] visionToolTypes = new VisionToolType[0];
        private VisionToolInstance[] visionToolInstances = new VisionToolInstance[0];
        private VisionProcess[] visionProcesses = new VisionProcess[0];
        private ClassifierModelInformation[] classifierModels = new ClassifierModelInformation[0];
        private ObjectFinderTemplateInformation[] objectFinderTemplates = new ObjectFinderTemplateInformation[0];
        private CalibrationMethodFlags availableCalibrationMethods;

        #endregion

        #region Events

        public event Action<Exception> ErrorDetected;
        public event EventHandler<ImageUpdatedArguments> ImageUpdated;
        public event EventHandler<ResultsDetectedArguments> ResultsDetected;
        public event EventHandler<ToolInstanceCreatedArguments> ToolInstanceCreated;
        public event EventHandler<PropertyUpdatedArguments> ToolInstancePropertyUpdated;

        #endregion

        #region Properties

        /// <summary>
        /// True as soon as the connection is assigned, before Connect has finished its initial
        /// reads.
        /// </summary>
        public bool IsConnected => this.connection != null;
        public string ConnectedAddress { get => this.connectedAddress; private set => this.UpdateValue(value, ref this.connectedAddress); }
        public bool IsLive { get => this.isLive; private set => this.UpdateValue(value, ref this.isLive); }
        public bool IsRunning => this.executor.IsRunning;
        public string EngineVersion { get => this.engineVersion; private set => this.UpdateValue(value, ref this.engineVersion); }
        public string ActiveProjectName { get => this.activeProjectName; private set => this.UpdateValue(value, ref this.activeProjectName); }
        public bool IsActiveProjectModified { get => this.isActiveProjectModified; private set => this.UpdateValue(value, ref this.isActiveProjectModified); }
        public string[] AvailableProjects { get => this.availableProjects; private set => this.UpdateValue(value, ref this.availableProjects); }
        public LicenseInformation Licenses { get => this.licenses; private set => this.UpdateValue(value, ref this.licenses); }
        public RemoteCamera[] Cameras { get => this.cameras; private set => this.UpdateValue(value, ref this.cameras); }
        public VisionToolType[] VisionToolTypes { get => this.visionToolTypes; private set => this.UpdateValue(value, ref this.visionToolTypes); }
        public VisionToolInstance[] VisionToolInstances { get => this.visionToolInstances; private set => this.UpdateValue(value, ref this.visionToolInstances); }
        public VisionProcess[] VisionProcesses { get => this.visionProcesses; private set => this.UpdateValue(value, ref this.visionProcesses); }
        public ClassifierModelInformation[] ClassifierModels { get => this.classifierModels; private set => this.UpdateValue(value, ref this.classifierModels); }
        public ObjectFinderTemplateInformation[] ObjectFinderTemplates { get => this.objectFinderTemplates; private set => this.UpdateValue(value, ref this.objectFinderTemplates); }
        public CalibrationMethodFlags AvailableCalibrationMethods { get => this.availableCalibrationMethods; private set => this.UpdateValue(value, ref this.availableCalibrationMethods); }

        #endregion

        #region Constructor

        public VisionEngineClientService(ILanguageService languageService, ILogService logService, IResultConverterFactory resultConverterFactory)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.logSource = logService.GetLogSource(nameof(VisionEngineClientService));
            this.resultConverterFactory = resultConverterFactory;
            this.executor = new BackgroundExecutor(logService);
            // Requests are queued, so a call made while another request runs waits its turn.
            this.executor.EnableQueue = true;
            // IsRunning is read from the executor, so its change notifications come from these
            // callbacks.
            this.executor.ExecutionStarted = () => this.OnPropertyChanged(nameof(IsRunning));
            this.executor.ExecutionCompleted = () => this.OnPropertyChanged(nameof(IsRunning));
            // Exceptions thrown inside requests never reach the caller; they are logged and raised
            // through ErrorDetected.
            this.executor.ErrorDetected = this.OnErrorDetected;
        }

        #endregion

        #region Connection

        /// <summary>Connects to the server and reads its version, calibration methods, cameras, tool types, projects and the active project.</summary>
        public void Connect(string ipAddress)
        {
            this.Request(() =>
            {
                // The connection is stored only after Connect succeeds, so Connection() never
                // hands out a client that failed to connect.
                var client = new ClientConnectionRemote();
                client.Connect(ipAddress, DefaultPort);
                lock (this.connectionLock)
                {
                    this.connection = client;
                }
                // The address and IsConnected are raised before the reads that follow, and the
                // reads need the stored connection.
                this.ConnectedAddress = ipAddress;
                this.OnPropertyChanged(nameof(IsConnected));
                this.EngineVersion = this.Get<string>("system.version");
                this.AvailableCalibrationMethods = (CalibrationMethodFlags)this.Get<int>("system.calibrationmethods");
                this.VisionToolTypes = this.GetList("system.tooltypes").Select(t => new VisionToolType(this.languageService, this.logService, t)).ToArray();
                this.ReadCameras();
                this.ReadLicenses();
                this.ReadProjectState();
            });
        }

        /// <summary>
        /// This runs at once on the caller's thread, not as a request; requests still queued then
        /// fail with "Not connected" through ErrorDetected.
        /// </summary>
        public void Disconnect()
        {
            lock (this.connectionLock)
            {
                this.connection?.Disconnect();
                this.connection = null;
            }
            this.ConnectedAddress = string.Empty;
            // Clearing IsLive also ends any live read loop at its next turn.
            this.IsLive = false;
            this.ActiveProjectName = string.Empty;
            // Projects, tool types, licenses, classifier models and templates keep their last
            // values after a disconnect.
            this.VisionToolInstances = new VisionToolInstance[0];
            this.VisionProcesses = new VisionProcess[0];
            this.Cameras = new RemoteCamera[0];
            this.AvailableCalibrationMethods = CalibrationMethodFlags.None;
            this.OnPropertyChanged(nameof(IsConnected));
        }

        #endregion

        #region Cameras and Images

        public void AcquireImage(int cameraNumber) => this.Request(() => { this.Set("camera.acquire", cameraNumber); this.ReadImage(cameraNumber); });

        /// <summary>
        /// The first read happens inside this same request; later reads are queued by ReadLive.
        /// </summary>
        public void LiveVideo(int cameraNumber) => this.Request(() => { this.Set("system.live", cameraNumber); this.IsLive = true; this.ReadLive(++this.liveRun, () => this.ReadImage(cameraNumber)); });

        public void ContinuousProcess(string processName) => this.Request(() => { this.Set("system.continuous", processName); this.IsLive = true; this.ReadLive(++this.liveRun, () => this.ReadProcess(processName)); });

        /// <summary>
        /// The server gets -1 for live; clearing IsLive stops the client's read loop.
        /// </summary>
        public void StopLiveVideo() => this.Request(() => { this.Set("system.live", -1); this.IsLive = false; });

        /// <summary>Lists the cameras the server can see, configured or not.</summary>
        public void ScanForCameras(Action<ScanCamera[]> notification)
        {
            this.Request(() =>
            {
                var found = new List<ScanCamera>();
                foreach (string entry in this.GetList("system.scancameras"))
                {
                    // name|alias|number|type|resolution,resolution|selected index
                    string[] f = entry.Split('|');
                    // Each entry needs at least six fields; "A|B|2|T|r1,r2|1" gives camera number
                    // 2, resolutions {"r1", "r2"} and selected index 1. A shorter or unparsable
                    // entry throws, and the notification is not called.
                    found.Add(new ScanCamera(this.languageService, this.logService, f[0], f[1], Int(f[2]), f[3], f[4].Split(','), Int(f[5])));
                }
                notification(found.ToArray());
            });
        }

        public void UpdateCameras(ScanCamera[] cameras)
        {
            this.Request(() =>
            {
                foreach (ScanCamera camera in cameras)
                    this.Set("camera.configure", string.Join("|", camera.Name, camera.Alias, camera.CameraNumber, camera.ResolutionIndex));
                this.ReadCameras();
            });
        }

        public void RunAutoThreshold(RemoteCamera camera, double x, double y, double angle, double height, double width, Action<int> notifier)
        {
            // The arguments go space separated in invariant culture: camera 1, x 10.5 and the rest
            // as given become "1 10.5 …".
            this.Request(() => notifier(this.Get<int>("camera.autothreshold", Join(camera.CameraNumber, x, y, angle, height, width))));
        }

        public void ThresholdImage(RemoteCamera camera, int threshold, bool invert, string toolName)
        {
            // Invert is sent as 1 or 0.
            this.Request(() => { this.Set("camera.threshold", Join(camera.CameraNumber, threshold, invert ? 1 : 0, toolName)); this.ReadImage(camera.CameraNumber); });
        }

        public void EdgeThresholdImage(RemoteCamera camera, int threshold, string toolName)
        {
            this.Request(() => { this.Set("camera.edgethreshold", Join(camera.CameraNumber, threshold, toolName)); this.ReadImage(camera.CameraNumber); });
        }

        /// <summary>
        /// Finds the acquisition settings that reach the thresholds; the tools are read again, so the
        /// acquisition tool holds them, and the notifier gets the status and the gain, exposure,
        /// brightness and contrast found.
        /// </summary>
        public void AutoSettings(int cameraNumber, int gainThreshold, int contrastThreshold, string acquisitionTool, Action<int, double, double, double, double> notifier)
        {
            // Reset when the call is made, so a cancel issued before this call has no effect on
            // it.
            this.cancelRequested = false;
            this.Request(() =>
            {
                // The reply needs at least five numbers: status, gain, exposure, brightness and
                // contrast; the status is cut to an int.
                double[] v = this.GetList("camera.autosettings", Join(cameraNumber, gainThreshold, contrastThreshold, acquisitionTool)).Select(Dbl).ToArray();
                // Read even after a cancel, so the acquisition tool's properties match the server.
                this.ReadProjectState();
                // After CancelAutoSettings the project state is still read but the notifier is not
                // called.
                if (!this.cancelRequested)
                    notifier((int)v[0], v[1], v[2], v[3], v[4]);
            });
        }

        public void CancelAutoSettings()
        {
            // Set at once on the caller's thread, so the notifier is suppressed even before the
            // queued cancel command runs.
            this.cancelRequested = true;
            this.Request(() => this.Set("camera.cancelautosettings", 1));
        }

        #endregion

        #region Projects

        /// <summary>
        /// The active project name is read when the request runs, not when SaveProject is called.
        /// </summary>
        public void SaveProject() => this.Request(() => { this.Set("system.saveproject", this.ActiveProjectName); this.ReadProjectState(); });

        public void SaveProjectAs(string projectName) => this.Request(() => { this.Set("system.saveproject", projectName); this.ReadProjectState(); });

        public void DeleteProject(string projectName) => this.Request(() => { this.Set("system.deleteproject", projectName); this.ReadProjectState(); });

        public void LoadProject(string projectName)
        {
            this.Request(() =>
            {
                // A negative result is a failure; the server's reply text becomes the exception
                // message.
                if (this.Connection().LoadProject(projectName, out string reply) < 0)
                    throw new CommunicationException(-1, reply);
                this.ReadProjectState();
            });
        }

        public void ClearProject() => this.Request(() => { this.Set("system.clearproject", 1); this.ReadProjectState(); });

        public void ScanProjects() => this.Request(this.ReadProjectState);

        #endregion

        #region Tools and Processes

        public void CreateVisionTool(string typeName, int cameraNumber, string toolName)
        {
            this.Request(() =>
            {
                this.Set("system.createtool", Join(typeName, cameraNumber, toolName));
                this.ReadProjectState();
                // Raised after the project state is read, so the new tool is already in
                // VisionToolInstances for handlers.
                this.ToolInstanceCreated?.Invoke(this, new ToolInstanceCreatedArguments(toolName));
            });
        }

        public void DeleteVisionTool(string toolName) => this.Request(() => { this.Set("system.deletetool", toolName); this.ReadProjectState(); });

        public void CopyVisionTool(string toolName, string copyName) => this.Request(() => { this.Set("system.copytool", Join(toolName, copyName)); this.ReadProjectState(); });

        /// <summary>Runs one tool and reports its results.</summary>
        public void RunVisionTool(string toolName) => this.Request(() => this.RunAndReport(toolName, toolName));

        public void CreateVisionProcess(string processName) => this.Request(() => { this.Set("system.createprocess", processName); this.ReadProjectState(); });

        public void CopyVisionProcess(string processName, string copyName) => this.Request(() => { this.Set("system.copyprocess", Join(processName, copyName)); this.ReadProjectState(); });

        public void DeleteVisionProcess(string processName) => this.Request(() => { this.Set("system.deleteprocess", processName); this.ReadProjectState(); });

        /// <summary>Runs a process and reads the images of its cameras and the results of each of its tools.</summary>
        public void RunVisionProcess(string processName) => this.Request(() => { this.Connection().Run(processName); this.ReadProcess(processName); });

        /// <summary>Reads the last results of a process without running it.</summary>
        public void GetProcessResults(string processName, Action<PvResults[]> notifier)
        {
            this.Request(() =>
            {
                // A negative result throws with the process name as message, so the notifier is
                // not called.
                if (this.Connection().GetAllResults(processName, out PvResults[] results) < 0)
                    throw new CommunicationException(-1, processName);
                notifier(results);
            });
        }

        /// <summary>Sets the tools of a process, in run order.</summary>
        public void UpdateProcess(string processName, string[] toolNames) => this.Request(() => { this.Set(processName + ".tools", string.Join(" ", toolNames)); this.ReadProjectState(); });

        /// <summary>Sends a property's value; the value the server keeps is written back into the property.</summary>
        public void UpdateProperty(VisionToolInstance visionTool, VisionToolInstanceProperty property)
        {
            // Taken on the caller's thread, so later edits before the request runs do not change
            // the value sent.
            string value = property.CurrentValueAsString;
            this.Request(() =>
            {
                string name = visionTool.InstanceName + "." + property.PropertyName;
                this.Set(name, value);
                // The value is read back because the one the server keeps is what the property and
                // listeners get.
                string kept = this.Get<string>(name);
                property.HandlePropertySetCompletion(kept);
                // Marked modified locally; the server's flag is read only on the next project
                // state read.
                this.IsActiveProjectModified = true;
                this.ToolInstancePropertyUpdated?.Invoke(this, new PropertyUpdatedArguments(visionTool.InstanceName, property.PropertyName, kept));
            });
        }

        public void TrainPixelWindowColor(VisionToolInstance pixelWindowColor) => this.Request(() => this.Set(pixelWindowColor.InstanceName + ".train", 1));

        /// <summary>The cameras are read again, so the camera's millimetres per pixel show the cleared calibration.</summary>
        public void ClearPixelCalibration(RemoteCamera camera) => this.Request(() => { this.Set("camera.clearpixelcalibration", camera.CameraNumber); this.ReadCameras(); });

        /// <summary>The points go as the camera number, then each axis's values in turn; the reply is "calibrated x y z roll rms maxerror", calibrated being 1 or 0.</summary>
        public void VisionToRobotCalibration(RemoteCamera camera, double[] visionX, double[] visionY, double[] visionZ, double[] robotX, double[] robotY, double[] robotZ, Action<RobotCalibrationUpdatedArguments> notifier)
        {
            this.Request(() =>
            {
                // Order is camera number, then all vision x, y, z, then robot x, y, z; camera 1
                // with two points gives 1 + 12 = 13 values.
                object[] values = new object[] { camera.CameraNumber }.Concat(visionX.Concat(visionY).Concat(visionZ).Concat(robotX).Concat(robotY).Concat(robotZ).Cast<object>()).ToArray();
                string[] reply = this.GetList("camera.robotcalibration", Join(values));
                // The reply needs seven fields; any non-zero first field means calibrated.
                notifier(new RobotCalibrationUpdatedArguments(Int(reply[0]) != 0, Dbl(reply[1]), Dbl(reply[2]), Dbl(reply[3]), Dbl(reply[4]), Dbl(reply[5]), Dbl(reply[6])));
            });
        }

        public void ChangeCameraNumber(VisionToolInstance instance, int cameraNumber)
        {
            // The local camera number changes only once Set has returned.
            this.Request(() => { this.Set(instance.InstanceName + ".cameranumber", cameraNumber); instance.CameraNumber = cameraNumber; });
        }

        #endregion

        #region Licenses

        public void InstallLicense(string licenseText) => this.Request(() => { this.Set("system.installlicense", licenseText); this.ReadLicenses(); });

        public void AssociateNetworkToLicense(string networkName) => this.Request(() => { this.Set("system.licensenetwork", networkName); this.ReadLicenses(); });

        #endregion

        #region Classifier Models

        public void DeleteClassifierModel(string modelName) => this.Request(() => { this.Set("classifierengine.delete", modelName); this.ReadClassifierModels(); });

        public void CopyClassifierModel(string modelName, string modelCopyName) => this.Request(() => { this.Set("classifierengine.copy", Join(modelName, modelCopyName)); this.ReadClassifierModels(); });

        public void CancelClassifierTraining() => this.Request(() => this.Set("classifierengine.cancel", 1));

        public void ReadDefaultClassifierModelSettings(ClassifierModelInformation settings) => this.Request(() => settings.ReadParameters(this.Connection(), true));

        public void RefreshClassifierModelListing() => this.Request(this.ReadClassifierModels);

        #endregion

        #region Object Finder Templates

        /// <summary>Trains a template; the callback gets the server's status code (negative on failure).</summary>
        public void TrainObjectFinderTemplate(string templateName, Action<int> trainingCompleted = null)
        {
            this.Request(() =>
            {
                // The status is passed on rather than thrown, so a failed training still reaches
                // the callback.
                int status = this.Connection().TrySetProperty("objectfinderengine.train", templateName);
                trainingCompleted?.Invoke(status);
            });
        }

        public void LoadObjectFinderTemplate(string templateName) => this.Request(() => this.Set("objectfinderengine.load", templateName));

        public void ShowObjectFinderTemplatePicture(string templateName)
        {
            // The camera is asked for after the Set, so it is the camera of the template just
            // loaded.
            this.Request(() => { this.Set("objectfinderengine.showpicture", templateName); this.ReadImage(this.TemplateCamera()); });
        }

        public void TakeObjectFinderTemplatePicture(string templateName)
        {
            this.Request(() => { this.Set("objectfinderengine.takepicture", templateName); this.ReadImage(this.TemplateCamera()); });
        }

        public void DeleteObjectFinderTemplate(string templateName) => this.Request(() => { this.Set("objectfinderengine.delete", templateName); this.ReadObjectFinderTemplates(); });

        public void SaveObjectFinderTemplate(string templateName) => this.Request(() => { this.Set("objectfinderengine.save", templateName); this.ReadObjectFinderTemplates(); });

        public void CopyObjectFinderTemplate(string templateName, string templateCopyName)
        {
            this.Request(() => { this.Set("objectfinderengine.copy", Join(templateName, templateCopyName)); this.ReadObjectFinderTemplates(); });
        }

        public void CancelObjectFinderTemplateTraining() => this.Request(() => this.Set("objectfinderengine.cancel", 1));

        public void ReadDefaultObjectFinderTemplateSettings(ObjectFinderTemplateInformation settings) => this.Request(() => settings.ReadParameters(this.Connection(), true));

        public void SetObjectFinderTemplateSettings(ObjectFinderTemplateInformation settings) => this.Request(() => settings.WriteParameters(this.Connection()));

        public void RefreshObjectFinderTemplates() => this.Request(this.ReadObjectFinderTemplates);

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns before the work is done; results come back through events and callbacks.
        /// </summary>
        private void Request(Action action) => this.executor.BeginInvoke(action);

        private ClientConnectionRemote Connection()
        {
            // Locked so a Disconnect on another thread is seen; a disconnected service throws here
            // and the request ends through ErrorDetected.
            lock (this.connectionLock)
            {
                return this.connection ?? throw new InvalidOperationException("Not connected to the vision server");
            }
        }

        private T Get<T>(string name, string arguments = null)
        {
            var client = this.Connection();
            // Null means no arguments and uses the overload without them; GetList sends ""
            // instead.
            return arguments == null ? client.GetProperty<T>(name) : client.GetProperty<T>(name, arguments);
        }

        private string[] GetList(string name, string arguments = "")
        {
            return this.Connection().GetPropertyList<string>(name, arguments);
        }

        private void Set<T>(string name, T value) => this.Connection().SetProperty(name, value);

        /// <summary>Reads the project listing, the active project and its tools and processes.</summary>
        private void ReadProjectState()
        {
            // Tools are read before processes, because processes look their tools up by name among
            // them.
            this.AvailableProjects = this.GetList("system.projects");
            this.ActiveProjectName = this.Get<string>("system.activeproject");
            this.IsActiveProjectModified = this.Get<int>("system.modified") != 0;

            var tools = new List<VisionToolInstance>();
            foreach (string name in this.GetList("system.tools"))
            {
                string type = this.Get<string>(name + ".type");
                var properties = this.GetList(name + ".properties").Select(p => new VisionToolInstanceProperty(
                    this.languageService, this.logService, type, p, this.Get<string>(name + "." + p), this.Get<string>(name + "." + p + ".info"),
                    this.CreateHandler(p, name))).ToArray();
                var tool = new VisionToolInstance(this.languageService, this.logService, name, type, this.Get<int>(name + ".cameranumber"), properties);
                // A value set through the property's typed views (the Tool Properties window binds them) is sent to the server.
                foreach (VisionToolInstanceProperty property in properties)
                    property.PropertyChanged += (sender, e) => this.UpdateProperty(tool, property);
                tools.Add(tool);
            }
            // Each read builds new tool instances; references to earlier ones are not updated.
            this.VisionToolInstances = tools.ToArray();

            var processes = new List<VisionProcess>();
            foreach (string name in this.GetList("system.processes"))
            {
                var process = new VisionProcess(name);
                // Names with no matching tool are dropped and the index counts only those kept: "a
                // x b" with x unknown gives a at 0 and b at 1.
                process.VisionTools = this.GetList(name + ".tools")
                    .Select(t => tools.FirstOrDefault(i => i.InstanceName == t)).Where(t => t != null)
                    .Select((t, i) => new VisionProcessTool(process, t, i)).ToArray();
                processes.Add(process);
            }
            this.VisionProcesses = processes.ToArray();
            // Models and templates are read again with every project state read.
            this.ReadClassifierModels();
            this.ReadObjectFinderTemplates();
        }

        /// <summary>Each camera entry is "number|name|width|height|mm per pixel x|mm per pixel y[|alias]".</summary>
        private void ReadCameras()
        {
            // The seventh field is optional: "1|Cam|640|480|0.1|0.1" gives an empty alias.
            this.Cameras = this.GetList("system.cameras").Select(c => c.Split('|'))
                .Select(f => new RemoteCamera(Int(f[0]), f[1], Int(f[2]), Int(f[3]), Dbl(f[4]), Dbl(f[5])) { Alias = f.Length > 6 ? f[6] : string.Empty }).ToArray();
        }

        private void ReadLicenses()
        {
            this.Licenses = new LicenseInformation(this.GetList("system.licenses"), this.Get<string>("system.licensenetwork"));
        }

        private void ReadClassifierModels()
        {
            ClassifierModelInformation[] models = this.GetList("classifierengine.models").Select(m => new ClassifierModelInformation(m)).ToArray();
            foreach (ClassifierModelInformation model in models)
                model.ReadParameters(this.Connection(), false);
            this.ClassifierModels = models;
        }

        private void ReadObjectFinderTemplates()
        {
            ObjectFinderTemplateInformation[] templates = this.GetList("objectfinderengine.templates").Select(t => new ObjectFinderTemplateInformation(t)).ToArray();
            foreach (ObjectFinderTemplateInformation template in templates)
                template.ReadParameters(this.Connection(), false);
            this.ObjectFinderTemplates = templates;
        }

        /// <summary>The image is sent base64 encoded.</summary>
        private void ReadImage(int cameraNumber)
        {
            RemoteCamera camera = this.Cameras.FirstOrDefault(c => c.CameraNumber == cameraNumber);
            // An unknown camera number reads no image and raises nothing.
            if (camera == null)
                return;
            // The number goes in invariant culture; text that is not valid base64 throws
            // FormatException.
            camera.CameraImage = Convert.FromBase64String(this.Get<string>("camera.image", cameraNumber.ToString(CultureInfo.InvariantCulture)));
            this.ImageUpdated?.Invoke(this, new ImageUpdatedArguments(camera));
        }

        /// <summary>The camera of the template the engine holds: its picture commands load the named template.</summary>
        private int TemplateCamera()
        {
            return this.Get<int>("objectfinderengine.cameranumber");
        }

        private void RunAndReport(string runName, string toolName)
        {
            this.Connection().Run(runName);
            // A tool that is not listed falls back to camera 0.
            this.ReadImage(this.VisionToolInstances.FirstOrDefault(t => t.InstanceName == toolName)?.CameraNumber ?? 0);
            this.ReportResults(toolName, toolName);
        }

        /// <summary>Reads the images of a process's cameras and the results of each of its tools.</summary>
        private void ReadProcess(string processName)
        {
            VisionProcessTool[] tools = this.VisionProcesses.FirstOrDefault(p => p.ProcessName == processName)?.VisionTools ?? new VisionProcessTool[0];
            // Distinct so a camera shared by several tools is read once.
            foreach (int cameraNumber in tools.Select(t => t.VisionTool.CameraNumber).Distinct())
                this.ReadImage(cameraNumber);
            foreach (VisionProcessTool tool in tools)
                this.ReportResults(tool.VisionTool.InstanceName, processName + "." + tool.VisionTool.InstanceName);
        }

        /// <summary>
        /// Reads now and again every <see cref="LiveReadInterval"/> ms, each read a request of its own so other
        /// requests go between them, until live video stops or another live run starts.
        /// </summary>
        private void ReadLive(int run, Action read)
        {
            // Stops when live is off or a newer live run has started.
            if (!this.IsLive || run != this.liveRun)
                return;
            read();
            // The delay starts after the read, so the period is the read time plus 40 ms; the next
            // read waits behind requests already queued.
            Task.Delay(LiveReadInterval).ContinueWith(t => this.Request(() => this.ReadLive(run, read)));
        }

        /// <summary>Stores a tool's results and raises <see cref="ResultsDetected"/>.</summary>
        private void ReportResults(string toolName, string resultName)
        {
            // A negative result ends quietly: no exception, no ResultsDetected, and the tool keeps
            // its earlier results.
            if (this.Connection().GetAllResults(resultName, out PvResults[] results) < 0)
                return;
            VisionExecutionResult[] converted = results.Select(r => new VisionExecutionResult(r)).ToArray();
            VisionToolInstance tool = this.VisionToolInstances.FirstOrDefault(t => t.InstanceName == toolName);
            if (tool != null)
                tool.Results = converted;
            this.ResultsDetected?.Invoke(this, new ResultsDetectedArguments(toolName, converted));
        }

        /// <summary>Properties that name another tool, a classifier model or a template offer those names.</summary>
        private CustomPropertyHandler CreateHandler(string propertyName, string toolName)
        {
            // Matched in lower case: "RelativeToTool" gets the relative tool handler,
            // "TemplateName" the template handler, "ModelName" the classifier handler; the
            // relativeto check comes first.
            string name = propertyName.ToLowerInvariant();
            if (name.StartsWith("relativeto"))
                return new RelativeToolNameHandler(this.languageService, this, toolName);
            if (name.StartsWith("template") && name.EndsWith("name"))
                return new ObjectFinderTemplateNameHandler(this.languageService, this, toolName);
            if (name.StartsWith("classifiermodel") || name == "modelname")
                return new ClassifierModelNameHandler(this.languageService, this, toolName);
            // Null means the property has no name list.
            return null;
        }

        private void OnErrorDetected(Exception ex)
        {
            this.logSource.Log(ex, nameof(VisionEngineClientService));
            this.ErrorDetected?.Invoke(ex);
        }

        /// <summary>
        /// Invariant culture keeps a decimal point regardless of the machine culture: 1.5 becomes
        /// "1.5".
        /// </summary>
        private static string Join(params object[] values) => string.Join(" ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));

        /// <summary>
        /// Bad text throws FormatException inside the request and is reported through
        /// ErrorDetected.
        /// </summary>
        private static int Int(string text) => int.Parse(text, CultureInfo.InvariantCulture);

        private static double Dbl(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        #endregion
    }
}
