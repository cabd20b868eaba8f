/*
 * Adds a new variable of a caller-chosen link type to the first object-kind file of a project. The
 * command is enabled only when such a file exists and the link type is one of eleven supported
 * types. Before running, it prompts for a name, and for an array size on array types, then rejects
 * any name that existenceChecker reports as taken. Execution builds the matching data entries and
 * seeds location entries from the current robot position. It then writes them to the file through
 * GpoDataManager and reports the new name to variableCreatedHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class AddProjectGpoVariableCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ControllerHelper controllerHelper;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProject project;
        /// <summary>
        /// A test supplied by the caller that says whether a name is already in use; it is
        /// consulted once per execution, after the prompt returns.
        /// </summary>
        private readonly Func<string, bool> existenceChecker;
        /// <summary>
        /// This link type alone decides whether the command is enabled, whether the prompt asks for
        /// an array size, and which data entries OnExecute builds.
        /// </summary>
        private readonly Type expectedType;
        private readonly GplFile firstGpoFile;
        private readonly Action<string> variableCreatedHandler;
        /// <summary>
        /// This starts empty and is passed by ref to the prompt, so a later execution of the same
        /// instance hands the dialog the previously entered name.
        /// </summary>
        private string variableName;
        /// <summary>
        /// The highest index set by the prompt; array branches create arrayDepth + 1 entries, with
        /// indices 0 through arrayDepth.
        /// </summary>
        private int arrayDepth;

        public AddProjectGpoVariableCommand(ILogService logService, IGDSPromptService calvoBexPromptService, ControllerHelper controllerHelper, IRobotDescriptorContext robotDescriptorContext, ISelectedRobotService selectedRobotService, GpoDataManager gpoDataManager, GplProject project, Type expectedType, Func<string, bool> existenceChecker, Action<string> variableCreatedHandler)
            : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.controllerHelper = controllerHelper;
            this.robotDescriptorContext = robotDescriptorContext;
            this.selectedRobotService = selectedRobotService;
            this.gpoDataManager = gpoDataManager;
            this.project = project;
            this.expectedType = expectedType;
            this.existenceChecker = existenceChecker;
            // This is resolved once at construction, so later changes to project.Files are not
            // seen; when the project has no object-kind file it is null, which keeps the command
            // disabled.
            this.firstGpoFile = this.project.Files.FirstOrDefault(f => f.Kind == GplFileType.Object);
            this.variableCreatedHandler = variableCreatedHandler;
            this.variableName = string.Empty;
        }

        protected override bool OnCanExecute()
        {
            // Without an object file there is nowhere to write the variable.
            if (firstGpoFile == null)
                return false;
            else if (expectedType == typeof(GplLocationLink) || expectedType == typeof(GplProfileLink)
                 || expectedType == typeof(GplPalletLink) || expectedType == typeof(GplFrameLink) || expectedType == typeof(GplNumericVariableLink) || expectedType == typeof(GplStringVariableLink)
                 || expectedType == typeof(GplStringVariableArrayLink) || expectedType == typeof(GplNumericVariableArrayLink) || expectedType == typeof(GplLocationArrayLink) || expectedType == typeof(GplPathLink)
                 || expectedType == typeof(GplPalletArrayLink))
                return true;
            else
                return false;
        }

        private bool IsArray
        {
            get
            {
                // GplPathLink counts as an array here, and OnExecute builds it as an array of
                // location entries.
                return expectedType == typeof(GplStringVariableArrayLink) || expectedType == typeof(GplNumericVariableArrayLink) || expectedType == typeof(GplLocationArrayLink) || expectedType == typeof(GplPathLink) || expectedType == typeof(GplPalletArrayLink);
            }
        }

        protected override bool OnBeforeExecution()
        {
            bool isArray = IsArray;
            // The same flag is passed for both boolean arguments and the second out value is
            // discarded; a cancelled dialog returns false, so no variable is created.
            if (!calvoBexPromptService.ShowCreateNewVariableUI(isArray, isArray, ref variableName, out _, out arrayDepth))
                return false;

            // The duplicate check runs on the name as the prompt returned it; a taken name shows a
            // notice for this project and stops here.
            if (existenceChecker(variableName))
            {
                calvoBexPromptService.NotifyVariableExists(project, variableName);
                return false;
            }

            return true;
        }

        protected override void OnExecute()
        {
            // Scalar types add one entry, and array types add one entry per index, all with the
            // same name; for example, a numeric array with arrayDepth 2 yields three
            // DoubleVariableData entries with Index 0, 1 and 2.
            List<GplProjectData> list = new List<GplProjectData>();
            if (expectedType == typeof(GplLocationLink))
            {
                LocationData LocationData = new LocationData(firstGpoFile.Name);
                LocationData.Name = this.variableName;
                InitializeLocationData(LocationData);

                list.Add(LocationData);
            }
            else if (expectedType == typeof(GplProfileLink))
            {
                ProfileData ProfileData = new ProfileData(firstGpoFile.Name);
                ProfileData.Name = this.variableName;

                list.Add(ProfileData);
            }
            else if (expectedType == typeof(GplPalletLink))
            {
                // Pallet and reference frames both use FrameData and differ only in FrameType.
                FrameData FrameData = new FrameData(firstGpoFile.Name);
                FrameData.FrameType = FrameType.PalletFrame;
                FrameData.Name = this.variableName;

                list.Add(FrameData);
            }
            else if (expectedType == typeof(GplFrameLink))
            {
                FrameData FrameData = new FrameData(firstGpoFile.Name);
                FrameData.FrameType = FrameType.RefFrame;
                FrameData.Name = this.variableName;

                list.Add(FrameData);
            }
            else if (expectedType == typeof(GplNumericVariableLink))
            {
                DoubleVariableData DoubleVariableData = new DoubleVariableData(firstGpoFile.Name);
                DoubleVariableData.Name = this.variableName;

                list.Add(DoubleVariableData);
            }
            else if (expectedType == typeof(GplStringVariableLink))
            {
                StringVariableData StringVariableData = new StringVariableData(firstGpoFile.Name);
                StringVariableData.Name = this.variableName;

                list.Add(StringVariableData);
            }
            else if (expectedType == typeof(GplStringVariableArrayLink))
            {
                for (int i = 0; i <= arrayDepth; i++)
                {
                    StringVariableData StringVariableData = new StringVariableData(firstGpoFile.Name);
                    StringVariableData.Name = this.variableName;
                    StringVariableData.IsArray = true;
                    StringVariableData.Index = i;

                    list.Add(StringVariableData);
                }
            }
            else if (expectedType == typeof(GplNumericVariableArrayLink))
            {
                for (int i = 0; i <= arrayDepth; i++)
                {
                    DoubleVariableData DoubleVariableData = new DoubleVariableData(firstGpoFile.Name);
                    DoubleVariableData.Name = this.variableName;
                    DoubleVariableData.IsArray = true;
                    DoubleVariableData.Index = i;

                    list.Add(DoubleVariableData);
                }
            }
            else if (expectedType == typeof(GplLocationArrayLink) || expectedType == typeof(GplPathLink))
            {
                // InitializeLocationData is called for every element, so each one starts from the
                // robot position read at that moment.
                for (int i = 0; i <= arrayDepth; i++)
                {
                    LocationData LocationData = new LocationData(firstGpoFile.Name);
                    LocationData.Name = this.variableName;
                    InitializeLocationData(LocationData);
                    LocationData.IsArray = true;
                    LocationData.Index = i;

                    list.Add(LocationData);
                }
            }
            else if (expectedType == typeof(GplPalletArrayLink))
            {
                for (int i = 0; i <= arrayDepth; i++)
                {
                    FrameData FrameData = new FrameData(firstGpoFile.Name);
                    FrameData.Name = this.variableName;
                    FrameData.FrameType = FrameType.PalletFrame;
                    FrameData.IsArray = true;
                    FrameData.Index = i;

                    list.Add(FrameData);
                }
            }

            // The file is referenced before the entries are added and is released only after it
            // has been saved, so the reference brackets the whole edit.
            gpoDataManager.ReferenceFile(project, firstGpoFile);

            gpoDataManager.AddData(project, firstGpoFile, list);

            gpoDataManager.SaveFile(project, firstGpoFile);
            gpoDataManager.DereferenceFile(project, firstGpoFile);

            // The handler runs only after the file has been saved and released.
            variableCreatedHandler(variableName);
        }

        private void InitializeLocationData(LocationData locationData)
        {
            // With an active controller, the position comes from its data logging info for the
            // selected robot; otherwise it comes from the robot descriptor context. In both paths
            // a failed read leaves CartesianLocation as the constructor set it.
            if (controllerHelper.IsActive)
            {
                int robotIndex = selectedRobotService.SelectedRobot;
                if (!controllerHelper.DataLoggingInfo.GetCartesianPosition(robotIndex, out GplTransform gplTransform))
                    return;

                locationData.CartesianLocation = gplTransform;
            }
            else
            {
                if (robotDescriptorContext.GetCurrentCartesianPosition(out GplTransform gplTransform))
                {
                    locationData.CartesianLocation = gplTransform;
                }
            }
        }
    }
}
