/*
 * Extends a monitoring item with a handle to its GPL project data.
 */
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    public interface IGplProjectDataMonitoringItem : IGplMonitoringItem
    {
        GplProjectData DataHandle { get; }
    }
}
