// Stand-in for the robot controller: loaded projects, their threads, breakpoints and globals.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DeviceStandIn.Controller
{
	public sealed partial class ControllerState
	{
		private const string ProcessName = "Main";

		/// <summary>A project thread, named after its project; it stays listed, idle, once stopped.</summary>
		private sealed class ThreadEntry
		{
			public string Name;
			public string State = "idle";
			public string Project;
			public string File;
			public int Line = 1;
		}

		private sealed class BreakEntry
		{
			public int Number;
			public string Project;
			public string File;
			public int Line;
			public int Hits;
		}

		#region Projects

		/// <summary>"Load /flash/projects/memory/Name": the project folder must exist under the controller's folder.</summary>
		public ControllerReply Load(string path)
		{
			lock (lockObject)
			{
				string trimmed = path.Trim().TrimEnd('/');
				string local = LocalPath(trimmed);
				if (trimmed.Length == 0 || !Directory.Exists(local))
					return Error(UnknownProject, "Project folder not found", string.Empty);
				projects[Path.GetFileName(trimmed)] = trimmed;
				return ControllerReply.Success();
			}
		}

		public ControllerReply Unload(string name)
		{
			lock (lockObject)
			{
				string project = ProjectName(name.Trim());
				if (project == null)
					return Error(UnknownProject, "Project not loaded", string.Empty);
				foreach (ThreadEntry thread in ProjectThreads(project).ToArray())
				{
					StopThread(thread);
					threads.Remove(thread);
				}
				projects.Remove(project);
				return ControllerReply.Success();
			}
		}

		/// <summary>Compiling checks that the project is loaded and holds a source file.</summary>
		public ControllerReply Compile(string name)
		{
			lock (lockObject)
			{
				string project = ProjectName(name.Trim());
				if (project == null)
					return Error(UnknownProject, "Project not loaded", string.Empty);
				if (EntryFile(project) == null)
					return Error(UnknownProject, "Project has no source file", string.Empty);
				return ControllerReply.Success();
			}
		}

		private string ProjectName(string name) => projects.Keys.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));

		private string EntryFile(string project)
		{
			string local = LocalPath(projects[project]);
			string[] files = Directory.Exists(local) ? Directory.GetFiles(local, "*.gpl").Select(Path.GetFileName).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray() : new string[0];
			return files.FirstOrDefault(f => string.Equals(f, "Main.gpl", StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault();
		}

		private string LocalPath(string controllerPath) => Path.Combine(Folder, controllerPath.Replace('\\', '/').TrimStart('/'));

		#endregion

		#region Threads

		/// <summary>"Start Name -event -break ...": the project's thread runs (or waits at its first line with -break).</summary>
		public ControllerReply Start(string arguments)
		{
			lock (lockObject)
			{
				string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string project = parts.Length > 0 ? ProjectName(parts[0]) : null;
				if (project == null)
					return Error(UnknownProject, "Project not loaded", string.Empty);
				string file = EntryFile(project);
				if (file == null)
					return Error(UnknownProject, "Project has no source file", string.Empty);

				ThreadEntry thread = threads.FirstOrDefault(t => string.Equals(t.Name, project, StringComparison.OrdinalIgnoreCase));
				if (thread == null)
				{
					thread = new ThreadEntry { Name = project, Project = project };
					threads.Add(thread);
				}
				thread.File = file;
				thread.Line = 1;
				thread.State = parts.Contains("-break") ? "paused" : "running";
				OutputWritten?.Invoke(thread.Name, "Thread " + thread.Name + " started\r\n");
				return ControllerReply.Success();
			}
		}

		/// <summary>"Stop Name" or "Stop -a".</summary>
		public ControllerReply Stop(string name)
		{
			lock (lockObject)
			{
				if (name.Trim() == "-a")
				{
					foreach (ThreadEntry each in threads)
						StopThread(each);
					return ControllerReply.Success();
				}
				ThreadEntry thread = Thread(name);
				if (thread == null)
					return Error(UnknownThread, "Thread not found", name.Trim());
				StopThread(thread);
				return ControllerReply.Success();
			}
		}

		private void StopThread(ThreadEntry thread)
		{
			if (thread.State == "idle")
				return;
			thread.State = "idle";
			OutputWritten?.Invoke(thread.Name, "Thread " + thread.Name + " stopped\r\n");
		}

		/// <summary>Break, Continue and Step ("Step Name -over ...") on a thread that has not stopped.</summary>
		public ControllerReply Debug(string command, string arguments)
		{
			lock (lockObject)
			{
				string name = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;
				ThreadEntry thread = Thread(name);
				if (thread == null || thread.State == "idle")
					return Error(UnknownThread, "Thread not running", name);
				switch (command)
				{
					case "break":
						thread.State = "paused";
						break;
					case "continue":
						thread.State = "running";
						break;
					case "step":
						if (thread.State != "paused")
							return Error(UnknownThread, "Thread not paused", name);
						thread.Line++;
						break;
				}
				return ControllerReply.Success();
			}
		}

		/// <summary>"Set Thread Name -line n -trace".</summary>
		public ControllerReply SetThread(string arguments)
		{
			lock (lockObject)
			{
				string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				ThreadEntry thread = parts.Length > 0 ? Thread(parts[0]) : null;
				if (thread == null)
					return Error(UnknownThread, "Thread not found", parts.FirstOrDefault());
				int lineSwitch = Array.IndexOf(parts, "-line");
				if (lineSwitch >= 0 && lineSwitch + 1 < parts.Length && int.TryParse(parts[lineSwitch + 1], out int line))
					thread.Line = line;
				return ControllerReply.Success();
			}
		}

		/// <summary>
		/// "Show Thread -web" lists every thread as "name|state|code|text|project|process|line|file|line";
		/// "Show Thread Name" gives one thread with comma-separated fields.
		/// </summary>
		public ControllerReply ShowThread(string arguments)
		{
			lock (lockObject)
			{
				string name = arguments.Trim();
				if (name == "-web")
					return ControllerReply.Success(string.Join("\r\n", threads.Select(t => string.Join("|", ThreadFields(t)))));
				if (name.Length == 0)
					return ControllerReply.Success(string.Join(",", threads.SelectMany(t => new[] { t.Name, t.State })));
				ThreadEntry thread = Thread(name);
				if (thread == null)
					return Error(UnknownThread, "Thread not found", name);
				return ControllerReply.Success(string.Join(",", ThreadFields(thread)));
			}
		}

		private static string[] ThreadFields(ThreadEntry t)
		{
			string status = t.State == "idle" ? "Stopped" : t.State == "paused" ? "Paused" : "Running";
			return new[] { t.Name, t.State, "0", "\"" + status + "\"", t.Project, ProcessName, Number(t.Line), t.File, Number(t.Line) };
		}

		/// <summary>"Show Stack Name[n]": the one frame of a thread that has not stopped.</summary>
		public ControllerReply ShowStack(string arguments)
		{
			lock (lockObject)
			{
				string name = arguments.Trim();
				int bracket = name.IndexOf('[');
				if (bracket >= 0)
					name = name.Substring(0, bracket);
				ThreadEntry thread = Thread(name);
				if (thread == null || thread.State == "idle")
					return Error(UnknownThread, "Thread not running", name);
				return ControllerReply.Success(string.Join(",", "0", thread.Project, ProcessName, Number(thread.Line), thread.File, Number(thread.Line), "0"));
			}
		}

		private ThreadEntry Thread(string name) => threads.FirstOrDefault(t => string.Equals(t.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));

		private System.Collections.Generic.IEnumerable<ThreadEntry> ProjectThreads(string project) => threads.Where(t => string.Equals(t.Project, project, StringComparison.OrdinalIgnoreCase));

		private static string Number(int value) => value.ToString(CultureInfo.InvariantCulture);

		#endregion

		#region Breakpoints

		private static readonly Regex BreakArguments = new Regex("^(\\S+)\\s*(?:\"([^\"]*)\")?\\s*(-?\\d+)?\\s*$");

		/// <summary>"Set Break Project \"File\"Line".</summary>
		public ControllerReply SetBreak(string arguments)
		{
			lock (lockObject)
			{
				Match match = BreakArguments.Match(arguments.Trim());
				if (!match.Success || !match.Groups[2].Success || !match.Groups[3].Success)
					return Error(InvalidArgument, "Invalid breakpoint", string.Empty);
				string project = ProjectName(match.Groups[1].Value);
				if (project == null)
					return Error(UnknownProject, "Project not loaded", string.Empty);
				string file = match.Groups[2].Value;
				int line = int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
				if (!breakpoints.Any(b => b.Project == project && string.Equals(b.File, file, StringComparison.OrdinalIgnoreCase) && b.Line == line))
					breakpoints.Add(new BreakEntry { Number = nextBreakNumber++, Project = project, File = file, Line = line });
				return ControllerReply.Success();
			}
		}

		/// <summary>"Set Nobreak Project [\"File\"][Line]" clears the breakpoints that match what is given.</summary>
		public ControllerReply ClearBreak(string arguments)
		{
			lock (lockObject)
			{
				Match match = BreakArguments.Match(arguments.Trim());
				if (!match.Success)
					return Error(InvalidArgument, "Invalid breakpoint", string.Empty);
				breakpoints.RemoveAll(b => string.Equals(b.Project, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
					&& (!match.Groups[2].Success || string.Equals(b.File, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
					&& (!match.Groups[3].Success || b.Line == int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture)));
				return ControllerReply.Success();
			}
		}

		/// <summary>"Show Break": "number,project,process,line,file,line,hits" per breakpoint.</summary>
		public ControllerReply ShowBreak()
		{
			lock (lockObject)
			{
				return ControllerReply.Success(string.Join("\r\n", breakpoints.Select(b =>
					string.Join(",", Number(b.Number), b.Project, ProcessName, Number(b.Line), b.File, Number(b.Line), Number(b.Hits)))));
			}
		}

		#endregion

		#region Globals

		/// <summary>"Set Global Name Project" followed by the value up to character 26.</summary>
		public ControllerReply SetGlobal(string arguments, string value)
		{
			lock (lockObject)
			{
				string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2 || ProjectName(parts[1]) == null)
					return Error(UnknownProject, "Project not loaded", string.Empty);
				globals[parts[1] + "." + parts[0]] = value;
				return ControllerReply.Success();
			}
		}

		public ControllerReply ShowGlobal(string arguments)
		{
			lock (lockObject)
			{
				string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2 || !globals.TryGetValue(parts[1] + "." + parts[0], out string value))
					return Error(UnknownVariable, "Undefined variable", string.Empty);
				return ControllerReply.Success(value);
			}
		}

		/// <summary>"Show Variable Thread frame Name": a global of the thread's project, seen from its one stack frame.</summary>
		public ControllerReply ShowVariable(string arguments)
		{
			lock (lockObject)
			{
				string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				ThreadEntry thread = parts.Length == 3 ? Thread(parts[0]) : null;
				if (thread == null || thread.State == "idle")
					return Error(UnknownThread, "Thread not running", parts.FirstOrDefault());
				if (parts[1] != "0")
					return Error(InvalidArgument, "Invalid stack frame", thread.Name);
				if (!globals.TryGetValue(thread.Project + "." + parts[2], out string value))
					return Error(UnknownVariable, "Undefined variable", thread.Name);
				return ControllerReply.Success(value);
			}
		}

		#endregion
	}
}
