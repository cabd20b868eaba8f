using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed
{
  /// <summary>
  /// Settings for the robot to arm or fixed camera calibration
  /// </summary>
  internal class ArmOrFixedCalibrationSettings : RobotToCameraCalibrationSettings
  {
    #region Private Members

    /// <summary>
    /// The gripper mode
    /// </summary>
    private ArmOrFixedCalibrationGripperMode gripperMode;

    /// <summary>
    /// The vacuum signal number
    /// </summary>
    private int vacuumSignalNumber;

    /// <summary>
    /// The vacuum delay
    /// </summary>
    private int vacuumDelay;

    /// <summary>
    /// The extend signal number
    /// </summary>
    private int extendSignalNumber;

    /// <summary>
    /// The extend delay
    /// </summary>
    private int extendDelay;

    /// <summary>
    /// The approach height
    /// </summary>
    private double approachHeight;

    /// <summary>
    /// The servo open position
    /// </summary>
    private double servoOpenPosition;

    /// <summary>
    /// The servo close position
    /// </summary>
    private double servoClosePosition;

    /// <summary>
    /// The servo delay
    /// </summary>
    private int servoDelay;

    /// <summary>
    /// The robot pick position
    /// </summary>
    private GplLocation pickPosition;

    /// <summary>
    /// The refinement rotation
    /// </summary>
    private double refinementRotation;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the gripper mode.
    /// </summary>
    /// <value>
    /// The gripper mode.
    /// </value>
    public ArmOrFixedCalibrationGripperMode GripperMode
    {
      get { return gripperMode; }
      set { UpdateValue(value, ref gripperMode, "GripperMode"); }
    }

    /// <summary>
    /// Gets or sets the vacuum signal number.
    /// </summary>
    /// <value>
    /// The vacuum signal number.
    /// </value>
    public int VacuumSignalNumber
    {
      get { return vacuumSignalNumber; }
      set { UpdateValue(value, ref vacuumSignalNumber, "VacuumSignalNumber"); }
    }

    /// <summary>
    /// Gets or sets the vacuum delay.
    /// </summary>
    /// <value>
    /// The vacuum delay.
    /// </value>
    public int VacuumDelay
    {
      get { return vacuumDelay; }
      set { UpdateValue(value, ref vacuumDelay, "VacuumDelay"); }
    }

    /// <summary>
    /// Gets or sets the extend signal number.
    /// </summary>
    /// <value>
    /// The extend signal number.
    /// </value>
    public int ExtendSignalNumber
    {
      get { return extendSignalNumber; }
      set { UpdateValue(value, ref extendSignalNumber, "ExtendSignalNumber"); }
    }

    /// <summary>
    /// Gets or sets the extend delay.
    /// </summary>
    /// <value>
    /// The extend delay.
    /// </value>
    public int ExtendDelay
    {
      get { return extendDelay; }
      set { UpdateValue(value, ref extendDelay, "ExtendDelay"); }
    }

    /// <summary>
    /// Gets or sets the approach height.
    /// </summary>
    /// <value>
    /// The approach height.
    /// </value>
    public double ApproachHeight
    {
      get { return approachHeight; }
      set { UpdateValue(value, ref approachHeight, "ApproachHeight"); }
    }

    /// <summary>
    /// Gets or sets the servo open position.
    /// </summary>
    /// <value>
    /// The servo open position.
    /// </value>
    public double ServoOpenPosition
    {
      get { return servoOpenPosition; }
      set { UpdateValue(value, ref servoOpenPosition, "ServoOpenPosition"); }
    }

    /// <summary>
    /// Gets or sets the close of the servo position.
    /// </summary>
    /// <value>
    /// The servo close position.
    /// </value>
    public double ServoClosePosition
    {
      get { return servoClosePosition; }
      set { UpdateValue(value, ref servoClosePosition, "ServoClosePosition"); }
    }

    /// <summary>
    /// Gets or sets the servo delay.
    /// </summary>
    /// <value>
    /// The servo delay.
    /// </value>
    public int ServoDelay
    {
      get { return servoDelay; }
      set { UpdateValue(value, ref servoDelay, "ServoDelay"); }
    }

    /// <summary>
    /// Gets or sets the robot pick position.
    /// </summary>
    /// <value>
    /// The pick position.
    /// </value>
    public GplLocation PickPosition
    {
      get { return pickPosition; }
      set { UpdateValue(value, ref pickPosition, "PickPosition"); }
    }

    /// <summary>
    /// Gets or sets the refinement rotation.
    /// </summary>
    /// <value>
    /// The refinement rotation.
    /// </value>
    public double RefinementRotation
    {
      get { return refinementRotation; }
      set { UpdateValue(value, ref refinementRotation, "RefinementRotation"); }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ArmOrFixedCalibrationSettings"/> class.
    /// </summary>
    /// <param name="languageService">The language service.</param>
    /// <param name="logService">The log service.</param>
    /// <param name="settingsService">The settings service.</param>
    public ArmOrFixedCalibrationSettings(ILanguageService languageService, ILogService logService, ISettingsService settingsService) :
        base(languageService, logService, settingsService)
    {
      // Pointer is the default mode, and under it the gripper operations do nothing.
      gripperMode = ArmOrFixedCalibrationGripperMode.Pointer;
      vacuumSignalNumber = 13;
      vacuumDelay = 500;
      // extendSignalNumber keeps its default of 0, meaning no extend hardware, until a value is
      // set.
      extendDelay = 500;
      approachHeight = 50;
      servoOpenPosition = 135;
      servoClosePosition = 110;
      servoDelay = 500;
      refinementRotation = 45;
      // A new pick position is created so the command never dereferences null before a position is
      // taught.
      pickPosition = new GplLocation();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();

      // Load settings
      gripperMode = GetSetting<ArmOrFixedCalibrationGripperMode>("GripperMode", ArmOrFixedCalibrationGripperMode.Pointer);
      // Stored values override the constructor defaults; the fallbacks here repeat those defaults
      // so a missing key behaves like a fresh instance.
      vacuumSignalNumber = GetSetting<int>("VacuumSignalNumber", 13);
      vacuumDelay = GetSetting<int>("VacuumDelay", 500);
      // PickPosition is not loaded here, so it keeps whatever value it held before Initialize ran.
      extendSignalNumber = GetSetting<int>("ExtendSignalNumber", 0);
      extendDelay = GetSetting<int>("ExtendDelay", 500);
      approachHeight = GetSetting<double>("ApproachHeight", 50);
      servoOpenPosition = GetSetting<double>("ServoOpenPosition", 135);
      servoClosePosition = GetSetting<double>("ServoClosePosition", 110);
      servoDelay = GetSetting<int>("ServoDelay", 500);
      refinementRotation = GetSetting<double>("RefinementRotation", 45);
    }

    /// <summary>
    /// Records this instance.
    /// </summary>
    public override void Record()
    {
      base.Record();

      // Save settings
      SetSetting<ArmOrFixedCalibrationGripperMode>("GripperMode", gripperMode);
      // PickPosition is not written here, so changes to it are not kept by Record.
      SetSetting<int>("VacuumSignalNumber", vacuumSignalNumber);
      SetSetting<int>("VacuumDelay", vacuumDelay);
      SetSetting<int>("ExtendSignalNumber", extendSignalNumber);
      SetSetting<int>("ExtendDelay", extendDelay);
      SetSetting<double>("ApproachHeight", approachHeight);
      SetSetting<double>("ServoOpenPosition", servoOpenPosition);
      SetSetting<double>("ServoClosePosition", servoClosePosition);
      SetSetting<int>("ServoDelay", servoDelay);
      SetSetting<double>("RefinementRotation", refinementRotation);
    }

    #endregion
  }
}
