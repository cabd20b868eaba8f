using System;

namespace Ralvenia.Wpf.Common.Resources.Services.About
{
	/// <summary>
	/// Represents a service for the 'About' dialog.
	/// </summary>
	public interface IAboutService
	{
		/// <summary>
		/// Gets or sets the localized key for the application name, i.e. Ralvenia.CALVOBEX.App.Application.Name.
		/// </summary>
		String ApplicationNameKey { get; set; }

		/// <summary>
		/// Shows the about dialogue.
		/// </summary>
		void Show();
	}
}
