namespace Ralvenia.Common.Code.DataTypes.Sequence.Defaults
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Definition.Inputs;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Communication.Managers.Projects.Variables;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class <see cref="StatementDefaultInitializer"/> initializes new instructions with any values we think would be helpful.
    /// </summary>
    public class StatementDefaultInitializer
    {
        /// <summary>
        /// The language service.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// The log service.
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// The statement registry.
        /// </summary>
        private readonly IStatementRegistry statementRegistry;

        /// <summary>
        /// The vision engine client.
        /// </summary>
        private readonly IVisionEngineClientService visionEngineClientService;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatementDefaultInitializer"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="visionEngineClientService">The vision engine client.</param>
        public StatementDefaultInitializer(
            ILanguageService languageService,
            ILogService logService,
            IStatementRegistry statementRegistry,
            IVisionEngineClientService visionEngineClientService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.visionEngineClientService = visionEngineClientService;
        }

        /// <summary>
        /// Attempts any last-minute defaults for this instruction.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="statementInstance">The instruction.</param>
        public void InitializeProjectLinks(GplProject project, StatementInstance statementInstance)
        {
            // Instructions that have no registered definition are left as they are.
            StatementDefinitionBase definition = this.statementRegistry.GetStatement(statementInstance);
            if (definition == null)
            {
                return;
            }

            // Initialize all linkable inputs
            foreach (InputArgumentDefinition argument in definition.InputArguments)
            {
                // Does the definition mark this parameter as settable?
                if (definition.CanSetDefault(argument, statementInstance) == false)
                {
                    continue;
                }

                Type type = argument.DataType;
                // The branches are tested in order and the first match wins, because IsOfType
                // accepts subclasses. A type that derives from more than one of these link types
                // takes the earliest branch.
                if (this.IsOfType<VisionToolLink>(type))
                {
                    // Get the input instance associated with this tool
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    this.AssignVisionTool(inputInstance);
                }
                else if (this.IsOfType<VisionProjectLink>(type))
                {
                    // Get the input instance associated with this project
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    this.AssignVisionProject(inputInstance);
                }
                else if (this.IsOfType<VisionProcessLink>(type))
                {
                    // Get the input instance associated with this process
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    // Try to convert to a process instance
                    this.AssignVisionProcess(inputInstance);
                }
                else if (this.IsOfType<GplStringVariableLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    this.AssignGplVariable<StringVariableData, GplStringVariableLink>(project, inputInstance);
                }
                else if (this.IsOfType<GplProfileLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    this.AssignGplVariable<ProfileData, GplProfileLink>(project, inputInstance);
                }
                else if (this.IsOfType<GplLocationLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    this.AssignGplVariable<LocationData, GplLocationLink>(project, inputInstance);
                }
                else if (this.IsOfType<GplPathLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    // Filter only locations that are arrays (paths)
                    this.AssignGplVariable<LocationData, GplPathLink>(project, inputInstance, loc => loc.IsArray);
                }
                else if (this.IsOfType<GplPalletLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    // Filter only frames that are pallets
                    this.AssignGplVariable<FrameData, GplPalletLink>(project, inputInstance, frame => !frame.IsArray && frame.FrameType == FrameType.PalletFrame);
                }
                else if (this.IsOfType<GplFrameLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    // Filter only plain frames
                    this.AssignGplVariable<FrameData, GplFrameLink>(project, inputInstance, frame => !frame.IsArray && frame.FrameType == FrameType.RefFrame);
                }
                else if (this.IsOfType<GplNumericVariableLink>(type))
                {
                    // Get the input instance associated with this link
                    InputArgumentInstance inputInstance = statementInstance.FindInputArgument(argument.Identifier);
                    if (inputInstance == null)
                    {
                        continue;
                    }

                    // Attempt to assign for numerics
                    this.AssignGplNumericVariable(project, inputInstance);
                }
            }
        }

        /// <summary>
        /// Assigns <see cref="VisionToolLink"/>. If only one tool exists in the Vision project, we'll set it!
        /// </summary>
        /// <param name="argumentInstance">The instruction argument to set values on.</param>
        /// <exception cref="NullReferenceException"><paramref name="argumentInstance"/> is <c>null</c>.</exception>
        private void AssignVisionTool(InputArgumentInstance argumentInstance)
        {
            // The first tool is read before the connection check. It is used only when the service
            // is connected and exactly one tool instance exists.
            VisionToolInstance visionTool = this.visionEngineClientService.VisionToolInstances.FirstOrDefault();
            if (this.visionEngineClientService.IsConnected == false || this.visionEngineClientService.VisionToolInstances.Length != 1 || visionTool == null)
            {
                return;
            }

            VisionToolLink link = new VisionToolLink(this.languageService, this.logService);
            link.Name = visionTool.InstanceName;

            argumentInstance.SetValue(link);
        }

        /// <summary>
        /// Assigns <see cref="VisionProjectLink"/>. If Vision is connected, we'll set it!
        /// </summary>
        /// <param name="argumentInstance">The instruction argument to set values on.</param>
        /// <exception cref="NullReferenceException"><paramref name="argumentInstance"/> is <c>null</c>.</exception>
        private void AssignVisionProject(InputArgumentInstance argumentInstance)
        {
            var projectName = this.visionEngineClientService.ActiveProjectName;
            // A connection and a project name that is neither null nor empty are both needed.
            // Unlike tools and processes, there is no uniqueness rule here.
            if (this.visionEngineClientService.IsConnected == false || string.IsNullOrEmpty(projectName))
            {
                return;
            }

            VisionProjectLink link = new VisionProjectLink(this.languageService, this.logService);
            link.Name = projectName;

            argumentInstance.SetValue(link);
        }

        /// <summary>
        /// Assigns <see cref="VisionProcessLink"/>. If only one process exists in the Vision project, we'll set it!
        /// </summary>
        /// <param name="argumentInstance">The instruction argument to set values on.</param>
        /// <exception cref="NullReferenceException"><paramref name="argumentInstance"/> is <c>null</c>.</exception>
        private void AssignVisionProcess(InputArgumentInstance argumentInstance)
        {
            VisionProcess visionProcess = this.visionEngineClientService.VisionProcesses.FirstOrDefault();
            // A default is set only when exactly one process exists; with zero or several, the
            // argument is left unset.
            if (this.visionEngineClientService.IsConnected == false || this.visionEngineClientService.VisionProcesses.Length != 1 || visionProcess == null)
            {
                return;
            }

            var link = new VisionProcessLink(this.languageService, this.logService);
            link.Name = visionProcess.ProcessName;

            argumentInstance.SetValue(link);
        }

        /// <summary>
        /// Assigns a <see cref="GplNumericVariableLink"/>. If only one numeric is defined, we'll set it!
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="argumentInstance">The argument instance.</param>
        /// <exception cref="NullReferenceException"><paramref name="argumentInstance"/> is <c>null</c>.</exception>
        private void AssignGplNumericVariable(GplProject project, InputArgumentInstance argumentInstance)
        {
            // Ignore arrays!
            Func<VariableData, bool> filter = item => !item.IsArray;

            // Integer, double and single variables all count as candidates for one numeric input.
            var intVars = this.GetAvailableGpoVariables<IntegerVariableData>(project, filter);
            var dblVars = this.GetAvailableGpoVariables<DoubleVariableData>(project, filter);
            var fltVars = this.GetAvailableGpoVariables<SingleVariableData>(project, filter);

            var filterResults = new List<string>();
            filterResults.AddRange(intVars);
            filterResults.AddRange(dblVars);
            filterResults.AddRange(fltVars);

            // The three lists are not de-duplicated against each other, so the same name found
            // under two numeric types counts twice and blocks the default.
            if (filterResults.Count != 1)
            {
                // Not exactly one candidate variable. Cannot set default!
                return;
            }

            var link = new GplNumericVariableLink(this.languageService, this.logService);
            link.Name = filterResults.First();

            argumentInstance.SetValue(link);
        }

        /// <summary>
        /// Assigns a <see cref="GplVariableLink"/> of type <typeparamref name="T"/>. We allow filtering to limit the number of variables.
        /// If exactly one exists we'll set it!
        /// </summary>
        /// <typeparam name="T">A valid <see cref="GplProjectData"/> type.</typeparam>
        /// <typeparam name="U">A valid <see cref="LinkableType"/> type.</typeparam>
        /// <param name="project">The project.</param>
        /// <param name="argumentInstance">The argument instance.</param>
        /// <param name="filterFunction">(optional) A function to filter the results by.</param>
        /// <exception cref="NullReferenceException"><paramref name="argumentInstance"/> is <c>null</c>.</exception>
        private void AssignGplVariable<T, U>(GplProject project, InputArgumentInstance argumentInstance, Func<T, bool> filterFunction = null)
            where T : GplProjectData
            where U : LinkableType
        {
            // Default filtering: ignore arrays!
            if (filterFunction == null)
            {
                // With no filter given, only non-array variables are considered.
                filterFunction = item => !item.IsArray;
            }

            var validVariables = this.GetAvailableGpoVariables(project, filterFunction);
            if (validVariables.Length != 1)
            {
                return;
            }

            // The link type U must have a public constructor that takes the language service and
            // the log service, or the creation fails at runtime.
            var link = (U)Activator.CreateInstance(typeof(U), this.languageService, this.logService);
            link.Name = validVariables.First();

            argumentInstance.SetValue(link);
        }

        /// <summary>
        /// Enumerates all GPOs and finds any variables or data structures that match <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">A valid <see cref="GplProjectData"/> type.</typeparam>
        /// <param name="project">The project.</param>
        /// <param name="filterFunction">(optional) A function to filter the results by.</param>
        /// <returns>An array of GPO variable names.</returns>
        /// <exception cref="NullReferenceException"><paramref name="project"/> is <c>null</c>.</exception>
        private string[] GetAvailableGpoVariables<T>(GplProject project, Func<T, bool> filterFunction)
            where T : GplProjectData
        {
            // Only GPO files are read for variables, and each of them is read from disk on every
            // call.
            var gpoFiles = project.ProjectFiles.Where(f => f.Kind == GplFileType.GPOF).ToList();
            var availableVariables = new List<string>();

            foreach (var file in gpoFiles)
            {
                var gpo = GplProject.ReadFileContents(project, file);

                // Variables are matched by runtime type, so subclasses of T count as well, and
                // then the caller's filter is applied.
                var fileVariables = new ProjectVariableReader(file.Name, gpo)
                    .Process()
                    .Where(d => typeof(T).IsAssignableFrom(d.GetType()))
                    .Cast<T>()
                    .Where(d => filterFunction(d))
                    .Select(d => d.Name)
                    .ToList();

                availableVariables.AddRange(fileVariables);
            }

            // A name that appears in several GPO files counts once, so it can still be the single
            // candidate.
            return availableVariables.Distinct().ToArray();
        }

        /// <summary>
        /// Determines if a type is of another type.
        /// </summary>
        /// <typeparam name="T">The type to check for.</typeparam>
        /// <param name="type">The type to check against.</param>
        /// <returns><c>true</c> if <paramref name="type"/> is of type <typeparamref name="T"/>, otherwise <c>false</c>.</returns>
        private bool IsOfType<T>(Type type)
            where T : ILinkableType
        {
            // Subclasses of T count as a match too, not only T itself.
            return typeof(T).IsAssignableFrom(type);
        }
    }
}
