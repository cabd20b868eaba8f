/*
 * Shared helpers for commands that copy a value from a watch list entry back into the matching
 * variable of a project held in memory. IsValidArgument unwraps the watch item's monitoring handle
 * and reads the project name, file name and variable reference name from it. GetProjectFile finds
 * that project and file among the project manager's in-memory projects. UpdateDataValue writes the
 * item's bound value into the found data object. UpdateGpoFromWatchDirectCommand calls these three
 * in that order, passing each one's outputs to the next.
 */
using Communication = Ralvenia.Common.Communication;
using Ralvenia.Common.Communication.Managers.Monitoring.ProjectData;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using System.Linq;


namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal abstract class UpdateGpoFromWatchCommandBase : CommandBase
    {
        /// <summary>
        /// Source of MemoryProjects, the only place GetProjectFile searches.
        /// </summary>
        private readonly Communication.Managers.Projects.ProjectManager projectManager;

        public UpdateGpoFromWatchCommandBase(Communication.Managers.Projects.ProjectManager projectManager) {
            this.projectManager = projectManager;
        }

        /// <summary>
        /// Matches by exact string equality, and the first match wins if names repeat. It returns
        /// true only when both the project and the file are found.
        /// </summary>
        protected bool GetProjectFile(string projectName, string fileName, out GplProject project, out GplFile projectFile) {
            project = projectManager.MemoryProjects.FirstOrDefault(p => p.Name == projectName);
            // When the project is missing, both outputs are null.
            if (project == null) { 
                projectFile = null;
                return false;
            }

            projectFile = project.Files.FirstOrDefault(f => f.Name == fileName);
            // When the project is found but the file is not, project stays set and projectFile is
            // null, so callers must check the return value rather than project.
            if (projectFile == null) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the handle is one of the listed monitoring item types and its
        /// project is running. A false return can still fill the names: a DoubleVariableItem whose
        /// project has stopped sets all three names but returns false. A null item gives a null
        /// handle, null names and false.
        /// </summary>
        protected bool IsValidArgument(WatchItem item, 
            out Communication.Managers.Monitoring.MonitoringItemBase monitoringItem,
            out string projectName, out string fileName, out string variableName) {
            monitoringItem = item?.Handle;
            projectName = null;
            fileName = null;
            variableName = null;

            // The type tests run in this order, and the first one that matches decides which
            // fields are read and which IsProjectRunning value is returned.
            if (monitoringItem is CartesianLocationItem cli) {
                projectName = cli.ProjectName;
                fileName = cli.FileName;
                variableName = cli.Data.ReferenceName;

                return cli.IsProjectRunning;
            }

            if (monitoringItem is JointLocationItem ji) {
                projectName = ji.ProjectName;
                fileName = ji.FileName;
                variableName = ji.Data.ReferenceName;

                return ji.IsProjectRunning;
            }

            if (monitoringItem is DoubleVariableItem dvi) {
                projectName = dvi.ProjectName;
                fileName = dvi.FileName;
                variableName = dvi.Data.ReferenceName;

                return dvi.IsProjectRunning;
            }

            if (monitoringItem is IntegerVariableItem ivi) {
                projectName = ivi.ProjectName;
                fileName = ivi.FileName;
                variableName = ivi.Data.ReferenceName;

                return ivi.IsProjectRunning;
            }

            if (monitoringItem is StringVariableItem svi) {
                projectName = svi.ProjectName;
                fileName = svi.FileName;
                variableName = svi.Data.ReferenceName;

                return svi.IsProjectRunning;
            }

            if (monitoringItem is SingleVariableItem svii) {
                projectName = svii.ProjectName;
                fileName = svii.FileName;
                variableName = svii.Data.ReferenceName;

                return svii.IsProjectRunning;
            }

            if (monitoringItem is ReferenceFrameItem rfi) {
                projectName = rfi.ProjectName;
                fileName = rfi.FileName;
                variableName = rfi.Data.ReferenceName;

                return rfi.IsProjectRunning;
            }

            if (monitoringItem is PalletItem pi) {
                projectName = pi.ProjectName;
                fileName = pi.FileName;
                variableName = pi.Data.ReferenceName;

                return pi.IsProjectRunning;
            }

            if (monitoringItem is ProfileItem pri) {
                projectName = pri.ProjectName;
                fileName = pri.FileName;
                variableName = pri.Data.ReferenceName;

                return pri.IsProjectRunning;
            }

            if (monitoringItem is LocationItem li) {
                projectName = li.ProjectName;
                fileName = li.FileName;
                variableName = li.Data.ReferenceName;

                return li.IsProjectRunning;
            }

            // Any other handle type, or a null handle, ends here with all three names still null.
            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type of the monitoring item to the overload of SetDataValue
        /// typed for it. An item of an unlisted type is ignored without error. Each overload also
        /// checks that the data object is the matching data kind and writes nothing otherwise.
        /// </summary>
        protected void UpdateDataValue(GplProjectData variable, Communication.Managers.Monitoring.MonitoringItemBase parameter) {
            if (parameter is CartesianLocationItem cli) {
                SetDataValue(variable, cli);
                return;
            }

            if (parameter is DoubleVariableItem dvi) {
                SetDataValue(variable, dvi);
                return;
            }

            if (parameter is IntegerVariableItem ivi) {
                SetDataValue(variable, ivi);
                return;
            }

            if (parameter is SingleVariableItem svi) {
                SetDataValue(variable, svi);
                return;
            }

            if (parameter is StringVariableItem stvi) {
                SetDataValue(variable, stvi);
                return;
            }

            if (parameter is JointLocationItem ji) {
                SetDataValue(variable, ji);
                return;
            }

            if (parameter is ReferenceFrameItem rfi) {
                SetDataValue(variable, rfi);
                return;
            }

            if (parameter is LocationItem li) {
                SetDataValue(variable, li);
                return;
            }

            if (parameter is ProfileItem pri) {
                SetDataValue(variable, pri);
                return;
            }

            if (parameter is PalletItem pi) {
                SetDataValue(variable, pi);
                return;
            }
        }

        /// <summary>
        /// Cartesian and joint items both target LocationData, but they write different properties:
        /// CartesianLocation here and JointPosition below.
        /// </summary>
        private void SetDataValue(GplProjectData variable, CartesianLocationItem item) {
            if (variable is LocationData ld) {
                ld.CartesianLocation = item.BindingValue;
            }
        }

        /// <summary>
        /// Writes only when the data object is a DoubleVariableData; a mismatch is ignored.
        /// </summary>
        private void SetDataValue(GplProjectData variable, DoubleVariableItem item) {
            if (variable is DoubleVariableData ld) {
                ld.Value = item.BindingValue;
            }
        }

        private void SetDataValue(GplProjectData variable, IntegerVariableItem item) {
            if (variable is IntegerVariableData ld) {
                ld.Value = item.BindingValue;
            }
        }

        private void SetDataValue(GplProjectData variable, SingleVariableItem item) {
            if (variable is SingleVariableData ld) {
                ld.Value = item.BindingValue;
            }
        }

        private void SetDataValue(GplProjectData variable, StringVariableItem item) {
            if (variable is StringVariableData ld) {
                ld.Value = item.BindingValue;
            }
        }

        /// <summary>
        /// Joint values go into the same LocationData kind as Cartesian ones, into its
        /// JointPosition.
        /// </summary>
        private void SetDataValue(GplProjectData variable, JointLocationItem item) {
            if (variable is LocationData ld) {
                ld.JointPosition = item.BindingValue;
            }
        }

        /// <summary>
        /// Reference frames set the Offset of FrameData. Pallet items also write into FrameData,
        /// into its pallet fields.
        /// </summary>
        private void SetDataValue(GplProjectData variable, ReferenceFrameItem item) {
            if (variable is FrameData ld) {
                ld.Offset = item.BindingValue;
            }
        }

        /// <summary>
        /// One numeric BindingValue is read differently depending on Mode. ZClearance takes it as a
        /// float. Config takes it as an int, and the cast drops any fractional part, so 2.7 becomes
        /// 2. ZWorld is true for any nonzero value, such as 1 or -0.5, and false only for 0. Modes
        /// not listed write nothing.
        /// </summary>
        private void SetDataValue(GplProjectData variable, LocationItem item) {
            if (variable is LocationData ld) {
                switch (item.Mode) {
                    case LocationItemMode.ZClearance:
                        ld.ZClearance = (float)item.BindingValue;
                        break;
                    case LocationItemMode.Config:
                        ld.Config = (int)item.BindingValue;
                        break;
                    case LocationItemMode.ZWorld:
                        ld.ZWorld = item.BindingValue != 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern as LocationItem. Every field is written as a float except Straight, which
        /// becomes true for any nonzero value. Modes not listed leave the profile unchanged.
        /// </summary>
        private void SetDataValue(GplProjectData variable, ProfileItem item) {
            if (variable is ProfileData pd) {
                switch (item.Mode) {
                    case ProfileItemMode.Accel:
                        pd.Accel = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.Speed:
                        pd.Speed = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.Speed2:
                        pd.Speed2 = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.Decel:
                        pd.Decel = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.AccelRamp:
                        pd.AccelRamp = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.DecelRamp:
                        pd.DecelRamp = (float)item.BindingValue;
                        break;
                    case ProfileItemMode.Straight:
                        pd.Straight = item.BindingValue != 0;
                        break;
                    case ProfileItemMode.InRange:
                        pd.InRange = (float)item.BindingValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Pitches are written as floats. The max row, column and layer counts are cast to int,
        /// which drops any fraction, so 3.9 becomes 3.
        /// </summary>
        private void SetDataValue(GplProjectData variable, PalletItem item) {
            if (variable is FrameData pd) {
                switch (item.Mode) {
                    case PalletItemMode.PalletPitchRow:
                        pd.PalletPitchRow = (float)item.BindingValue;
                        break;
                    case PalletItemMode.PalletPitchColumn:
                        pd.PalletPitchColumn = (float)item.BindingValue;
                        break;
                    case PalletItemMode.PalletPitchLayer:
                        pd.PalletPitchLayer = (float)item.BindingValue;
                        break;
                    case PalletItemMode.PalletMaxRows:
                        pd.PalletMaxRows = (int)item.BindingValue;
                        break;
                    case PalletItemMode.PalletMaxColumns:
                        pd.PalletMaxColumns = (int)item.BindingValue;
                        break;
                    case PalletItemMode.PalletMaxLayers:
                        pd.PalletMaxLayers = (int)item.BindingValue;
                        break;
                }
            }
        }
    }
}
