using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Notification
{
	/// <summary>
	/// Represents a service that displays notifications.
	/// </summary>
	public interface INotificationService
    {
		/// <summary>
		/// Displays an exception on the IDE UI.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <param name="beginInvoke">if set to <c>true</c> [begin invoke].</param>
		void DisplayError(Exception ex, Boolean beginInvoke = true);
	}
}
