using System;
using System.Linq;
using System.Threading;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// Builds and stores vision projects through the vision client, one step at a time: each call
    /// waits until the client has finished the request and throws when the result is not there.
    /// </summary>
    public class VisionProjectClientHelper
    {
        /// <summary>How long one step may take.</summary>
        private const int StepTimeout = 20000;

        /// <summary>
        /// Milliseconds between checks; with StepTimeout that is at most 400 sleeps per step.
        /// </summary>
        private const int PollInterval = 50;

        private readonly IVisionEngineClientService client;

        public VisionProjectClientHelper(IVisionEngineClientService client)
        {
            this.client = client;
        }

        public void ClearActiveProject()
        {
            this.client.ClearProject();
            // The clear counts as done only once no tool instances are left.
            this.WaitFor(() => this.client.VisionToolInstances.Length == 0, "ClearProject");
        }

        /// <summary>Saves the active project, if there is one, then clears it.</summary>
        public void SaveAndClearActiveProject()
        {
            // With no active project name there is nothing to save, and the project is only
            // cleared.
            if (!string.IsNullOrEmpty(this.client.ActiveProjectName))
            {
                this.client.SaveProject();
            }
            this.ClearActiveProject();
        }

        public void SaveProject(string projectName)
        {
            this.client.SaveProjectAs(projectName);
            // Names are compared ignoring case, so if a project of that name is already stored the
            // step returns at once.
            this.WaitFor(() => this.client.AvailableProjects.Contains(projectName, StringComparer.OrdinalIgnoreCase), "SaveProject " + projectName);
        }

        public void LoadProject(string projectName)
        {
            this.client.LoadProject(projectName);
            // Passing true ignores case, as the other name lookups here do.
            this.WaitFor(() => string.Compare(this.client.ActiveProjectName, projectName, true) == 0, "LoadProject " + projectName);
        }

        /// <summary>Deletes a stored project; a project that does not exist is ignored.</summary>
        public void DeleteProject(string projectName)
        {
            if (!this.client.AvailableProjects.Contains(projectName, StringComparer.OrdinalIgnoreCase))
                return;
            this.client.DeleteProject(projectName);
            this.WaitFor(() => !this.client.AvailableProjects.Contains(projectName, StringComparer.OrdinalIgnoreCase), "DeleteProject " + projectName);
        }

        public void CreateAcquisitionTool(int cameraNumber, string toolName) => this.CreateTool("Acquire", cameraNumber, toolName);

        public void CreateFiducialLocatorTool(int cameraNumber, string toolName) => this.CreateTool("FiducialLocator", cameraNumber, toolName);

        public void CreateObjectFinderTool(int cameraNumber, string toolName) => this.CreateTool("Finder", cameraNumber, toolName);

        public void CreateSharpnessTool(int cameraNumber, string toolName) => this.CreateTool("SharpnessDetector", cameraNumber, toolName);

        /// <summary>Creates a process that runs the tools in the given order.</summary>
        public void CreateProcess(string processName, params string[] toolNames)
        {
            this.client.CreateVisionProcess(processName);
            // The tool list is sent only after the process has appeared in the client.
            this.WaitFor(() => this.FindProcess(processName) != null, "CreateVisionProcess " + processName);
            this.client.UpdateProcess(processName, toolNames);
            // Done only when the process lists exactly these tools in this order; this check is
            // case-sensitive, unlike the name lookups.
            this.WaitFor(() => this.FindProcess(processName).VisionTools.Select(t => t.VisionTool.InstanceName).SequenceEqual(toolNames), "UpdateProcess " + processName);
        }

        /// <summary>Sets one property of a tool; the value is sent in its invariant text form.</summary>
        public void SetToolProperty(string toolName, string propertyName, object value)
        {
            VisionToolInstance tool = this.FindTool(toolName)
                ?? throw new InvalidOperationException("Vision tool not found: " + toolName);
            VisionToolInstanceProperty property = tool.GetProperty(propertyName)
                ?? throw new InvalidOperationException("Vision tool property not found: " + toolName + "." + propertyName);

            // Invariant culture sends 1.5 as "1.5" on any system; a null value is sent as an empty
            // string.
            property.CurrentValueAsString = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            this.client.UpdateProperty(tool, property);
            // Waits on the same property object that was handed to the client.
            this.WaitFor(() => !property.IsUpdating, "UpdateProperty " + toolName + "." + propertyName);
        }

        private void CreateTool(string typeName, int cameraNumber, string toolName)
        {
            this.client.CreateVisionTool(typeName, cameraNumber, toolName);
            this.WaitFor(() => this.FindTool(toolName) != null, "CreateVisionTool " + toolName);
        }

        private VisionToolInstance FindTool(string toolName)
        {
            // With names that differ only in case, the first one in the client's list wins.
            return this.client.VisionToolInstances.FirstOrDefault(t => string.Compare(t.InstanceName, toolName, true) == 0);
        }

        private VisionProcess FindProcess(string processName)
        {
            return this.client.VisionProcesses.FirstOrDefault(p => string.Compare(p.ProcessName, processName, true) == 0);
        }

        private void WaitFor(Func<bool> condition, string step)
        {
            int waited = 0;
            // The condition is checked before the first sleep, so a step that is already complete
            // returns without waiting.
            while (!condition())
            {
                if (waited >= StepTimeout)
                    throw new TimeoutException("Vision client step did not complete: " + step);
                Thread.Sleep(PollInterval);
                // Only sleep time is counted, so time spent evaluating the condition makes the
                // real wait longer than 20 s.
                waited += PollInterval;
            }
        }
    }
}
