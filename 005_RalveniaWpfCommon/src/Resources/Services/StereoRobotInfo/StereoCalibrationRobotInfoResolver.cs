/*
 * Builds stereoscopic calibration guidance from the robot model in the descriptor context: an
 * image path, translated setup lines with board offsets and a default joint position, a Cartesian
 * form of that position, and a twist angle. Every method reads the context's RobotDescriptor at
 * call time, so results follow whatever robot is currently described. Models are told apart
 * through KinematicSolverUtils checks where the first match wins, and camera 1 versus camera 2
 * picks between per-model constants. Failures during the default joint-position lookup are logged
 * and reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Processes.Vision.Stereoscopic;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.StereoRobotInfo
{
		public class StereoCalibrationRobotInfoResolver : IStereoCalibrationRobotInfoResolver
		{
				private readonly ILanguageService          languageService;
				private readonly ILogService               logService;
				private readonly ILogSource                logSource;
				private readonly IRobotDescriptorContext   robotDescriptorContext;

				public StereoCalibrationRobotInfoResolver(ILanguageService languageService, ILogService logService, IRobotDescriptorContext robotDescriptorContext)
				{
						this.languageService        = languageService;
						this.logService             = logService;
						// The log source is used only by GetDefaultPicturePosition to record
						// caught exceptions.
						this.logSource              = logService.GetLogSource(nameof(StereoCalibrationRobotInfoResolver));
						this.robotDescriptorContext = robotDescriptorContext;
				}

				public string GetImage(int cameraNumber)
				{
						// Any camera number other than 1, such as 0 or 3, maps to the downward
						// folder. The robot folder keeps the 400 name when the descriptor is null
						// or matches none of the checked models. Example: camera 2 on a C5 robot
						// gives "calibrations/downward/SollaRa c5.png".
						string cameraOrientation    = cameraNumber == 1 ? "forward" : "downward";
						string robotOrientation     = "SollaRa 400";
						var    robotDescriptor      = robotDescriptorContext.RobotDescriptor;

						if(robotDescriptor != null)
						{
								if(KinematicSolverUtils.IsPf3400Robot(robotDescriptor))
								{
										robotOrientation     = "SollaRa 3400";
								}
								else if(KinematicSolverUtils.IsC3Robot(robotDescriptor))
								{
										robotOrientation     = "SollaRa c3";
								}
								else if(KinematicSolverUtils.IsC5Robot(robotDescriptor))
								{
										robotOrientation     = "SollaRa c5";
								}
								else if(KinematicSolverUtils.IsC10Robot(robotDescriptor))
								{
										robotOrientation     = "SollaRa c10";
								}
						}

						return $"calibrations/{cameraOrientation}/{robotOrientation}.png";
				}

				/// <summary>
				/// Offset lines come first, then the default-position line. With no descriptor, an
				/// out-of-range camera or an unsupported model, both parts are empty, details is an
				/// empty array and the result is false.
				/// </summary>
				public bool GetSetupDetails(int cameraNumber, out string[] details)
				{
						var detailList = new List<string>();
						var offsets    = GetBoardOffsets(cameraNumber);

						detailList.AddRange(offsets);

						if(GetDefaultPicturePosition(cameraNumber, out var jointPosition))
						{
								// Joint values use one decimal and invariant culture, so the
								// separator is always '.', e.g. "175.0,-45.0,90.0,-45.0" for a
								// four-joint robot on camera 2.
								string defaultPosition = string.Format(Translate("PV_StereoCalibrationRobotInfoResolver_DefaultPosition"), string.Join(",", jointPosition.ToArray().Select(v => v.ToString("F1", System.Globalization.CultureInfo.InvariantCulture))));
								detailList.Add(defaultPosition);
						}

						details = detailList.ToArray();
						return details.Length > 0;
				}

				/// <summary>
				/// Both outputs stay null unless a default joint position exists and its conversion
				/// to Cartesian succeeds. The converted wrist pose is returned as is, and also
				/// composed with the negated ToolTransformation for picturePosition.
				/// </summary>
				public bool GetDefaultCartesianPicturePosition(int cameraNumber, out GplTransform picturePosition, out GplTransform picturePositionWithTool)
				{
						picturePosition       = null;
						picturePositionWithTool = null;

						bool success          = false;

						if(GetDefaultPicturePosition(cameraNumber, out var jointPosition))
						{
								success = robotDescriptorContext.ToCartesianPosition(jointPosition, out var wristPosition);

								if(success)
								{
										picturePositionWithTool = wristPosition;
										picturePosition         = wristPosition * -robotDescriptorContext.ToolTransformation;
								}
						}

						return success;
				}

				/// <summary>
				/// Gives 9 for a C10 with the small outer link, 6 for any other C10 or a C5, and 3
				/// otherwise, including a null descriptor. The camera number and direction do not
				/// change the result.
				/// </summary>
				public int GetDefaultTwistAngle(int cameraNumber, StereoscopicCalibrationCameraDirection direction)
				{
						var robotDescriptor = robotDescriptorContext.RobotDescriptor;

						if(robotDescriptor != null)
						{
								if(KinematicSolverUtils.IsC10Robot(robotDescriptor))
								{
										SolverRPRR.GetC10DescriptorDetails(robotDescriptor, out _, out _, out var link);

										if(link == C10OuterLink.Small)
										{
												return 9;
										}

										return 6;
								}
								else if(KinematicSolverUtils.IsC5Robot(robotDescriptor))
								{
										return 6;
								}
						}

						return 3;
				}

				/// <summary>
				/// Each supported model sets distances that are passed to translated format
				/// strings. A C5 matches its branch but sets nothing, so like PF400 or C3 sizes
				/// outside the listed ones it yields an empty array.
				/// </summary>
				private string[] GetBoardOffsets(int cameraNumber)
				{
						var robotDescriptor = robotDescriptorContext.RobotDescriptor;

						if(robotDescriptor == null)
						{
								return new string[0];
						}

						if(cameraNumber < 1 || cameraNumber > 2)
						{
								return new string[0];
						}

						int boardToCamera = 0;
						int boardToEdge1  = 0;
						int boardToEdge2  = 0;

						bool supportedDevice = false;

						if(KinematicSolverUtils.IsPf400Robot(robotDescriptor))
						{
								SolverPRRR.GetPF400DescriptorDetails(robotDescriptor, out _, out var size, out _, out _, out _);

								if(size == PF400Size.Standard || size == PF400Size.Standard1266)
								{
										supportedDevice = true;
										// Both cameras share a board-to-camera distance of 150;
										// only the two edge distances differ by camera.
										boardToCamera   = cameraNumber == 1 ? 150 : 150;
										boardToEdge1    = cameraNumber == 1 ? 270 : 115;
										boardToEdge2    = cameraNumber == 1 ? 115 :  95;
								}
						}
						else if(KinematicSolverUtils.IsPf3400Robot(robotDescriptor))
						{
								supportedDevice = true;
								boardToCamera   = cameraNumber == 1 ? 150 : 150;
								boardToEdge1    = cameraNumber == 1 ? 270 : 115;
								boardToEdge2    = cameraNumber == 1 ? 115 :  95;
						}
						else if(KinematicSolverUtils.IsC3Robot(robotDescriptor))
						{
								SolverPRRR.GetC3DescriptorDetails(robotDescriptor, out _, out var size, out _, out _, out _);

								if(size == C3Size.Standard || size == C3Size.Standard300)
								{
										supportedDevice = true;
										boardToCamera   = cameraNumber == 1 ? 150 : 150;
										boardToEdge1    = cameraNumber == 1 ? 270 : 115;
										boardToEdge2    = cameraNumber == 1 ? 115 :  95;
								}

						}
						else if(KinematicSolverUtils.IsC5Robot(robotDescriptor))
						{
						}
						else if(KinematicSolverUtils.IsC10Robot(robotDescriptor))
						{
								supportedDevice = true;
								boardToCamera   = cameraNumber == 1 ? 150 : 150;
								boardToEdge1    = cameraNumber == 1 ? 610 : 130;
								boardToEdge2    = cameraNumber == 1 ? 130 :  95;
						}

						if(!supportedDevice)
						{
								return new string[0];
						}

						return GetBoardOffsets(cameraNumber, boardToCamera, boardToEdge1, boardToEdge2);
				}

				/// <summary>
				/// Wraps the internal lookup so that any exception is logged and turned into false;
				/// callers should rely on the returned bool.
				/// </summary>
				private bool GetDefaultPicturePosition(int cameraNumber, out GplJointPosition jointPosition)
				{
						bool success     = false;
						jointPosition    = null;

						try
						{
								if(GetDefaultPicturePositionInternal(cameraNumber, out jointPosition))
								{
										success = true;
								}
						}
						catch(Exception ex)
						{
								logSource.Log(ex);
						}

						return success;
				}

				private bool GetDefaultPicturePositionInternal(int cameraNumber, out GplJointPosition jointPosition)
				{
						jointPosition = null;
						var robotDescriptor = robotDescriptorContext.RobotDescriptor;

						if(robotDescriptor == null)
						{
								return false;
						}

						if(cameraNumber < 1 || cameraNumber > 2)
						{
								return false;
						}

						// Stays null for model sizes without a template, which makes the method
						// return false below.
						GplJointPosition tempJointPosition = null;

						if(KinematicSolverUtils.IsPf400Robot(robotDescriptor))
						{
								SolverPRRR.GetPF400DescriptorDetails(robotDescriptor, out _, out var size, out _, out _, out _);

								if(size == PF400Size.Standard1266)
								{
										tempJointPosition = cameraNumber == 1 ? new GplJointPosition(175, -50, 105, -55) : new GplJointPosition(175, -45, 90, -45);
								}
								else if(size == PF400Size.Standard)
								{
										tempJointPosition = cameraNumber == 1 ? new GplJointPosition(175, -45, 90, -45) : new GplJointPosition(175, -45, 90, -45);
								}
						}
						else if(KinematicSolverUtils.IsPf3400Robot(robotDescriptor))
						{
								tempJointPosition = cameraNumber == 1 ? new GplJointPosition(175, -50, 105, -55) : new GplJointPosition(175, -45, 90, -45);
						}
						else if(KinematicSolverUtils.IsC3Robot(robotDescriptor))
						{
								SolverPRRR.GetC3DescriptorDetails(robotDescriptor, out _, out var size, out _, out _, out _);

								if(size == C3Size.Standard300)
								{
										tempJointPosition = cameraNumber == 1 ? new GplJointPosition(175, -50, 105, -55) : new GplJointPosition(175, -45, 90, -45);
								}
								else if(size == C3Size.Standard)
								{
										tempJointPosition = cameraNumber == 1 ? new GplJointPosition(175, -45, 90, -45) : new GplJointPosition(175, -45, 90, -45);
								}
						}
						else if(KinematicSolverUtils.IsC5Robot(robotDescriptor))
						{
								tempJointPosition = cameraNumber == 1 ? new GplJointPosition(-35, 350, 90, -55) : new GplJointPosition(-35, 300, 90, -55);
						}
						else if(KinematicSolverUtils.IsC10Robot(robotDescriptor))
						{
								tempJointPosition = cameraNumber == 1 ? new GplJointPosition(-40, 350, 90, 130) : new GplJointPosition(-40, 300, 90, 130);
						}

						if(tempJointPosition == null)
						{
								return false;
						}

						// Starts from the current robot position cut to JointCount, then
						// overwrites the first entries with the template. Example: a five-joint
						// robot on camera 2 of a standard PF400 gets (175, -45, 90, -45) and keeps
						// its current fifth joint. With fewer than four joints, only that many
						// template values are copied.
						var currentRobotPosition = robotDescriptorContext.RobotPosition.ToArray();
						var robotJointsSetting   = robotDescriptorContext.RobotDescriptor.JointCount;
						var currentRobotArray    = currentRobotPosition.Take(robotJointsSetting).ToArray();

						jointPosition            = new GplJointPosition(currentRobotArray);

						int dimensionToUse       = Math.Min(jointPosition.Length, tempJointPosition.Length);

						for(int i = 0; i < dimensionToUse; i++)
						{
								jointPosition[i] = tempJointPosition[i];
						}

						return jointPosition != null;
				}

				/// <summary>
				/// Resource keys are formed as the camera prefix plus number plus suffix, e.g.
				/// camera 2 gives "PV_StereoCalibrationRobotInfoResolver_Camera2_BoardToEdge1".
				/// Each translated text is used as a format string with the distance as its
				/// argument.
				/// </summary>
				private string[] GetBoardOffsets(int cameraNumber, int boardToCamera, int boardToEdge1, int boardToEdge2)
				{
						string cameraName     = "PV_StereoCalibrationRobotInfoResolver_Camera" + StringUtils.ToString(cameraNumber);

						string boardOffset1Name = cameraName + "_BoardToCamera";
						string boardOffset2Name = cameraName + "_BoardToEdge1";
						string boardOffset3Name = cameraName + "_BoardToEdge2";

						return new string[]
						{
							string.Format(Translate(boardOffset1Name), boardToCamera),
							string.Format(Translate(boardOffset2Name), boardToEdge1),
							string.Format(Translate(boardOffset3Name), boardToEdge2)
						};
				}

				/// <summary>
				/// Looks up display text for a resource key through the language service.
				/// </summary>
				private string Translate(string key)
				{
						return languageService.GetLanguageText(key);
				}
		}
}
