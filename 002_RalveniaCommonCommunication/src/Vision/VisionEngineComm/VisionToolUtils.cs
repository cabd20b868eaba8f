using System.Linq;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>Helpers for vision tool instances.</summary>
    public static class VisionToolUtils
    {
        /// <summary>Tool types that find nothing, so no tool can be placed relative to them.</summary>
        private static readonly string[] NonLocatingTypes = { "Acquire", "LightControl" };

        /// <summary>True when other tools can be positioned relative to this tool's results.</summary>
        public static bool IsToolLinkable(this VisionToolInstance tool)
        {
            return tool != null && !NonLocatingTypes.Contains(tool.TypeName);
        }

        /// <summary>The type name followed by the lowest number no existing tool uses, e.g. "Blob2".</summary>
        public static string GetDefaultToolName(VisionToolType toolType, VisionToolInstance[] existingTools)
        {
            for (int n = 1; ; n++)
            {
                string name = toolType.TypeName + n;
                if (!existingTools.Any(t => string.Compare(t.InstanceName, name, true) == 0))
                    return name;
            }
        }
    }
}
