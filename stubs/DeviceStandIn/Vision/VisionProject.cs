// Stand-in for the vision server: the active project (its tools, their properties and last results, its processes), kept in memory and saved as a text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;

namespace DeviceStandIn.Vision
{
	public sealed class VisionTool
	{
		public string Name { get; }
		public string Type { get; }
		public int Camera { get; set; }
		/// <summary>Property values in the order the type defines them.</summary>
		public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public PvResults[] Results { get; set; } = new PvResults[0];

		public VisionTool(string name, string type, int camera)
		{
			Name = name;
			Type = VisionToolTypes.Types.Keys.First(t => string.Equals(t, type, StringComparison.OrdinalIgnoreCase));
			Camera = camera;
			foreach (VisionPropertyDefinition definition in Definitions)
				Properties[definition.Name] = definition.Default;
		}

		public VisionPropertyDefinition[] Definitions => VisionToolTypes.Types[Type];

		public VisionPropertyDefinition Definition(string property) => Definitions.FirstOrDefault(d => string.Equals(d.Name, property, StringComparison.OrdinalIgnoreCase));

		public double Number(string property) => double.Parse(Properties[property], VisionProject.Invariant);
	}

	public sealed class VisionProcessState
	{
		public string Name { get; }
		public List<string> Tools { get; } = new List<string>();

		public VisionProcessState(string name)
		{
			Name = name;
		}
	}

	public sealed class VisionProject
	{
		public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		public string Name { get; set; } = string.Empty;
		public bool Modified { get; set; }
		public List<VisionTool> Tools { get; } = new List<VisionTool>();
		public List<VisionProcessState> Processes { get; } = new List<VisionProcessState>();

		public VisionTool FindTool(string name) => Tools.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

		public VisionProcessState FindProcess(string name) => Processes.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>One line per tool ("tool name type camera"), per property ("property tool name value") and per process ("process name tool..").</summary>
		public void Save(string path)
		{
			var lines = new List<string>();
			foreach (VisionTool tool in Tools)
			{
				lines.Add(string.Join(" ", "tool", tool.Name, tool.Type, tool.Camera.ToString(Invariant)));
				lines.AddRange(tool.Properties.Select(p => string.Join(" ", "property", tool.Name, p.Key, p.Value)));
			}
			lines.AddRange(Processes.Select(p => string.Join(" ", new[] { "process", p.Name }.Concat(p.Tools))));
			File.WriteAllLines(path, lines);
		}

		public static VisionProject Load(string path)
		{
			var project = new VisionProject { Name = Path.GetFileNameWithoutExtension(path) };
			foreach (string line in File.ReadAllLines(path))
			{
				string[] fields = line.Split(' ');
				switch (fields[0])
				{
					case "tool":
						project.Tools.Add(new VisionTool(fields[1], fields[2], int.Parse(fields[3], Invariant)));
						break;
					case "property":
						project.FindTool(fields[1]).Properties[fields[2]] = string.Join(" ", fields.Skip(3));
						break;
					case "process":
						var process = new VisionProcessState(fields[1]);
						process.Tools.AddRange(fields.Skip(2));
						project.Processes.Add(process);
						break;
				}
			}
			return project;
		}
	}
}
