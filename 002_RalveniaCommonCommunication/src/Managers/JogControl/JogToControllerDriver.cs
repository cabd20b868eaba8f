/*
 * Runs jog moves on a real controller by driving a server project that the code loads into
 * controller memory and starts on demand. PerformJogTo and PerformJogAbove both go through
 * PerformJog. PerformJog first makes sure the server project is loaded and running, then writes
 * the destination and the command into server variables. It then loops, sending a heartbeat and
 * reading back the error and run-state variables, until the jog is stopped, completes or reports
 * an error. StopServer stops the project, waits for it to halt and deletes it from memory.
 */
#nullable disable
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;
using System.Text;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    public class JogToControllerDriver : JogToDriverBase
    {
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly ControllerHelper controller;
        /// <summary>
        /// Called each time DirectoryResolver is read, so each use gets whatever resolver the
        /// factory returns at that moment.
        /// </summary>
        private readonly Func<IDirectoryResolver> directoryResolverHelper;

        private IDirectoryResolver directoryResolver;

        private const string Ftp_ServerSourceFiles = @"GPL\Gde_jogto";
        public const string Ftp_ServerProjectName = "Gde_jogto";
        private const string Command_Variable = "JtCmd";
        private const string Heartbeat_Variable = "jtHeartBeat";
        private const string Error_Variable = "JtErr";
        private const string Error_Axis = "jtErrorAxis";
        private const string Destination_Location_Variable = "JtLocData";
        private const string JogThreadRunStatus = "JtJogThreadIsJogging";

        private const string CommandName_JogTo = "JogTo";
        private const string CommandName_JogAbove = "JogAbove";
        private const string CommandName_AbortJog = "JtJogStop";

        private IDirectoryResolver DirectoryResolver
        {
            get { return directoryResolverHelper(); }
        }
        public override bool IsActive => controller.IsActive;
        /// <summary>
        /// Completion is taken from the text the server reports, so it only turns true once
        /// StatusMessage contains "complete".
        /// </summary>
        public override bool IsComplete => StatusMessage.Contains("complete");

        public JogToControllerDriver(ILanguageService languageService, ProjectManager projectManager, ExecutionManager executionManager, ControllerHelper controller, Func<IDirectoryResolver> directoryResolverHelper)
            : base(languageService)
        {
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.controller = controller;
            this.directoryResolverHelper = directoryResolverHelper;
        }
        public override void PerformJogTo(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            PerformJog(CommandName_JogTo, destination, resolvedCartesianPosition, straightLineMotion);
        }
        public override void PerformJogAbove(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            PerformJog(CommandName_JogAbove, destination, resolvedCartesianPosition, straightLineMotion);
        }
        public override void StopServer()
        {
            base.StopServer();

            // Looks for a memory project whose name compares equal to the server project name; if
            // none is loaded, only the status and error flags are reset.
            var project = projectManager.MemoryProjects.FirstOrDefault(p => string.Compare(p.Name, Ftp_ServerProjectName) == 0);
            if (project != null)
            {
                executionManager.StopProject(project.Name);
                // The project must have stopped before DeleteProject runs; the wait is given a
                // limit of 20000.
                Wait(() => !executionManager.IsProjectRunning(project.Name), 20000);

                projectManager.DeleteProject(project);
            }

            StatusMessage = "";
            IsInError = false;
        }

        /// <summary>
        /// IsJogging is never set to true here, so the caller must set it before calling or the
        /// polling loop does not run at all. JogStop or StopServer clear it to end the loop early.
        /// The finally block clears IsJogging and IsJogActive even when loading, running or a
        /// variable call throws.
        /// </summary>
        private void PerformJog(string command, LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            StatusMessage = string.Empty;

            try
            {
                IsJogActive = true;

                CheckServer();
                UpdateDestinationPosition(destination, resolvedCartesianPosition, straightLineMotion);

                // The stop flag is cleared before the command is written, so a stop left over from
                // the last jog does not end the new one at once.
                controller.SetVariable<int>(CommandName_AbortJog, 0, Ftp_ServerProjectName);

                SetCommandVariable(command);

                // Reset error message in case we already had an error from a past jog command
                StatusMessage = "";
                IsInError = false;

                // Each pass sets the heartbeat variable back to 1, reads the error variable and
                // the jog-thread state, and then updates StatusMessage. Updating StatusMessage
                // also updates IsComplete.
                while (IsJogging && !IsComplete && !IsInError)
                {
                    controller.SetVariable(Heartbeat_Variable, 1, Ftp_ServerProjectName);

                    var statusText = controller.GetVariable<string>(Error_Variable, Ftp_ServerProjectName);
                    // A numeric status becomes the error code, and a non-zero code ends the loop
                    // through IsInError. Non-numeric text is shown as it is, with code 0.
                    CheckStatusTextForErrors(statusText, out string statusTextToDisplay, out int code);

                    // read server variable to determine if active
                    IsJogActive = controller.GetVariable<int>(JogThreadRunStatus, Ftp_ServerProjectName) != 0;

                    StatusMessage = statusTextToDisplay;
                    IsInError = code != 0;
                }

                // end job
                controller.SetVariable<int>(CommandName_AbortJog, 1, Ftp_ServerProjectName);
                SetCommandVariable("");

                // An error text is kept for display. Any other text is cleared, and that includes
                // the "complete" text that ended the loop.
                if (!IsInError)
                {
                    StatusMessage = "";
                }
            }
            finally
            {
                IsJogging = false;
                IsJogActive = false;
            }
        }

        /// <summary>
        /// Builds one pipe-separated string, with every field followed by "|": type, ZClearance,
        /// ZWorld, Config, a 1/0 straight-line flag, and then the position values. For example, a
        /// joint location with 4 joints gives "type|zc|zw|cfg|0|4|j1|j2|j3|j4|".
        /// </summary>
        private void UpdateDestinationPosition(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            var builder = new StringBuilder();

            builder.Append(StringUtils.ToString((int)destination.Type));
            builder.Append("|");
            builder.Append(StringUtils.ToString(destination.ZClearance));
            builder.Append("|");
            builder.Append(StringUtils.ToString(destination.ZWorld));
            builder.Append("|");
            builder.Append(StringUtils.ToString(destination.Config));
            builder.Append("|");
            builder.Append(StringUtils.ToString(straightLineMotion ? 1 : 0));
            builder.Append("|");
            
            // A Cartesian destination sends the resolved transform's values with no count before
            // them. A joint destination puts the joint count first so the server knows how many
            // values follow.
            if (destination.Type == LocationType.Cartesian)
            {
                foreach (var value in resolvedCartesianPosition.ToArray())
                {
                    builder.Append(StringUtils.ToString(value));
                    builder.Append("|");
                }
            }
            else
            {
                var values = destination.JointPosition.ToArray();
                builder.Append(StringUtils.ToString(values.Length));
                builder.Append("|"); // number of joints
                foreach (var value in values)
                {
                    builder.Append(StringUtils.ToString(value));
                    builder.Append("|");
                }
            }

            controller.SetVariable<string>(Destination_Location_Variable, builder.ToString(), Ftp_ServerProjectName);
        }
        /// <summary>
        /// After writing the command, waits up to 500 for the server to change the variable away
        /// from it. If the wait throws, the exception is swallowed, because the server may already
        /// have finished.
        /// </summary>
        private void SetCommandVariable(string command)
        {
            controller.SetVariable(Command_Variable, command, Ftp_ServerProjectName);

            // Give the other process a chance to see the command before we start watching for a return to empty command
            Func<bool> waitCondition = () => controller.GetVariable<string>(Command_Variable, Ftp_ServerProjectName) != command;
            try
            {
                Wait(waitCondition, 500);
            }
            catch
            {
                // It may finish that fast, we don't want to kill the jog - still must work possibly
            }
        }
        /// <summary>
        /// Ensures the server project is loaded and running before any variable is written. A
        /// missing project is imported first; a project that is loaded but stopped is started, and
        /// the code waits for it to report running.
        /// </summary>
        private void CheckServer()
        {
            bool isLoaded = projectManager.MemoryProjects.Any(p => string.Compare(p.Name, Ftp_ServerProjectName) == 0);
            if (!isLoaded)
            {
                LoadServer();
            }

            bool isRunning = executionManager.IsProjectRunning(Ftp_ServerProjectName);
            if (!isRunning)
            {
                executionManager.RunProject(Ftp_ServerProjectName, false);
                Wait(() => executionManager.IsProjectRunning(Ftp_ServerProjectName), 20000);
            }

            StatusMessage = string.Empty;
        }
        /// <summary>
        /// Imports the server sources into the first RemoteMemory repository. If there is no such
        /// repository, it returns without throwing, and CheckServer still goes on to try running
        /// the project.
        /// </summary>
        private void LoadServer()
        {
            var directory = DirectoryResolver.Locate(Ftp_ServerSourceFiles);

            var repository = projectManager.Repositories.FirstOrDefault(r => r.Source == ProjectSource.RemoteMemory);
            if (repository == null)
                return;

            projectManager.ImportProject(directory, repository, false);

            // The import counts as successful only if the background work ends within the limit
            // and the project then shows up among the memory projects.
            var isSuccessful = Wait(() => !projectManager.IsBackgroundExecuting, 20000);

            if (isSuccessful)
                isSuccessful = projectManager.MemoryProjects.Any(p => string.Compare(p.Name, Ftp_ServerProjectName) == 0);

            // A temporary source directory is deleted before any failure is thrown, so a failed
            // import does not leave it behind.
            if (DirectoryResolver.IsTemporary)
                FileUtils.DeleteDirectory(directory);

            if (!isSuccessful)
                throw new InvalidOperationException(Translate("PVCommon_JogToManager_ProcessManagerFailure"));
        }
        /// <summary>
        /// The axis list is only appended when the numeric code has a language text. Bit i of the
        /// axis flags stands for axis i+1, and only the low 10 bits are checked. For example, flags
        /// 5 (bits 0 and 2) give the suffix ": 1, 3".
        /// </summary>
        private void CheckStatusTextForErrors(string statusText, out string statusTextToDisplay, out int code)
        {
            code = 0;
            statusTextToDisplay = statusText;

            if (int.TryParse(statusText, out int result))
            {
                code = result;
                if (TryGetLanguageText((ControllerError)result, out string statusTextTranslated))
                {
                    statusTextToDisplay = statusTextTranslated;

                    var axisFlags = controller.GetVariable<int>(Error_Axis, Ftp_ServerProjectName);
                    if (axisFlags != 0)
                    {
                        var axisValues = "";
                        var axisFlag = 1;
                        for (int i = 0; i < 10; i++)
                        {
                            if ((axisFlags & axisFlag) == axisFlag)
                            {
                                if (!string.IsNullOrEmpty(axisValues)) { axisValues += ", "; }

                                axisValues += (i + 1).ToString();
                            }
                            axisFlag *= 2;
                        }
                        statusTextToDisplay += ": " + axisValues;
                    }
                }
            }
        }
    }
}
