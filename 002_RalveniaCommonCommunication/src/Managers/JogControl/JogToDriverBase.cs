/*
 * Holds the state shared by every jog driver and raises change notifications for it: the jogging,
 * active, error and status flags, plus the robot number. Concrete drivers supply the jog moves and
 * the IsActive/IsComplete rules. They read IsJogging as the signal to keep running, which JogStop
 * and StopServer clear.
 */
#nullable disable
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using System;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    public abstract class JogToDriverBase : NotifierBase, IJogToDriver
    {
        private readonly ILanguageService languageService;

        private bool isJogging;
        private bool isJogThreadRunning;
        private string statusMessage;
        private bool isInError;
        private int robotNumber;

        public abstract bool IsActive { get; }
        public abstract bool IsComplete { get; }

        public abstract void PerformJogTo(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion);
        public abstract void PerformJogAbove(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion);

        public virtual int RobotNumber
        {
            get { return robotNumber; }
            set { UpdateValue(value, ref robotNumber); }
        }
        public virtual bool IsJogging
        {
            get { return isJogging; }
            set { UpdateValue(value, ref isJogging); }
        }
        public virtual bool IsJogActive
        {
            get { return isJogThreadRunning; }
            // Only a driver can set this flag; it tells whether the jog motion itself is running,
            // which can differ from IsJogging.
            protected set { UpdateValue(value, ref isJogThreadRunning); }
        }
        public virtual string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                // IsActive and IsComplete can be derived from the status text, so their
                // notifications are raised together with it, but only when UpdateValue reports a
                // change.
                if (UpdateValue(value, ref statusMessage))
                {
                    OnPropertyChanged(nameof(IsActive));
                    OnPropertyChanged(nameof(IsComplete));
                }
            }
        }
        public virtual bool IsInError
        {
            get { return isInError; }
            set { UpdateValue(value, ref isInError); }
        }

        public JogToDriverBase(ILanguageService languageService)
        {
            this.languageService = languageService;

            // Starts as an empty string rather than null, so code that searches the status text
            // has a string to work with before any jog has run.
            StatusMessage = string.Empty;
        }

        /// <summary>
        /// Only clears the flag; the running jog loop sees it on its next pass and winds down by
        /// itself.
        /// </summary>
        public void JogStop()
        {
            IsJogging = false;
        }
        public virtual void StopServer()
        {
            IsJogging = false;
        }

        protected string Translate(string languageKey)
        {
            return languageService.GetLanguageText(languageKey);
        }
        protected bool TryGetLanguageText<T>(T value, out string translation) where T: Enum
        {
            return languageService.TryGetLanguageText<T>(value, out translation);
        }
    }
}
