using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Services.Licensing
{
	/// <summary>
	/// Represents a service for managing application licensing.
	/// </summary>
	public interface IApplicationLicenseService : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets a value indicating the server's license hash identifier (emitted from the server).
		/// </summary> 
		string ServerLicenseIdentifier { get; }

		/// <summary>
		/// Gets a value indicating the active license key.
		/// </summary> 
		string LicenseKey { get; }

		/// <summary>
		/// Gets a value indicating whether the application is licensed.
		/// </summary>
		bool IsLicensed { get; }

		/// <summary>
		/// Gets a value indicating whether the application has a trial license.
		/// </summary>
		bool IsTrialLicense { get; }
		
		/// <summary>
		/// Gets a value indicating the number of days left before a trial license expires.
		/// </summary>
		int DaysLeftInTrialLicense { get; }
		
		/// <summary>
		/// Gets the value indicating whether the application is uninstalled.
		/// </summary>
		bool IsUnInstalled { get; }
		
		/// <summary>
		/// Gets the uninstall license key to re-install the application.
		/// </summary>
		string UnInstallKey { get; }
		
		/// <summary>
		/// An array of the network names.
		/// </summary>
		string[] NetworkNames { get; }
		
		/// <summary>
		/// Installs a license key.
		/// </summary>
		/// <param name="licenseKey">The license key.</param>
		void InstallKey(string licenseKey);
		
		/// <summary>
		/// Uninstalls a license key.
		/// </summary>
		bool UnInstall();
		
		/// <summary>
		/// Associates the application to the specified network.
		/// </summary>
		/// <param name="network">The network.</param>
		void AssociateNetwork(string network);
	}
}
