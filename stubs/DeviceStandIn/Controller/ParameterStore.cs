// Stand-in for the robot controller: its parameter database, read by "PD id,u1,u2,idx" and written by "PC(id,u1,u2,idx)=value".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// Parameter values as text, keyed by ID, unit, second unit and array index. The controller
	/// has one robot, so units -1 and 0 (the whole controller) and 1 (robot 1) are one unit.
	/// Index 0 holds a whole list ("1,0,0"); a read or write of index n with no entry of its
	/// own goes to the n-th item of that list.
	/// </summary>
	public sealed class ParameterStore
	{
		private readonly Dictionary<(int, int, int, int), string> values = new Dictionary<(int, int, int, int), string>();

		public static int Unit(int unit) => unit <= 0 ? 1 : unit;

		public void Set(ParameterDatabase id, string value) => Set((int)id, 1, 0, 0, value);

		public void Set(ParameterDatabase id, int index, string value) => Set((int)id, 1, 0, index, value);

		public void Set(int id, int unit, int unit2, int index, string value)
		{
			var key = (id, Unit(unit), unit2, index);
			var listKey = (id, Unit(unit), unit2, 0);
			if (index > 0 && !values.ContainsKey(key) && values.TryGetValue(listKey, out string list))
			{
				string[] items = list.Split(',');
				if (index <= items.Length)
				{
					items[index - 1] = value;
					values[listKey] = string.Join(",", items);
					return;
				}
			}
			values[key] = value;
		}

		public bool TryGet(int id, int unit, int unit2, int index, out string value)
		{
			if (values.TryGetValue((id, Unit(unit), unit2, index), out value))
				return true;
			if (index > 0 && values.TryGetValue((id, Unit(unit), unit2, 0), out string list))
			{
				string[] items = list.Split(',');
				if (index <= items.Length)
				{
					value = items[index - 1].Trim();
					return true;
				}
			}
			value = null;
			return false;
		}

		public bool Contains(int id) => values.Keys.Any(k => k.Item1 == id);

		public string Get(ParameterDatabase id) => TryGet((int)id, 1, 0, 0, out string value) ? value : string.Empty;

		public int GetInt(ParameterDatabase id) => int.TryParse(Get(id), NumberStyles.Any, CultureInfo.InvariantCulture, out int value) ? value : 0;

		public double GetDouble(ParameterDatabase id, int index)
		{
			return TryGet((int)id, 1, 0, index, out string text) && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
		}

		/// <summary>The lines a saved parameter database holds: "id,u1,u2,idx=value".</summary>
		public IEnumerable<string> Lines()
		{
			return values.OrderBy(p => p.Key).Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}={4}", p.Key.Item1, p.Key.Item2, p.Key.Item3, p.Key.Item4, p.Value));
		}

		public static string Join(IEnumerable<double> numbers) => string.Join(",", numbers.Select(n => Format(n)));

		public static string Format(double number) => Math.Round(number, 4).ToString(CultureInfo.InvariantCulture);
	}
}
