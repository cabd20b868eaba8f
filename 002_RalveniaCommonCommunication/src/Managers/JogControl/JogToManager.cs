using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    /// Manages jogging to a location.
    /// </summary>
    public class JogToManager : ManagerControllerBase
    {
        #region Members

        /// <summary>
        /// Defines an object to guard access and prevent access.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// Defines the list of references.
        /// </summary>
        private readonly List<Guid> references;

        /// <summary>
        /// Defines the driver.
        /// </summary>
        private readonly IJogToDriver jogToDriver;

        /// <summary>
        /// The directory resolver.
        /// </summary>
        private IDirectoryResolver directoryResolver;

        /// <summary>
        /// The robot number field is set but not read; RobotNumber goes through the driver.
        /// </summary>
        private int robotNumber;
        private bool straightLineMotion;
        private LocationData destination;
        private GplTransform resolvedCartesianPosition;
        private bool isJogging;
        private string statusMessage;
        private bool isInError;
        #endregion

        #region Events

        /// <summary>
        /// Raised before the manager is dereferenced.
        /// </summary>
        public event EventHandler<EventArgs> BeforeManagerDereferenced;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the directory resolver.
        /// </summary>
        public IDirectoryResolver DirectoryResolver
        {
            get => this.directoryResolver;
            set => this.UpdateValue(value, ref this.directoryResolver);
        }

        /// <summary>
        /// The robot index to jog.
        /// </summary>
        public int RobotNumber
        {
            get => jogToDriver.RobotNumber;
            set => jogToDriver.RobotNumber = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to perform a straight line motion.
        /// </summary>
        public bool StraightLineMotion
        {
            get => this.straightLineMotion;
            set => this.UpdateValue(value, ref this.straightLineMotion);
        }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        public LocationData Destination
        {
            get => this.destination;
            set => this.UpdateValue(value, ref this.destination);
        }

        /// <summary>
        /// Gets or sets the resolved cartesian position.
        /// </summary>
        public GplTransform ResolvedCartesianPosition
        {
            get => this.resolvedCartesianPosition;
            set => this.UpdateValue(value, ref this.resolvedCartesianPosition);
        }

        /// <summary>
        /// Gets a value indicating whether the system is jogging.
        /// </summary>
        public bool IsJogging => jogToDriver.IsJogging;

        /// <summary>
        /// Gets a value indicating whether the jog is active.
        /// </summary>
        public bool IsJogActive => jogToDriver.IsJogActive;

        /// <summary>
        /// Gets the jog status message.
        /// </summary>
        public string StatusMessage => jogToDriver.StatusMessage;

        /// <summary>
        /// Gets a value indicating whether jogging is active.
        /// </summary>
        public bool IsActive => jogToDriver.IsActive;

        /// <summary>
        /// Gets a value indicating whether jogging has completed.
        /// </summary>
        public bool IsComplete => jogToDriver.IsComplete;

        /// <summary>
        /// Gets a value indicating whether jogging is in error.
        /// </summary>
        public bool IsInError => jogToDriver.IsInError;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JogToManager"/> class.
        /// </summary>
        public JogToManager(ILanguageService languageService, ILogService logService, ControllerHelper controller, ProjectManager projectManager, ExecutionManager executionManager)
            : base(languageService, logService, controller, nameof(JogToManager), false)
        {
            this.lockObject = new object();
            this.references = new List<Guid>();
            this.robotNumber = 1;
            this.statusMessage = string.Empty;

            // A default resolver is set so the driver's resolver callback never returns null
            // unless a caller sets it to null.
            DirectoryResolver = new DefaultDirectoryResolver();

            this.jogToDriver = new JogToControllerDriver(
                languageService,
                projectManager,
                executionManager,
                controller,
                () => DirectoryResolver
                );

            // Driver property changes are passed on under the same name, so bindings to the
            // manager's properties update.
            this.jogToDriver.PropertyChanged += JogToDriver_PropertyChanged;
        }

        public JogToManager(ILanguageService languageService, ILogService logService, ControllerHelper controller, IJogToDriver driver)
            : base(languageService, logService, controller, nameof(JogToManager), false)
        {
            this.lockObject = new object();
            this.references = new List<Guid>();
            this.robotNumber = 1;
            this.statusMessage = string.Empty;

            DirectoryResolver = new DefaultDirectoryResolver();

            this.jogToDriver = driver;

            this.jogToDriver.PropertyChanged += JogToDriver_PropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a new reference.
        /// </summary>
        public Guid GetReference()
        {
            var reference = Guid.NewGuid();

            // The lock guards the list, because references can be taken and released from
            // different threads.
            lock (this.lockObject)
            {
                this.references.Add(reference);
            }

            return reference;
        }

        /// <summary>
        /// Removes a reference.
        /// </summary>
        /// <param name="reference">The reference returned from the <see cref="GetReference" /> method.</param>
        public void RemoveReference(Guid reference)
        {
            var stopServer = false;

            lock (this.lockObject)
            {
                // Removing an unknown or duplicate reference does nothing, but the count is still
                // checked and may stop the server.
                this.references.Remove(reference);

                // Check there are no more references.
                stopServer = this.references.Count == 0;
            }

            if (stopServer)
            {
                // Override to clean up required managers.
                this.OnBeforeManagerDereferenced();

                // Stop the heartbeat.
                this.BeginInvoke(this.StopServer);
            }
        }

        /// <summary>
        /// Starts jogging.
        /// </summary>
        public void JogStart()
        {
            // Ignore when jogging.
            if (this.IsJogging)
            {
                // The check and the set below are not atomic, so two calls at the same moment
                // could both start a jog.
                return;
            }

            // The flag is set before queuing, so repeated calls are ignored while the task is
            // waiting to run.
            jogToDriver.IsJogging = true;

            var task = new Action(() =>
            {
                // Destination and position are read when the task runs, not when JogStart is
                // called.
                jogToDriver.PerformJogTo(Destination, ResolvedCartesianPosition, StraightLineMotion);
            });

            BeginInvoke(task);
        }

        public void JogAboveStart()
        {
            // Ignore when jogging.
            if (IsJogging)
            {
                return;
            }

            jogToDriver.IsJogging = true;

            var task = new Action(() =>
            {
                jogToDriver.PerformJogAbove(Destination, ResolvedCartesianPosition, StraightLineMotion);
            });

            BeginInvoke(task);
        }

        /// <summary>
        /// Stops jogging.
        /// </summary>
        public void JogStop()
        {
            jogToDriver.JogStop();
        }

        /// <summary>
        /// Stops the heart beat server.
        /// </summary>
        private void StopServer()
        {
            jogToDriver.StopServer();
        }

        /// <summary>
        /// Raises the <see cref="BeforeManagerDereferenced" /> event.
        /// </summary>
        private void OnBeforeManagerDereferenced()
        {
            this.BeforeManagerDereferenced?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when a change made withing the jog to driver.
        /// </summary>
        private void JogToDriver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion
    }
}
