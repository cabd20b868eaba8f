// Stand-in for the vision server: the classifier models or object finder templates, a folder each and beside it a settings file named after it, and the settings of the one loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DeviceStandIn.Vision
{
	public sealed class VisionEngineStore
	{
		private readonly Dictionary<string, string> defaults;
		private readonly string extension;

		public string Folder { get; }
		/// <summary>The settings of the loaded entry (the defaults until one is loaded).</summary>
		public Dictionary<string, string> Current { get; private set; }

		public VisionEngineStore(string folder, string extension, Dictionary<string, string> defaults)
		{
			Folder = folder;
			this.extension = extension;
			Directory.CreateDirectory(folder);
			this.defaults = defaults;
			Current = new Dictionary<string, string>(defaults, StringComparer.OrdinalIgnoreCase);
		}

		public string[] Names => Directory.GetDirectories(Folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();

		public bool Exists(string name) => Names.Contains(name, StringComparer.OrdinalIgnoreCase);

		/// <summary>Loads an entry's settings: the defaults, then what its settings file holds.</summary>
		public bool Load(string name)
		{
			if (!Exists(name))
				return false;
			Current = new Dictionary<string, string>(this.defaults, StringComparer.OrdinalIgnoreCase);
			string file = SettingsFile(name);
			if (File.Exists(file))
				foreach (XElement setting in XElement.Load(file).Elements())
					Current[setting.Name.LocalName] = setting.Value;
			return true;
		}

		/// <summary>Writes the loaded settings as the named entry.</summary>
		public void Save(string name)
		{
			Directory.CreateDirectory(Path.Combine(Folder, name));
			new XElement("settings", Current.Select(s => new XElement(s.Key, s.Value))).Save(SettingsFile(name));
		}

		public bool Delete(string name)
		{
			if (!Exists(name))
				return false;
			Directory.Delete(Path.Combine(Folder, name), true);
			File.Delete(SettingsFile(name));
			return true;
		}

		public bool Copy(string name, string copyName)
		{
			if (!Exists(name) || Exists(copyName))
				return false;
			string source = Path.Combine(Folder, name);
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(Folder, copyName, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			Directory.CreateDirectory(Path.Combine(Folder, copyName));
			if (File.Exists(SettingsFile(name)))
				File.Copy(SettingsFile(name), SettingsFile(copyName));
			return true;
		}

		private string SettingsFile(string name) => Path.Combine(Folder, name + this.extension);
	}
}
