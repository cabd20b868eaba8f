// Stand-in for the vision server: the tool types it can create and the properties each type's tools start with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStandIn.Vision
{
	public sealed class VisionPropertyDefinition
	{
		public string Name { get; }
		public string Default { get; }
		public string Type { get; }
		public double? Min { get; }
		public double? Max { get; }
		public string[] EnumValues { get; }
		public string Category { get; }

		public VisionPropertyDefinition(string name, string type, string defaultValue, string category, double? min = null, double? max = null, string[] enumValues = null)
		{
			Name = name;
			Type = type;
			Default = defaultValue;
			Category = category;
			Min = min;
			Max = max;
			EnumValues = enumValues;
		}

		/// <summary>The info text the client reads: "Type[..] MinValue[..] MaxValue[..] EnumValues[..] Category[..]".</summary>
		public string Info
		{
			get
			{
				string info = "Type[" + Type + "]";
				if (Min.HasValue && Max.HasValue)
					info += " MinValue[" + Min.Value.ToString(VisionProject.Invariant) + "] MaxValue[" + Max.Value.ToString(VisionProject.Invariant) + "]";
				if (EnumValues != null)
					info += " EnumValues[" + string.Join(" ", EnumValues) + "]";
				return info + " Category[" + Category + "]";
			}
		}
	}

	public static class VisionToolTypes
	{
		/// <summary>Types whose tools find nothing: running them acquires or lights, and gives no result.</summary>
		public static readonly string[] NonLocating = { "Acquire", "LightControl" };

		private static readonly VisionPropertyDefinition[] Region =
		{
			new VisionPropertyDefinition("xpos", "Double", "32", "PlacementSize", -10000, 10000),
			new VisionPropertyDefinition("ypos", "Double", "24", "PlacementSize", -10000, 10000),
			new VisionPropertyDefinition("angle", "Double", "0", "PlacementSize", -180, 180),
			new VisionPropertyDefinition("width", "Double", "10", "PlacementSize", 0, 10000),
			new VisionPropertyDefinition("height", "Double", "10", "PlacementSize", 0, 10000),
			new VisionPropertyDefinition("relativetoolname", "String", "", "PlacementSize"),
		};

		public static readonly Dictionary<string, VisionPropertyDefinition[]> Types = new Dictionary<string, VisionPropertyDefinition[]>(StringComparer.OrdinalIgnoreCase)
		{
			["Acquire"] = new[]
			{
				new VisionPropertyDefinition("brightness", "Int32", "128", "Acquire_Video", 0, 255),
				new VisionPropertyDefinition("contrast", "Int32", "50", "Acquire_Video", 0, 100),
				new VisionPropertyDefinition("exposure", "Double", "10", "Acquire_Video", 0.1, 1000),
				new VisionPropertyDefinition("gain", "Double", "1", "Acquire_Video", 0, 24),
			},
			["LightControl"] = new[]
			{
				new VisionPropertyDefinition("intensity", "Int32", "100", "Operation", 0, 100),
			},
			["Finder"] = Region.Concat(new[]
			{
				new VisionPropertyDefinition("template1name", "String", "", "Operation"),
				new VisionPropertyDefinition("minscore", "Double", "0.5", "Operation", 0, 1),
			}).ToArray(),
			["FiducialLocator"] = Region.Concat(new[]
			{
				new VisionPropertyDefinition("dictionaryconfiguration", "String", "Dict4X4_250", "Operation", enumValues: new[] { "Dict4X4_250", "Dict5X5_250", "Dict6X6_250", "Dict7X7_250", "Dict7X7_1000" }),
				// The image holds no real marker: the number of the marker found is set here.
				new VisionPropertyDefinition("markernumber", "Int32", "0", "Operation", 0, 999),
			}).ToArray(),
			["SharpnessDetector"] = Region,
			["Blob"] = Region.Concat(new[]
			{
				new VisionPropertyDefinition("threshold", "Int32", "128", "Thresholds", 0, 255),
			}).ToArray(),
			["Edge"] = Region.Concat(new[]
			{
				new VisionPropertyDefinition("length", "Double", "20", "PlacementSize", 0, 10000),
			}).ToArray(),
			["PixelWindowColor"] = Region,
		};
	}
}
