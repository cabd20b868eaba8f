/*
 * Declares a driver that jogs a robot to a taught location or above it, reports progress through
 * status properties and property-change notifications, and can be stopped.
 */
using System;
using System.ComponentModel;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    ///  The IJogToDriver interface.
    /// </summary>
    public interface IJogToDriver : INotifyPropertyChanged
    {
        /// <summary>
        /// Get a boolean property value, indicating whether the JogDriver is currently running.
        /// </summary>
        Boolean IsActive { get; }

        Int32 RobotNumber { get; set; }

        Boolean IsJogging { get; set; }

        Boolean IsJogActive { get; }

        String StatusMessage { get; }

        Boolean IsComplete { get; }

        Boolean IsInError { get; set; }

        /// <summary>
        /// Both jog methods take the destination's location data, its resolved Cartesian transform
        /// and a flag for straight-line motion.
        /// </summary>
        void PerformJogTo(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion);

        void PerformJogAbove(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion);

        void JogStop();

        void StopServer();
    }
}
