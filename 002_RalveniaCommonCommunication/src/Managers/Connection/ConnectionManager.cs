/*
 * Tracks one robot controller connection and publishes what the controller reports about itself.
 * Connect and Disconnect only build actions and pass them to the inherited BeginInvoke. The
 * connect action reads the controller's name, version, vision address, safety zone support and
 * force support. It then hands UpdateAvailableRobots to a separate BackgroundExecutor, which waits
 * for the servo before it fills the robot descriptors. Disconnect and OnDisable empty the
 * descriptors, and controller connection events are forwarded through ConnectionStateChanged only
 * while the manager is subscribed, from OnEnable until OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Connection
{
    public class ConnectionManager: ManagerControllerBase
    {
        /// <summary>
        /// Filled only by UpdateAvailableRobots and emptied by Disconnect and OnDisable; read
        /// through RobotDescriptors.
        /// </summary>
        private readonly List<RobotDescriptor> robotDescriptors;
        /// <summary>
        /// Separate executor that runs UpdateAvailableRobots, the step that can block for up to 60
        /// seconds waiting on the servo.
        /// </summary>
        private readonly BackgroundExecutor initializationSequenceMonitoringExecutor;

        private string controllerName;
        private string controllerVersion;
        private string visionAddress;
        private bool safetyZoneSupport;
        private bool forceSupport;

        public event Action<bool> ConnectionStateChanged;

        public string ControllerName
        {
            get { return controllerName; }
            private set { UpdateValue(value, ref controllerName, "ControllerName"); }
        }

        public string ControllerVersion
        {
            get { return controllerVersion; }
            private set { UpdateValue(value, ref controllerVersion, "ControllerVersion"); }
        }
        
        public string VisionAddress
        {
            get { return visionAddress; }
            private set { UpdateValue(value, ref visionAddress, "VisionAddress"); }
        }

        public RobotDescriptor[] RobotDescriptors
        {
            // The getter copies the list, so callers get a snapshot and cannot change the stored
            // descriptors through it.
            get { return robotDescriptors.ToArray(); }
            private set { UpdateList(value, robotDescriptors, "RobotDescriptors"); }
        }

        public bool SafetyZoneSupport 
        { 
            get { return safetyZoneSupport; }
            private set { UpdateValue(value, ref safetyZoneSupport, "SafetyZoneSupport"); }
        }

        public bool ForceSupport
        {
            get { return forceSupport; }
            private set { UpdateValue(value, ref forceSupport, "ForceSupport"); }
        }
        
        public ConnectionManager(ILanguageService languageService, ILogService logService, ControllerHelper controller)
            : base(languageService, logService, controller, "ConnectionManager", false)
        {
            robotDescriptors = new List<RobotDescriptor>();
            initializationSequenceMonitoringExecutor = new BackgroundExecutor(logService);
        }

        public void Connect(string address)
        {
            // Order matters: the system, network and force values are read only after
            // Controller.Connect returns, and robot discovery is started last.
            Action action = new Action(() =>
                {
                    Controller.Connect(address, 1402);

                    ControllerName = Controller.SystemInfo.ControllerName;
                    ControllerVersion = Controller.SystemInfo.ControllerVersion;
                    VisionAddress = Controller.NetworkInfo.RalveniaVisionIPAddress;

                    UpdateSafetyZoneSupport();

                    ForceSupport = Controller.ForceInfo.IsForceSupported;

                    // Robot discovery is handed to the other executor rather than called inline
                    // because it first waits for servo readiness.
                    initializationSequenceMonitoringExecutor.BeginInvoke(UpdateAvailableRobots);
                });

            BeginInvoke(action);
        }

        public void Disconnect()
        {
            Action action = new Action(() =>
                {
                    Controller.Disconnect();
                    // Only the descriptors are reset here; name, version, vision address, safety
                    // zone and force flags keep the values read on the last connect.
                    RobotDescriptors = new RobotDescriptor[] { };
                });

            BeginInvoke(action);
        }

        public void UpdateVisionServerAddress(string address)
        {
            Action action = new Action(() =>
            {
                // The new address is written and the parameter database saved to disk, then
                // VisionAddress is read back from the controller rather than taken from the
                // argument, so it shows what the controller actually holds.
                Controller.NetworkInfo.RalveniaVisionIPAddress = address;
                Controller.SaveParameterDatabase(ParameterSaveOperation.WriteToDisk);
                VisionAddress = Controller.NetworkInfo.RalveniaVisionIPAddress;
            });

            BeginInvoke(action);
        }

        /// <summary>
        /// This method waits until the servo is ready.
        /// </summary>
        /// <returns>
        /// False if the Controller is not active or if the timeout has expired.
        /// </returns>
        private bool WaitForServoInitialization()
        {
            // Polls every 100 ms. The sleep comes before the checks, so a servo that is already
            // ready returns true at once. A lost connection, or more than 60000 ms (60 s) elapsed,
            // returns false, after at most about 600 polls.
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            while (!Controller.AmplifierInfo.IsServoReady)
            {
                System.Threading.Thread.Sleep(100);
                
                if (!Controller.IsActive || 
                    stopwatch.ElapsedMilliseconds > 60000L)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// This methods updates robot descriptors for all the robots that the controller has.
        /// </summary>
        private void UpdateAvailableRobots()
        {
            // On timeout or disconnection the method returns without touching RobotDescriptors, so
            // the previous list stays in place.
            if (!WaitForServoInitialization()) return;
            
            List<RobotDescriptor> descriptors = new List<RobotDescriptor>();

            int numberOfRobots = Controller.SystemInfo.NumberOfRobots;

            // Controller robot numbers start at 1: with NumberOfRobots = 2 the loop asks for
            // descriptors 1 and 2. Zero robots yields an empty list.
            for (int i = 0; i < numberOfRobots; ++i)
            {
                RobotDescriptor r = Controller.RobotAxisInfo.GetRobotDescriptor(i + 1);
                descriptors.Add(r);
            }

            // Assigned once after the loop, so the property changes a single time with the full
            // set.
            RobotDescriptors = descriptors.ToArray();
        }

        private void UpdateSafetyZoneSupport()
        {
            bool exists;
            SafetyZoneConfiguration[] configurations;

            // Support is judged only by whether configuration 1 can be read; the configurations
            // returned are not used.
            exists = Controller.MiscellaneousInfo.ReadSafetyZoneConfiguration(1, out configurations);            
            SafetyZoneSupport = exists;
        }

        protected override void OnEnable()
        {
            // Subscribed before the base enable runs; OnDisable removes the same handler before
            // the base disable.
            Controller.ConnectionStateChanged += Controller_ConnectionStateChanged;
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            // Disable resets the descriptors and the safety zone flag; the other reported values
            // are left as they are.
            RobotDescriptors = new RobotDescriptor[] { };
            SafetyZoneSupport = false;

            Controller.ConnectionStateChanged -= Controller_ConnectionStateChanged;
            base.OnDisable();
        }
        

        private void Controller_ConnectionStateChanged(bool isConnected)
        {
            // The null check keeps the forward harmless when nothing is subscribed.
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(isConnected);
            }
        }
    }
}
