// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Products.Text.LLParser resources): only the members this project's callers use.
using System;

namespace ActiproSoftware.Products.Text.LLParser {
	public enum SRName { VSExpectedToken }
	public static class SR {
		public static string GetString(SRName name, params object[] args) => args.Length == 0 ? name.ToString() : name + ": " + string.Join(", ", args);
	}
}
