using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    public class JogControlManager : ManagerControllerBase
    {
        // ====================================================================================================
        // FIELDS
        // ====================================================================================================
        private readonly BackgroundMonitor        backgroundMonitorAutoUpdate;
        private readonly BackgroundMonitor        backgroundMonitorJog;
        private readonly IJogDriver               jogDriver;
        private readonly object                   lockObject;
        private readonly List<string>             availableRobots;
        private readonly List<string>             availableAxes;
        private readonly List<double>             torquePercentage;
        private readonly List<double>             dutyCyclePercentages;
        private readonly List<GplJointPosition>   jointPositions;
        private readonly List<GplTransform>       toolTransforms;
        private GplTransform                      cartesianPosition;
        private GplTransform                      toolTransform;
        private GplJointPosition                  jointPosition;
        private bool?                             lastJogMode;
        private JogMode                           activeJogMode;
        private int                               lastRobotIndex;
        private int                               selectedRobotIndex;
        private int                               selectedAxisIndex;
        private int                               systemSpeed;
        private string                            systemSpeedDescription;
        private int                               jogSpeed;
        private int                               jogDirection;
        private string                            jogSpeedDescription;
        private PowerAutoExecStates               powerStatus;
        private string                            powerStatusDescription;
        private string                            jogErrorDescription;
        private bool                              isHomed;
        private bool                              driverReset;
        
        // ====================================================================================================
        // PROPERTIES
        // ====================================================================================================
        public bool IsJoggingAvailable { get { return jogDriver.IsActive; } }

        public string[] AvailableRobots
        {
            get
            {
                lock( lockObject )
                    return availableRobots.ToArray();
            }
            set
            {
                lock( lockObject )
                {
                    // Only update if list actually changes
                    if ( !value.SequenceEqual( availableRobots ) )
                    {
                        availableRobots.Clear();
                        availableRobots.AddRange( value );
                        // The index is reset to 0 even when the new list is empty. Getters guard
                        // against that, and SelectedRobotName then returns an empty string.
                        selectedRobotIndex = 0;
                        OnPropertyChanged( "AvailableRobots" );
                        OnPropertyChanged( "SelectedRobotName" );
                        OnPropertyChanged( "SelectedRobotIndex" );
                    }
                }
            }
        }
        
        public int SelectedRobotIndex
        {
            get { return selectedRobotIndex; }
            set
            {
                // Do not update if robot index isn't valid
                if ( value < 0 || value >= AvailableRobots.Length )
                    return;

                if ( UpdateValue( value, ref selectedRobotIndex, "SelectedRobotIndex" ) )
                {
                    OnPropertyChanged( "SelectedRobotName" );
                }
            }
        }

        public string SelectedRobotName
        {
            get
            {
                string[] robots = AvailableRobots;
                if ( selectedRobotIndex < 0 || selectedRobotIndex >= robots.Length )
                    return String.Empty;
                
                return robots[ selectedRobotIndex ];
            }
            // An unknown name gives -1 from IndexOf, which the index setter ignores, so the
            // previous selection stays.
            set { SelectedRobotIndex = Array.IndexOf( AvailableRobots, value ); }
        }

        public string[] AvailableAxes
        {
            get
            {
                lock( lockObject )
                    return availableAxes.ToArray();
            }
            set
            {
                lock( lockObject )
                {
                    if ( UpdateList( value, availableAxes, "AvailableAxes" ) )
                    {
                        OnPropertyChanged( "SelectedAxisName" );
                    }
                }
            }
        }

        public int SelectedAxisIndex
        {
            get { return selectedAxisIndex; }
            set
            {
                // There is no range check here, so any index is stored. The name getter returns an
                // empty string for out-of-range values.
                if ( UpdateValue( value, ref selectedAxisIndex, "SelectedAxisIndex" ) )
                {
                    OnPropertyChanged( "SelectedAxisName" );
                    OnPropertyChanged( "IsAxisSelected" );
                }
            }
        }

        public string SelectedAxisName
        {
            get
            {
                string[] axes = AvailableAxes;
                if ( selectedAxisIndex < 0 || selectedAxisIndex >= axes.Length )
                    return String.Empty;
                
                return axes[ selectedAxisIndex ];
            }
            // Unlike robots, an unknown axis name does set the index to -1, meaning "no axis
            // selected".
            set { SelectedAxisIndex = Array.IndexOf( AvailableAxes, value ); }
        }

        /// <summary>
        /// Idle mode hands control back to the computer, so no axis counts as selected even if an
        /// index is stored.
        /// </summary>
        public bool IsAxisSelected { get { return !IsIdleMode && SelectedAxisIndex >= 0; } }

        public JogMode ActiveJogMode
        {
            get { return activeJogMode; }
            set
            {
                if ( UpdateValue( value, ref activeJogMode, "ActiveJogMode" ) )
                {
                    OnPropertyChanged( "IsFreeMode" );
                    OnPropertyChanged( "IsWorldMode" );
                    OnPropertyChanged( "IsIdleMode" );
                    OnPropertyChanged( "IsJointMode" );
                    OnPropertyChanged( "IsToolMode" );
                }
            }
        }

        /// <summary>
        /// Indicates whether the driver has notified that it supports jogging in Free mode.
        /// </summary>
        public bool CanFreeMode
        {
            get { return IsModeAvailable( JogMode.Free ); }
        }

        public bool IsFreeMode
        {
            get { return ActiveJogMode == JogMode.Free; }
        }

        /// <summary>
        /// Indicates whether the driver has notified that it supports jogging in Tool mode.
        /// </summary>
        public bool CanToolMode
        {
            get { return IsModeAvailable( JogMode.Tool ); }
        }

        public bool IsToolMode
        {
            get { return ActiveJogMode == JogMode.Tool; }
        }

        /// <summary>
        /// Indicates whether the driver has notified that it supports jogging in World mode.
        /// </summary>
        public bool CanWorldMode
        {
            get { return IsModeAvailable( JogMode.World ); }
        }

        public bool IsWorldMode
        {
            get { return ActiveJogMode == JogMode.World ; }
        }

        /// <summary>
        /// Indicates whether the driver has notified that it supports jogging in Idle mode.
        /// </summary>
        public bool CanIdleMode
        {
            get { return IsModeAvailable( JogMode.Idle ); }
        }

        public bool IsIdleMode
        {
            get { return ActiveJogMode == JogMode.Idle; }
        }

        /// <summary>
        /// Indicates whether the driver has notified that it supports jogging in Joint mode.
        /// </summary>
        public bool CanJointMode
        {
            get { return IsModeAvailable( JogMode.Joint ); }
        }

        public bool IsJointMode
        {
            get { return ActiveJogMode == JogMode.Joint; }
        }
        
        public int SystemSpeed
        {
            get { return systemSpeed; }
            set { UpdateValue( value, ref systemSpeed, "SystemSpeed" ); }
        }

        public string SystemSpeedDescription
        {
            get { return systemSpeedDescription; }
            set { UpdateValue( value, ref systemSpeedDescription, "SystemSpeedDescription" ); }
        }

        public int JogSpeed
        {
            get { return jogSpeed; }
            set { UpdateValue( value, ref jogSpeed, "JogSpeed" ); }
        }
        
        public string JogSpeedDescription
        {
            get { return jogSpeedDescription; }
            set { UpdateValue( value, ref jogSpeedDescription, "JogSpeedDescription" ); }
        }
        
        public PowerAutoExecStates PowerStatus
        {
            get { return powerStatus; }
            set
            {
                if ( UpdateValue( value, ref powerStatus, "PowerStatus" ) )
                {
                    OnPropertyChanged( "CanControlModesChange" );
                }
            }
        }

        public string PowerStatusDescription
        {
            get { return powerStatusDescription; }
            set { UpdateValue( value, ref powerStatusDescription, "PowerStatusDescription" ); }
        }

        /// <summary>
        /// Indicates whether the power status is in a valid state to support any control mode changes.
        /// Using a property instead of multiple enumerates so GUI clients only need to monitor single
        /// property change.
        /// </summary>
        public bool CanControlModesChange
        {
            get
            {
                // If GPL is ready, that is normal, but if in virtual mode, the state will be in a weird
                // iteration to indicate different things are happening for virtual robots when switching
                // between modes. Either state is fine to make switching modes.
                return ( PowerStatus == PowerAutoExecStates.GPLReady )
                    || ( PowerStatus == PowerAutoExecStates.VirtualMCPJogMode );
            }
        }

        public string JogErrorDescription
        {
            get{ return jogErrorDescription; }
            set
            {
                if ( UpdateValue( value, ref jogErrorDescription, "JogErrorDescription" ) )
                {
                    OnPropertyChanged( "HasJogError" );
                }
            }
        }
        
        /// <summary>
        /// Null and empty both mean "no error". UpdateGplState assigns the controller's error text
        /// on every poll.
        /// </summary>
        public bool HasJogError { get { return !String.IsNullOrEmpty( JogErrorDescription ); } }

        public GplTransform CartesianPosition
        {
            get
            {
                lock( lockObject )
                    return cartesianPosition;
            }
            set
            {
                lock( lockObject )
                    UpdateValue( value, ref cartesianPosition, "CartesianPosition" );
            }
        }

        public GplTransform ToolTransform
        {
            get
            {
                lock( lockObject )
                    return toolTransform;
            }
            set
            {
                lock( lockObject )
                    UpdateValue( value, ref toolTransform, "ToolTransform" );
            }
        }
        
        public GplTransform[] ToolTransforms
        {
            get
            {
                lock( lockObject )
                    return toolTransforms.ToArray();
            }
            set
            {
                lock( lockObject )
                    UpdateList( value, toolTransforms, "ToolTransforms" );
            }
        }
        
        public GplJointPosition JointPosition
        {
            get
            {
                lock( lockObject )
                    return jointPosition;
            }
            set
            {
                lock( lockObject )
                    UpdateValue( value, ref jointPosition, "JointPosition" );
            }
        }

        public GplJointPosition[] JointPositions
        {
            get
            {
                lock( lockObject )
                    return jointPositions.ToArray();
            }
            set
            {
                lock( lockObject )
                    UpdateList( value, jointPositions, "JointPositions" );
            }
        }

        public double[] TorquePercentage
        {
            get
            {
                lock( lockObject )
                    return torquePercentage.ToArray();
            }
            set
            {
                lock( lockObject )
                    UpdateList( value, torquePercentage, "TorquePercentage" );
            }
        }

        public double[] DutyCyclePercentages
        {
            get
            {
                lock( lockObject )
                    return dutyCyclePercentages.ToArray();
            }
            set
            {
                lock( lockObject )
                    UpdateList( value, dutyCyclePercentages, "DutyCyclePercentages" );
            }
        }

        public bool IsHomed
        {
            get { return isHomed; }
            set { UpdateValue( value, ref isHomed, "IsHomed" ); }
        }

        // ====================================================================================================
        // CONSTRUCTORS
        // ====================================================================================================
        public JogControlManager( ILanguageService languageService, ILogService logService, ControllerHelper controller )
            : this( languageService, logService, new JogControllerDriver( languageService, controller ), controller )
        {
            
        }
        
        public JogControlManager( ILanguageService languageService, ILogService logService, IJogDriver jogDriver, ControllerHelper controller )
            : base( languageService, logService, controller, "JogControlManager", false )
        {
            // The status poll runs every 500 ms and the jog service every 200 ms. Jog commands are
            // repeated faster than status refreshes so a held jog keeps being serviced between
            // polls.
            backgroundMonitorAutoUpdate = new BackgroundMonitor( logService, PerformAutoUpdate );
            backgroundMonitorAutoUpdate.Interval = 500;
            // This monitor is started only by Jog for non-Free modes and stopped by JogStop, by an
            // invalid selection, or when the manager is disabled.
            backgroundMonitorJog = new BackgroundMonitor( logService, PerformJogUpdate );
            backgroundMonitorJog.Interval = 200;

            availableRobots = new List<string>();
            availableAxes = new List<string>();
            cartesianPosition = new GplTransform();
            toolTransform = new GplTransform();
            // Four joint values are used as the placeholder both here and when the display is
            // reset after a disconnect.
            jointPosition = new GplJointPosition( 4 );

            torquePercentage = new List<double>();
            dutyCyclePercentages = new List<double>();
            jointPositions = new List<GplJointPosition>();
            toolTransforms = new List<GplTransform>();
            lockObject = new object();
            this.jogDriver = jogDriver;
            // The handler only raises a flag. The next auto-update poll sees it and reloads the
            // robot list, jog info and speeds on the monitor thread, not inside the driver's
            // event.
            this.jogDriver.DriverUpdated += (sender, args) => { driverReset = true; };
            lastRobotIndex = -1;
            selectedRobotIndex = -1;
            selectedAxisIndex = 0;
            // The default jog speed is 25, which is above the 5 threshold, so the first
            // description uses the default speed text.
            jogSpeed = 25;
            PowerStatus = PowerAutoExecStates.NotConnected;
            // Robot 0 means no free-joint suffix is added, only the power state text.
            UpdateStatusMessage( 0 );
            CanPause = true;
        }

        // ====================================================================================================
        // PUBLIC METHODS
        // ====================================================================================================
        public void EnablePower()
        {
            ChangePowerState( true );
        }

        public void DisablePower()
        {
            ChangePowerState( false );
        }

        public void SetComputerControl()
        {
            SetJogMode( JogMode.Idle );
        }

        public void SetWorldMode()
        {
            SetJogMode( JogMode.World );
        }

        public void SetToolMode()
        {
            SetJogMode( JogMode.Tool );
        }

        public void SetJointMode()
        {
            SetJogMode( JogMode.Joint );
        }

        public void SetFreeMode()
        {
            SetJogMode( JogMode.Free );
        }

        public void JogStart_PositiveDirection()
        {
            Jog( 1 );
        }

        public void JogStart_NegativeDirection()
        {
            Jog( -1 );
        }

        public void JogStop()
        {
            Action jogInit = ( () =>
            {
                backgroundMonitorJog.Stop();
                jogDriver.JogStop();
            } );

            BeginInvoke( jogInit );
        }

        public void SetSystemSpeed( int speed )
        {
            Action setSystemSpeed = ( () =>
            {
                jogDriver.SetSystemSpeed( speed );
            } );
            
            BeginInvoke( setSystemSpeed );
        }

        public void HomeRobot()
        {
            Action homeRobot = ( () =>
            {
                jogDriver.HomeRobot();
                backgroundMonitorAutoUpdate.Refresh();
            } );

            BeginInvoke( homeRobot );
        }
        
        // ====================================================================================================
        // PROTECTED METHODS
        // ====================================================================================================
        protected override void OnEnable()
        {
            jogDriver.Enable();
            // Setting the reset flag forces a full status initialization on the first poll.
            // Clearing lastJogMode makes UpdateGplState re-adopt the controller's mode and axis.
            driverReset = true;
            lastJogMode = null;
            ActiveJogMode = JogMode.Unknown;
            backgroundMonitorAutoUpdate.Start();
            backgroundMonitorAutoUpdate.Refresh();
        }

        protected override void OnDisable()
        {
            backgroundMonitorJog.Stop();
            if ( jogDriver.IsActive )
                jogDriver.JogStop();
            jogDriver.Disable();
            backgroundMonitorAutoUpdate.Stop();
            // Empty lists raise change notifications so bound screens clear. SelectedRobotIndex =
            // -1 is then ignored by its range check, while SelectedAxisIndex = -1 does take
            // effect.
            AvailableRobots = new string[0];
            AvailableAxes = new string[0];
            SelectedRobotIndex = -1;
            SelectedAxisIndex = -1;
            IsHomed = false;
        }
        
        // ====================================================================================================
        // PRIVATE METHODS
        // ====================================================================================================
        private void PerformJogUpdate()
        {
            // Don't jog if driver isn't active (not connected)
            if ( !jogDriver.IsActive || IsPaused )
                return;
            
            // Perform service routine on each jog command iteration
            jogDriver.JogService( JogSpeed, jogDirection );
        }
        
        private void PerformAutoUpdate()
        {
            // If pausing, do not update for now
            if ( IsPaused )
                return;

            // If driver reset, then we need to refresh the status labels
            if ( driverReset )
            {
                driverReset = false;
                InitializeStatus();
            }

            // Refresh with latest status for active variables
            UpdateStatus();
        }

        private void InitializeStatus()
        {
            // We want to try and load the robot names so we can be able to select something
            // in case with a robot listing, particularly if a robot is not selected, we want to
            // have one selected.
            UpdateRobotListing();

            // Initialize the jog settings
            UpdateJogInfo();
            UpdateSpeedDisplay();

            // Notify JogControl enabled/disabled state
            OnPropertyChanged( "IsJoggingAvailable" );
        }
        
        private void UpdateStatus()
        {
            // The driver numbers robots from one, while the index starts at zero. With no
            // selection the index is -1, so robot becomes 0, and per-robot reads are skipped. The
            // all-robot joint and tool refreshes still run because they iterate over the listing
            // themselves.
            int robot = selectedRobotIndex + 1;

            if ( jogDriver.IsActive )
            {
                if ( robot > 0 )
                {
                    UpdateCartesianDisplay( robot );
                    UpdateTorquePercentages( robot );
                    UpdateDutyCycle( robot );
                    UpdateGplState( robot );
                    UpdateSpeedDisplay();
                }

                UpdateAllRobotJointPositions( robot );
                // Tool transforms for all robots are refreshed here, including the selected
                // robot's ToolTransform. UpdateToolDisplay is not called on this path.
                UpdateAllRobotToolTransforms( robot );
            }
            else
            {
                // When the driver is inactive, the displays fall back to six zeroed torque and
                // duty-cycle entries and NotConnected on every poll.
                InitializeDefaultStatusLabels();
            }
        }

        private void UpdateRobotListing()
        {
            // Current available options
            var robotNames = new List<string>();
            if ( jogDriver.IsActive )
            {
                string[] robots = jogDriver.GetAvailableRobots();
                robotNames.AddRange( robots );
            }

            // Update available robots
            AvailableRobots = robotNames.ToArray();
        }

        private void UpdateJogInfo()
        {
            int robot = SelectedRobotIndex + 1;

            if ( jogDriver.IsActive && robot > 0 )
            {
                SelectedRobotName = jogDriver.GetRobotName( robot );
                // Axis names depend on both robot and mode, so this has to run after ActiveJogMode
                // is current.
                AvailableAxes = jogDriver.GetAvailableModeText( ActiveJogMode, robot );
            }
            else
            {
                // An empty name is not in the list, so the index setter ignores it and leaves the
                // robot selection unchanged.
                SelectedRobotName = "";
                SelectedAxisIndex = -1;
                ActiveJogMode = JogMode.Unknown;
            }
        }

        private void UpdateSpeedDisplay()
        {
            UpdateJogSpeedDisplay();
            UpdateSystemSpeedDisplay();
        }

        private void UpdateJogSpeedDisplay()
        {
            int robot = selectedRobotIndex;

            if ( jogDriver.IsActive && robot >= 0 )
            {
                int speed = JogSpeed;
                
                // Speeds greater than 5% we will consider it as a jerk.  If speeds are being
                // adjusted, we want to make use of knowing what to call it...
                if ( speed > 5 || !jogDriver.SupportsIncrementalJogMode )
                {
                    // Completely arbitrary matching to high-speed to anything above 5%
                    JogSpeedDescription = String.Format( Translate( "Common_JogSpeedMode_Default" ), speed );
                }
                else
                {
                    // Using an incremental mode, get the option that's selected
                    // The number is always one based, so selected axis index must be > -1
                    int selectedAxis = SelectedAxisIndex >= 0 ? SelectedAxisIndex + 1 : 0;
                    
                    // We won't display anything before a selection is made...
                    if ( selectedAxis > 0 )
                    {
                        switch ( ActiveJogMode )
                        {
                            case JogMode.Tool:
                            case JogMode.World:
                                
                                // Choose the correct string notation based on the axis that's selected
                                // (high values are rotational, and low values are linear...)
                                string txtLinearOrAngular = ( selectedAxis <= 3 ) ?
                                    "Common_JogSpeedMode_IncrementalMode_Linear" : "Common_JogSpeedMode_IncrementalMode_Angular";
                            
                                // The index is zero-based here, so one is added for the driver's
                                // robot number.
                                double cartesianIncrement = jogDriver.GetJogCartesianIncrement( robot + 1, speed );
                                JogSpeedDescription = String.Format( Translate( txtLinearOrAngular ), cartesianIncrement );
                                break;
                            
                            case JogMode.Joint:
                            
                                // Always rotational jog mode when jogging joints
                                double jointIncrement = jogDriver.GetJogJointIncrement( robot + 1, selectedAxis, speed );
                                JogSpeedDescription = String.Format( Translate( "Common_JogSpeedMode_IncrementalMode_Angular" ), jointIncrement );
                                break;
                            
                            case JogMode.Free:
                                JogSpeedDescription = Translate( "Common_JogSpeedMode_FreeMode" );
                                break;
                            
                            default:
                                JogSpeedDescription = String.Format( Translate( "Common_JogSpeedMode_Default" ), speed );
                                break;
                        }
                    }
                    else
                    {
                        JogSpeedDescription = Translate( "Common_JogSpeedMode_IncrementalMode" );
                    }
                }
            }
        }

        private void UpdateSystemSpeedDisplay()
        {
            int robot = selectedRobotIndex;
            if ( jogDriver.IsActive && robot >= 0 )
            {
                int systemSpeedPercentage = jogDriver.GetSystemSpeed();
                SystemSpeed = systemSpeedPercentage;
                SystemSpeedDescription = String.Format( Translate( "Common_SystemSpeed_Summary" ), systemSpeedPercentage );
            }
        }

        private void InitializeDefaultStatusLabels()
        {
            var torquePercentages = new List<double>();
            var dutyCycles = new List<double>();
            
            for ( int i = 0; i < 6; i++ )
            {
                torquePercentages.Add( 0 );
                dutyCycles.Add( 0 );
            }

            CartesianPosition = new GplTransform();
            ToolTransform = new GplTransform();
            JointPosition = new GplJointPosition( 4 );
            
            TorquePercentage = torquePercentages.ToArray();
            DutyCyclePercentages = dutyCycles.ToArray();

            if ( String.IsNullOrEmpty( JogSpeedDescription ) )
                JogSpeedDescription = String.Format( Translate( "Common_JogSpeedMode_Default" ), JogSpeed );
            
            if ( String.IsNullOrEmpty( SystemSpeedDescription ) )
                SystemSpeedDescription = String.Format( Translate( "Common_SystemSpeed_Summary" ), 50 );

            PowerStatus = PowerAutoExecStates.NotConnected;
            UpdateStatusMessage( 0 );
        }

        private void UpdateCartesianDisplay( int robot )
        {
            GplTransform info;
            if ( jogDriver.GetCartesianPosition( robot, out info ) )
                CartesianPosition = info;
        }

        private void UpdateToolDisplay( int robot )
        {
            GplTransform info;
            if ( jogDriver.GetToolTransform( robot, out info ) )
                ToolTransform = info;
        }

        private void UpdateAllRobotJointPositions( int selectedRobot )
        {
            int robotCount = AvailableRobots.Length;
            bool succeeded = true;
            var infos = new List<GplJointPosition>();
            
            // Robots are queried in listing order, numbered from one. A single failed read stops
            // the loop and keeps the previous array, so the all-robot array is never partly
            // updated. The selected robot's single value may still have been refreshed before the
            // failure.
            for ( int i = 0; i < robotCount; i++ )
            {
                int robot = i + 1;
                GplJointPosition info;
                succeeded = jogDriver.GetJointPosition( robot, out info );
                
                // No reason to keep going if it fails, the driver reported a failure
                if ( !succeeded )
                    break;
                
                // Track selected robot...
                if ( selectedRobot == robot )
                {
                    JointPosition = info;
                }
                
                // Keep track of all robot positions...
                infos.Add( info );
            }
            
            // If all information was retrieved successfully, we can update the information
            if ( succeeded )
                JointPositions = infos.ToArray();
        }

        private void UpdateAllRobotToolTransforms( int selectedRobot )
        {
            int robotCount = AvailableRobots.Length;
            bool succeeded = true;
            var infos = new List<GplTransform>();
            
            for ( int i = 0; i < robotCount; i++ )
            {
                int robot = i + 1;
                GplTransform info;
                succeeded = jogDriver.GetToolTransform( robot, out info );
                
                // No reason to keep going if it fails, the driver reported a failure
                if ( !succeeded )
                    break;
                
                // Track selected robot...
                if ( selectedRobot == robot )
                {
                    ToolTransform = info;
                }
                
                // Keep track of all robot positions...
                infos.Add( info );
            }
            
            // If all information was retrieved successfully, we can update the information
            if ( succeeded )
                ToolTransforms = infos.ToArray();
        }
        
        private void UpdateTorquePercentages( int robot )
        {
            double[] percentages;
            if ( jogDriver.ReadTorquePercentages( robot, out percentages ) )
                TorquePercentage = percentages;
        }

        private void UpdateDutyCycle( int robot )
        {
            double[] percentages;
            // The copy keeps the stored list independent of the array the driver returned.
            if ( jogDriver.ReadDutyCyclePercentages( robot, out percentages ) )
                DutyCyclePercentages = percentages.ToArray();
        }

        private void UpdateGplState( int robot )
        {
            // Update locally tracked power state and status message
            PowerStatus = jogDriver.ReadState( robot );
            UpdateStatusMessage( robot );

            // If not able to control the modes, force controller back into idle to
            // prevent complications with jogging while not home
            if ( !CanControlModesChange )
                jogDriver.SetJogMode( JogMode.Idle );
            
            // Update local jog mode state
            bool isValid;
            JogMode mode;
            int axis;
            string error;
            bool homed;
            jogDriver.GetControllerJogModeState( out isValid, out mode, out axis, out error, out homed );

            // Need to set static variables if they have not yet been touched
            if ( lastJogMode == null )
            {
                lastJogMode = isValid;
                ActiveJogMode = mode;
                SelectedAxisIndex = axis;
                UpdateJogInfo();
            }

            // When robot changes, need to update other variables
            if ( lastRobotIndex != robot )
            {
                UpdateJogInfo();
                lastRobotIndex = robot;
            }

            // Update jog info if it's different status than before...
            if ( lastJogMode != isValid || mode != ActiveJogMode )
            {
                lastJogMode = isValid;
                ActiveJogMode = mode;
                UpdateJogInfo();
            }

            // Update error message and homed status
            JogErrorDescription = error;
            IsHomed = homed;
        }

        private void ChangePowerState( bool enable )
        {
            Action powerState = ( () =>
            {
                jogDriver.ChangePowerState( enable );
            } );

            BeginInvoke( powerState );
        }

        private bool IsModeAvailable( JogMode mode )
        {
            return jogDriver.IsActive && jogDriver.AvailableJogModes.Contains( mode );
        }

        private void SetJogMode( JogMode jogMode )
        {
            // Do not allow changing mode if control modes are disabled, or if
            // mode in question is not available/supported
            if ( !CanControlModesChange || !IsModeAvailable( jogMode ) )
                return;
            
            Action setMode = ( () =>
            {
                jogDriver.SetJogMode( jogMode );
                // Refresh asks the status monitor for an early poll, so the screen shows the new
                // mode without waiting for the 500 ms interval.
                backgroundMonitorAutoUpdate.Refresh();
            } );
            
            BeginInvoke( setMode );
        }
        
        /// <summary>
        /// Jogging has been set to occur, translate to all of the correct methods that are being triggered.
        /// Only jog at a higher rate than the automatically refreshing function so there's no overlaps and delays
        /// </summary>
        private void Jog( int direction )
        {
            int robot = selectedRobotIndex + 1;
            // Robot and axis numbers sent to the driver are one-based, so selected indexes are
            // shifted by one. An unset axis index of -1 becomes 0 here and still passes the axis
            // >= 0 check; an unset robot index of -1 becomes 0 and fails the robot >= 1 check,
            // which stops any running jog instead.
            int axis = selectedAxisIndex + 1;
            
            // If axis is -1, it means it's not in an available state
            if ( axis >= 0 && robot >= 1 )
            {
                // If free mode has not given an axis, use the robot axis as free mode jog (negative values are reserved for robot jogging...)
                if ( ActiveJogMode == JogMode.Free )
                {
                    // In Free mode the first axis entry maps to -1 and the rest shift down by one.
                    // Example: with entries 1, 2, 3, the value 1 becomes -1, 2 becomes 1 and 3
                    // becomes 2. Negative values are reserved for jogging the whole robot.
                    if ( axis == 1 )
                        axis = -1;
                    else
                        axis--;
                }

                // Initialize connection to jog this specific robot/axis combo
                jogDriver.JogInitialize( robot, axis );

                // Begin jogging
                jogDirection = direction;

                // If free mode is selected, it does not use JogService within a repeated monitor and can only be done once
                if ( ActiveJogMode == JogMode.Free )
                {
                    // Use repeated calls in a row to attempt to immediately trigger
                    // the jog flag and make the jog a little more responsive
                    Action jogFree = ( () =>
                    {
                        JogFreeMode();
                    } );
                    
                    BeginInvoke( jogFree );
                }
                else
                {
                    backgroundMonitorJog.Start();
                }
            }
            else
            {
                // Stop jogging
                backgroundMonitorJog.Stop();
            }
        }
        
        /// <summary>
        /// Enabling free-mode jogging incorrectly requires the exact same call three times in a row.
        /// This call needs to be retained so the functionality can be guaranteed and the docent2
        /// has not broken the support for it yet.
        /// </summary>
        private void JogFreeMode()
        {
            // The same service call is sent three times in a row on purpose, so free-mode jogging
            // is triggered. Reducing the count changes how the driver responds.
            for ( int i = 0; i < 3; i++ )
                jogDriver.JogService( JogSpeed, jogDirection );
        }

        private void UpdateStatusMessage( int robot )
        {
            string text = jogDriver.GetPowerStateStatusMessage( PowerStatus );

            var messageText = new StringBuilder();
            messageText.Append( text );

            // The list of free joints is shown only in Free mode and only for a selected robot.
            if ( robot > 0 && ActiveJogMode == JogMode.Free )
            {
                string freeJointMessage = BuildFreeJointMessage( robot );
                if ( !String.IsNullOrEmpty( freeJointMessage ) )
                    messageText.Append( freeJointMessage );
            }

            PowerStatusDescription = messageText.ToString();
        }

        private string BuildFreeJointMessage( int robot )
        {
            var result = new StringBuilder();
            int freeJointMask = jogDriver.ReadFreeJointMask( robot );
            // A zero mask produces an empty string, so the caller appends nothing to the power
            // status text.
            if ( freeJointMask != 0 )
            {
                // Free Joints: X (joint numbers that are free)...

                result.AppendLine();
                result.Append( Translate( "Common_JogControlManager_FreeJoints" ) );

                // The loop walks the low eight bits of the mask, from bit value 1 up to 128, and
                // reports them as joints 1 to 8. Example: a mask of 5 (binary 101) yields "1, 3".
                // Bits above the eighth are ignored.
                int bitMask = 1; // this is bit 1
                bool append_comma = false;
                for ( int i = 0; i < 8; i++ )
                {
                    if ( ( freeJointMask & bitMask ) == bitMask )
                    {
                        // append a comma only if we already have a list of joints...
                        if ( append_comma )
                            result.Append( ", " );

                        result.Append( ( i + 1 ).ToString() );
                        append_comma = true;
                    }
                    bitMask *= 2; // next bit...
                }
            }
            return result.ToString();
        }
    }
}
