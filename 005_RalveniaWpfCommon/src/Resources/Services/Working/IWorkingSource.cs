using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Services.Working
{
    /// <summary>
    /// Defines a contract for Working source.
    /// </summary>
    public interface IWorkingSource : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        bool IsRunning { get; }

        /// <summary>
        /// Holds the inverse of IsRunning, so the two can be bound without a converter. A change to
        /// one needs a change notice for both.
        /// </summary>
        bool IsNotRunning { get; }

        #endregion Properties
    }
}
