// Stand-in for the vision server: hosts 002's VisionServerRemote on 127.0.0.2:1450 and answers its events from its cameras, project, projects folder and engines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Communication.Protocols.PVRemote.Server;
using Ralvenia.Common.Core.Logging;

namespace DeviceStandIn.Vision
{
	public sealed class VisionServer : IDisposable
	{
		/// <summary>The vision server's own loopback address, so that its FTP can listen on port 21 beside the controller's.</summary>
		public static readonly IPAddress Address = IPAddress.Parse("127.0.0.2");

		public const string Version = "1.0.0";

		private readonly object stateLock = new object();
		private readonly string projectsFolder;
		private readonly List<VisionCamera> cameras = new List<VisionCamera> { new VisionCamera(1), new VisionCamera(2) };
		private readonly Dictionary<string, string> display = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private VisionServerRemote remote;
		private VisionFtpServer ftp;
		private VisionProject project = new VisionProject();
		private readonly VisionEngineStore classifier;
		private readonly VisionEngineStore objectFinder;
		private int liveCamera = -1;
		private string continuousProcess = string.Empty;

		public string Folder { get; }

		private VisionServer(string folder)
		{
			Folder = folder;
			this.projectsFolder = Path.Combine(folder, "Project Data");
			Directory.CreateDirectory(this.projectsFolder);
			Directory.CreateDirectory(Path.Combine(folder, "Calibrations"));
			this.classifier = new VisionEngineStore(Path.Combine(folder, "Cache", "Classifier"), ".xml", new Dictionary<string, string>
			{
				["cameranumber"] = "1", ["roi_x"] = "32", ["roi_y"] = "24", ["roi_height"] = "12", ["roi_width"] = "16",
				["image_scale_percent"] = "5", ["contextpercent"] = "5", ["usecolor"] = "0", ["usepca"] = "1", ["usesift"] = "1",
			});
			this.objectFinder = new VisionEngineStore(Path.Combine(folder, "Cache", "Finder"), ".template", new Dictionary<string, string>
			{
				["cameranumber"] = "1", ["useoffset"] = "0", ["offset"] = "0 0 0 0 0 0", ["origin"] = "0 0 0 0 0 0",
			});
		}

		public static VisionServer Start(string folder)
		{
			var server = new VisionServer(folder);
			var logService = new LogService();
			server.remote = new VisionServerRemote(logService, 0);
			server.remote.ProcessRun += server.OnRun;
			server.remote.ProcessGetResults += server.OnGetResults;
			server.remote.ProcessGetAllResults += server.OnGetAllResults;
			server.remote.ProcessGetNumResults += server.OnGetNumResults;
			server.remote.RemoteLoadCommand += server.OnLoad;
			server.remote.RemoteSetCommand += server.OnSet;
			server.remote.PropertyQuery += server.OnProperty;
			// The remote protocol server listens on loopback; the stand-in moves it to its own address.
			server.remote.pvComm.StopServer();
			server.remote.pvComm = new ServerClassRemote(logService, Address, server.remote.pvPort);
			server.ftp = VisionFtpServer.Start(Address, folder);
			return server;
		}

		public void Dispose()
		{
			this.ftp?.Dispose();
			this.remote?.Dispose(true);
		}

		#region Runs and results

		private void OnRun(string name, ref PvResults results)
		{
			lock (this.stateLock)
			{
				VisionTool[] tools = ToolsOf(name);
				if (tools == null)
				{
					results.Status = (int)ErrorCodes.UnknownProcessName;
					return;
				}
				foreach (VisionTool tool in tools)
					Run(tool);
				results.Index = tools.Length > 0 ? tools.Last().Results.Length : 0;
			}
		}

		private void OnGetAllResults(string name, ref PvResults[] results)
		{
			lock (this.stateLock)
			{
				results = ResultsOf(name) ?? throw new InvalidOperationException(ErrorCodes.UnknownProcessName.ToString());
			}
		}

		private void OnGetResults(string name, int index, PvLocation location, ref PvResults results)
		{
			lock (this.stateLock)
			{
				PvResults[] all = ResultsOf(name);
				if (all == null)
					results.Status = (int)ErrorCodes.UnknownProcessName;
				else if (index < 0 || index >= all.Length)
					results.Status = (int)ErrorCodes.IndexOutOfRange;
				else
					results = all[index];
			}
		}

		private void OnGetNumResults(string name, ref PvResults results)
		{
			lock (this.stateLock)
			{
				PvResults[] all = ResultsOf(name);
				if (all == null)
					results.Status = (int)ErrorCodes.UnknownProcessName;
				else
					results.Index = all.Length;
			}
		}

		/// <summary>A process's tools in run order, or the one tool of that name; null for neither.</summary>
		private VisionTool[] ToolsOf(string name)
		{
			VisionProcessState process = this.project.FindProcess(name);
			if (process != null)
				return process.Tools.Select(this.project.FindTool).Where(t => t != null).ToArray();
			VisionTool tool = this.project.FindTool(name);
			return tool == null ? null : new[] { tool };
		}

		/// <summary>The results of "process.tool", of a tool, or of a process's last tool.</summary>
		private PvResults[] ResultsOf(string name)
		{
			int dot = name.IndexOf('.');
			if (dot >= 0)
				return this.project.FindProcess(name.Substring(0, dot)) == null ? null : this.project.FindTool(name.Substring(dot + 1))?.Results;
			VisionTool[] tools = ToolsOf(name);
			return tools == null ? null : tools.Length == 0 ? new PvResults[0] : tools.Last().Results;
		}

		/// <summary>
		/// An acquisition tool takes an image at its brightness; a locating tool finds one object at
		/// its region when its camera holds an image (a finder also needs its template trained); a
		/// fiducial locator gives the number of its marker (its markernumber setting) as the first data value.
		/// </summary>
		private void Run(VisionTool tool)
		{
			VisionCamera camera = Camera(tool.Camera);
			if (tool.Type == "Acquire")
				camera?.Acquire((int)tool.Number("brightness"));
			bool found = !VisionToolTypes.NonLocating.Contains(tool.Type) && camera?.Pixels != null
				&& (tool.Type != "Finder" || this.objectFinder.Exists(tool.Properties["template1name"]));
			tool.Results = found
				? new[] { new PvResults { ObjectID = 1, Xpos = (float)tool.Number("xpos"), Ypos = (float)tool.Number("ypos"), Roll = (float)tool.Number("angle"),
					Info = tool.Type == "FiducialLocator" ? new[] { (float)tool.Number("markernumber") } : null } }
				: new PvResults[0];
		}

		private VisionCamera Camera(int number) => this.cameras.FirstOrDefault(c => c.Number == number);

		#endregion

		#region Load and display commands

		/// <summary>"load project name" makes a stored project the active one; "load importproject path" stores a project file as a project.</summary>
		private void OnLoad(string command, ref string[] data, ref int status)
		{
			lock (this.stateLock)
			{
				string name = data == null ? string.Empty : string.Join(" ", data);
				switch (command.ToLowerInvariant())
				{
					case "project":
						string file = ProjectFile(name);
						if (file == null || !File.Exists(file))
						{
							status = (int)ErrorCodes.InvalidProjectName;
							return;
						}
						this.project = VisionProject.Load(file);
						break;
					case "importproject":
						if (!File.Exists(name))
						{
							status = (int)ErrorCodes.InvalidProjectName;
							return;
						}
						string imported = ProjectFile(Path.GetFileNameWithoutExtension(name));
						Directory.CreateDirectory(Path.GetDirectoryName(imported));
						File.Copy(name, imported, true);
						break;
					default:
						status = (int)ErrorCodes.UnknownCommand;
						break;
				}
			}
		}

		/// <summary>Window settings of the server's display (position, topmost, displaymode, zoom, layout) are kept as sent.</summary>
		private void OnSet(string command, ref string[] data, ref int status)
		{
			lock (this.stateLock)
			{
				this.display[command] = string.Join(" ", data ?? new string[0]);
			}
		}

		private string ProjectFile(string name)
		{
			if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return null;
			return Path.Combine(this.projectsFolder, name, name + ".txt");
		}

		#endregion

		#region Properties

		private void OnProperty(PropertyAccess access, string name, ref string value, ref int status)
		{
			lock (this.stateLock)
			{
				bool set = access == PropertyAccess.SetValue;
				int dot = name.IndexOf('.');
				string owner = dot < 0 ? name : name.Substring(0, dot);
				string member = dot < 0 ? string.Empty : name.Substring(dot + 1);
				ErrorCodes code;
				switch (owner)
				{
					case "system": code = SystemProperty(set, member, ref value); break;
					case "camera": code = CameraProperty(set, member, ref value); break;
					case "classifierengine": code = EngineProperty(this.classifier, set, member, ref value); break;
					case "objectfinderengine": code = EngineProperty(this.objectFinder, set, member, ref value); break;
					default: code = ProjectProperty(set, owner, member, ref value); break;
				}
				status = (int)code;
			}
		}

		private ErrorCodes SystemProperty(bool set, string member, ref string value)
		{
			string[] args = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (!set)
			{
				switch (member)
				{
					case "version": value = Version; break;
					case "tooltypes": value = string.Join(" ", VisionToolTypes.Types.Keys); break;
					case "cameras": value = string.Join(" ", this.cameras.Select(c => c.Entry)); break;
					case "scancameras": value = string.Join(" ", this.cameras.Select(c => c.ScanEntry)); break;
					// No licence is installed on the stand-in.
					case "licenses": value = string.Empty; break;
					case "licensenetwork": value = string.Empty; break;
					// It computes no robot to camera calibration, so it offers no calibration method.
					case "calibrationmethods": value = "0"; break;
					case "projects": value = string.Join(" ", Directory.GetDirectories(this.projectsFolder).Select(Path.GetFileName).Where(n => File.Exists(ProjectFile(n))).OrderBy(n => n)); break;
					case "activeproject": value = this.project.Name; break;
					case "modified": value = this.project.Modified ? "1" : "0"; break;
					case "tools": value = string.Join(" ", this.project.Tools.Select(t => t.Name)); break;
					case "processes": value = string.Join(" ", this.project.Processes.Select(p => p.Name)); break;
					case "live": value = this.liveCamera.ToString(VisionProject.Invariant); break;
					case "continuous": value = this.continuousProcess; break;
					default: return ErrorCodes.PropertyNotFound;
				}
				return ErrorCodes.Success;
			}

			switch (member)
			{
				case "live":
					if (!int.TryParse(value, out int camera) || camera >= 0 && Camera(camera) == null)
						return ErrorCodes.InvalidCameraConfiguration;
					this.liveCamera = camera;
					if (camera < 0)
						this.continuousProcess = string.Empty;
					return ErrorCodes.Success;
				case "continuous":
					if (ToolsOf(value) == null)
						return ErrorCodes.UnknownProcessName;
					this.continuousProcess = value;
					return ErrorCodes.Success;
				case "saveproject":
					string file = ProjectFile(value);
					if (file == null)
						return ErrorCodes.InvalidProjectName;
					this.project.Name = value;
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					this.project.Save(file);
					this.project.Modified = false;
					return ErrorCodes.Success;
				case "deleteproject":
					file = ProjectFile(value);
					if (file == null || !File.Exists(file))
						return ErrorCodes.InvalidProjectName;
					Directory.Delete(Path.GetDirectoryName(file), true);
					return ErrorCodes.Success;
				case "clearproject":
					this.project = new VisionProject();
					return ErrorCodes.Success;
				case "createtool":
					if (args.Length != 3 || !VisionToolTypes.Types.ContainsKey(args[0]) || !int.TryParse(args[1], out camera))
						return ErrorCodes.InvalidArguments;
					return AddTool(new VisionTool(args[2], args[0], camera));
				case "copytool":
					VisionTool source = args.Length == 2 ? this.project.FindTool(args[0]) : null;
					if (source == null)
						return ErrorCodes.UnknownTool;
					var copy = new VisionTool(args[1], source.Type, source.Camera);
					foreach (var property in source.Properties)
						copy.Properties[property.Key] = property.Value;
					return AddTool(copy);
				case "deletetool":
					VisionTool tool = this.project.FindTool(value);
					if (tool == null)
						return ErrorCodes.UnknownTool;
					this.project.Tools.Remove(tool);
					foreach (VisionProcessState process in this.project.Processes)
						process.Tools.RemoveAll(t => string.Equals(t, tool.Name, StringComparison.OrdinalIgnoreCase));
					this.project.Modified = true;
					return ErrorCodes.Success;
				case "createprocess":
					if (!ValidName(value))
						return ErrorCodes.InvalidToolName;
					if (ToolsOf(value) != null)
						return ErrorCodes.DuplicateToolName;
					this.project.Processes.Add(new VisionProcessState(value));
					this.project.Modified = true;
					return ErrorCodes.Success;
				case "copyprocess":
					VisionProcessState original = args.Length == 2 ? this.project.FindProcess(args[0]) : null;
					if (original == null)
						return ErrorCodes.UnknownProcessName;
					if (!ValidName(args[1]))
						return ErrorCodes.InvalidToolName;
					if (ToolsOf(args[1]) != null)
						return ErrorCodes.DuplicateToolName;
					var processCopy = new VisionProcessState(args[1]);
					processCopy.Tools.AddRange(original.Tools);
					this.project.Processes.Add(processCopy);
					this.project.Modified = true;
					return ErrorCodes.Success;
				case "deleteprocess":
					VisionProcessState deleted = this.project.FindProcess(value);
					if (deleted == null)
						return ErrorCodes.UnknownProcessName;
					this.project.Processes.Remove(deleted);
					this.project.Modified = true;
					return ErrorCodes.Success;
				// The stand-in accepts no licence.
				case "installlicense":
				case "licensenetwork":
					return ErrorCodes.InvalidLicense;
				default:
					return ErrorCodes.PropertyNotFound;
			}
		}

		private ErrorCodes AddTool(VisionTool tool)
		{
			if (!ValidName(tool.Name))
				return ErrorCodes.InvalidToolName;
			if (ToolsOf(tool.Name) != null)
				return ErrorCodes.DuplicateToolName;
			if (Camera(tool.Camera) == null)
				return ErrorCodes.InvalidCameraConfiguration;
			this.project.Tools.Add(tool);
			this.project.Modified = true;
			return ErrorCodes.Success;
		}

		private static bool ValidName(string name) => name.Length > 0 && name.All(c => char.IsLetterOrDigit(c) || c == '_');

		/// <summary>A model or template name; the one being edited is "@Edit".</summary>
		private static bool ValidEngineName(string name) => ValidName(name.StartsWith('@') ? name.Substring(1) : name);

		private ErrorCodes CameraProperty(bool set, string member, ref string value)
		{
			string[] args = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			VisionCamera camera = args.Length > 0 && int.TryParse(args[0], out int number) ? Camera(number) : null;
			switch (member)
			{
				case "acquire" when set:
					if (camera == null)
						return ErrorCodes.InvalidCameraConfiguration;
					VisionTool acquire = this.project.Tools.FirstOrDefault(t => t.Type == "Acquire" && t.Camera == camera.Number);
					camera.Acquire(acquire == null ? 128 : (int)acquire.Number("brightness"));
					return ErrorCodes.Success;
				case "configure" when set:
					// name|alias|number|resolution index
					string[] fields = value.Split('|');
					camera = fields.Length == 4 && int.TryParse(fields[2], out number) ? Camera(number) : null;
					if (camera == null || !int.TryParse(fields[3], out int resolution) || resolution < 0 || resolution >= VisionCamera.Resolutions.Length)
						return ErrorCodes.InvalidCameraConfiguration;
					camera.Alias = fields[1];
					if (camera.ResolutionIndex != resolution)
						camera.Pixels = null;
					camera.ResolutionIndex = resolution;
					return ErrorCodes.Success;
				case "threshold" when set:
				case "edgethreshold" when set:
					if (camera?.Pixels == null)
						return ErrorCodes.AcquireFailed;
					if (args.Length < 2 || !int.TryParse(args[1], out int threshold))
						return ErrorCodes.InvalidArguments;
					bool invert = member == "threshold" && args.Length > 2 && args[2] == "1";
					// A uniform image has no edges, so edge thresholding shows black.
					camera.Display = member == "edgethreshold" ? p => (byte)0 : p => (byte)((p >= threshold) != invert ? 255 : 0);
					return ErrorCodes.Success;
				case "cancelautosettings" when set:
					return ErrorCodes.Success;
				case "image" when !set:
					if (camera == null)
						return ErrorCodes.InvalidCameraConfiguration;
					// While live each read takes a new image; while a process runs continuously each read runs it.
					if (camera.Number == this.liveCamera)
						CameraProperty(true, "acquire", ref value);
					else
						Array.ForEach(ToolsOf(this.continuousProcess) ?? new VisionTool[0], Run);
					value = Convert.ToBase64String(camera.Bitmap());
					return ErrorCodes.Success;
				case "autothreshold" when !set:
					if (camera?.Pixels == null)
						return ErrorCodes.AcquireFailed;
					// The image is uniform: its grey level is the threshold found.
					value = camera.Pixels[0].ToString(VisionProject.Invariant);
					return ErrorCodes.Success;
				case "autosettings" when !set:
					// camera, gain threshold, contrast threshold, acquisition tool: gives status, gain, exposure, brightness, contrast
					VisionTool tool = args.Length == 4 ? this.project.FindTool(args[3]) : null;
					if (tool == null || tool.Type != "Acquire")
						return ErrorCodes.Acquisition_AutoSet_NoFiducial;
					// The image is uniform, its grey level the brightness: the brightness found brings it to the gain
					// threshold; the contrast found is the contrast threshold as a percentage of the grey range.
					tool.Properties["brightness"] = Kept(tool.Definition("brightness"), args[1]);
					tool.Properties["contrast"] = Kept(tool.Definition("contrast"), (double.Parse(args[2], VisionProject.Invariant) * 100 / 255).ToString(VisionProject.Invariant));
					this.project.Modified = true;
					value = string.Join(" ", "0", tool.Properties["gain"], tool.Properties["exposure"], tool.Properties["brightness"], tool.Properties["contrast"]);
					return ErrorCodes.Success;
				default:
					return ErrorCodes.PropertyNotFound;
			}
		}

		private ErrorCodes EngineProperty(VisionEngineStore engine, bool set, string member, ref string value)
		{
			string[] args = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (!set)
			{
				switch (member)
				{
					case "models":
					case "templates":
						value = string.Join(" ", engine.Names);
						return ErrorCodes.Success;
					case "positivetrainingfolder":
					case "negativetrainingfolder":
						if (args.Length != 1)
							return ErrorCodes.InvalidArguments;
						value = "/" + Path.GetRelativePath(Folder, engine.Folder).Replace('\\', '/') + "/" + args[0] + "/" + (member.StartsWith("positive") ? "Positive" : "Negative");
						return ErrorCodes.Success;
					default:
						if (!engine.Current.TryGetValue(member, out string setting))
							return ErrorCodes.PropertyNotFound;
						value = setting;
						return ErrorCodes.Success;
				}
			}

			switch (member)
			{
				case "load":
					return engine.Load(value) ? ErrorCodes.Success : ErrorCodes.InvalidArguments;
				case "save":
					if (!ValidEngineName(value))
						return ErrorCodes.InvalidArguments;
					engine.Save(value);
					return ErrorCodes.Success;
				case "delete":
					// Deleting an entry that is not there leaves nothing to do.
					engine.Delete(value);
					return ErrorCodes.Success;
				case "copy":
					if (args.Length != 2 || !ValidEngineName(args[1]))
						return ErrorCodes.InvalidArguments;
					return engine.Copy(args[0], args[1]) ? ErrorCodes.Success : ErrorCodes.DuplicateModelName;
				case "cancel":
					return ErrorCodes.Success;
				case "train":
					// A template is trained from the image of its camera; its origin is the image centre.
					VisionCamera camera = Camera(int.Parse(engine.Current["cameranumber"], VisionProject.Invariant));
					if (camera?.Pixels == null)
						return ErrorCodes.ObjectFinder_InvalidTrainingImage;
					if (!ValidEngineName(value))
						return ErrorCodes.InvalidArguments;
					engine.Current["origin"] = string.Join(" ", (camera.Width * camera.MMPerPixel / 2).ToString(VisionProject.Invariant), (camera.Height * camera.MMPerPixel / 2).ToString(VisionProject.Invariant), "0 0 0 0");
					engine.Save(value);
					return ErrorCodes.Success;
				case "takepicture":
				case "showpicture":
					// A picture is taken for the settings being edited; showing one loads the named template.
					if (member == "showpicture" && !engine.Load(value))
						return ErrorCodes.InvalidArguments;
					camera = Camera(int.Parse(engine.Current["cameranumber"], VisionProject.Invariant));
					if (camera == null)
						return ErrorCodes.InvalidCameraConfiguration;
					string number = camera.Number.ToString(VisionProject.Invariant);
					return member == "takepicture" ? CameraProperty(true, "acquire", ref number) : ErrorCodes.Success;
				default:
					if (!engine.Current.ContainsKey(member))
						return ErrorCodes.PropertyNotFound;
					engine.Current[member] = value;
					return ErrorCodes.Success;
			}
		}

		/// <summary>Tool properties ("tool.property", "tool.property.info", "tool.type", "tool.properties", "tool.cameranumber", "tool.train") and a process's tools ("process.tools").</summary>
		private ErrorCodes ProjectProperty(bool set, string owner, string member, ref string value)
		{
			VisionProcessState process = this.project.FindProcess(owner);
			if (process != null)
			{
				if (member != "tools")
					return ErrorCodes.PropertyNotFound;
				if (!set)
				{
					value = string.Join(" ", process.Tools);
					return ErrorCodes.Success;
				}
				VisionTool[] tools = value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(this.project.FindTool).ToArray();
				if (tools.Any(t => t == null))
					return ErrorCodes.UnknownTool;
				process.Tools.Clear();
				process.Tools.AddRange(tools.Select(t => t.Name));
				this.project.Modified = true;
				return ErrorCodes.Success;
			}

			VisionTool tool = this.project.FindTool(owner);
			if (tool == null)
				return this.project.Tools.Count == 0 && this.project.Processes.Count == 0 ? ErrorCodes.NoProjectLoaded : ErrorCodes.UnknownTool;
			if (!set)
			{
				switch (member)
				{
					case "type": value = tool.Type; return ErrorCodes.Success;
					case "properties": value = string.Join(" ", tool.Properties.Keys); return ErrorCodes.Success;
					case "cameranumber": value = tool.Camera.ToString(VisionProject.Invariant); return ErrorCodes.Success;
				}
				bool info = member.EndsWith(".info");
				VisionPropertyDefinition definition = tool.Definition(info ? member.Substring(0, member.Length - 5) : member);
				if (definition == null)
					return ErrorCodes.PropertyNotFound;
				value = info ? definition.Info : tool.Properties[definition.Name];
				return ErrorCodes.Success;
			}

			switch (member)
			{
				case "cameranumber":
					if (!int.TryParse(value, out int camera) || Camera(camera) == null)
						return ErrorCodes.InvalidCameraConfiguration;
					tool.Camera = camera;
					break;
				case "train":
					// A colour window trains on the image of its camera.
					if (tool.Type != "PixelWindowColor")
						return ErrorCodes.InvalidArguments;
					if (Camera(tool.Camera)?.Pixels == null)
						return ErrorCodes.AcquireFailed;
					break;
				default:
					VisionPropertyDefinition definition = tool.Definition(member);
					if (definition == null)
						return ErrorCodes.PropertyNotFound;
					string kept = Kept(definition, value);
					if (kept == null)
						return ErrorCodes.InvalidArguments;
					tool.Properties[definition.Name] = kept;
					break;
			}
			this.project.Modified = true;
			return ErrorCodes.Success;
		}

		/// <summary>The value kept for a property: numbers limited to the type's range, choices checked; null when the value does not fit.</summary>
		private static string Kept(VisionPropertyDefinition definition, string value)
		{
			switch (definition.Type)
			{
				case "Int32":
				case "Double":
					if (!double.TryParse(value, System.Globalization.NumberStyles.Float, VisionProject.Invariant, out double number))
						return null;
					if (definition.Min.HasValue)
						number = Math.Max(definition.Min.Value, Math.Min(definition.Max.Value, number));
					return definition.Type == "Int32" ? ((int)Math.Round(number)).ToString(VisionProject.Invariant) : number.ToString(VisionProject.Invariant);
				case "Boolean":
					return bool.TryParse(value, out bool flag) ? flag.ToString() : null;
				default:
					return definition.EnumValues == null || definition.EnumValues.Contains(value) ? value : null;
			}
		}

		#endregion
	}
}
