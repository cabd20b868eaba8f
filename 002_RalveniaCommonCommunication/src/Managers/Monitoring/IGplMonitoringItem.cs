/*
 * Declares a monitored item by its project, run state, base name and value type name.
 */
namespace Ralvenia.Common.Communication.Managers.Monitoring
{
    public interface IGplMonitoringItem
    {
        string ProjectName { get; }

        bool IsProjectRunning { get; }

        string BaseName { get; }

        string ValueTypeName { get; }
    }
}
