using System;

namespace Ralvenia.Wpf.Common.Resources
{
	/// <summary>
	/// Defines resource identifiers for settings used throughout the application.
	/// </summary>
	public static class SettingsIdentifiers
	{
		/// <summary>
		/// The name of the WindowState setting.
		/// </summary>
		public const String WindowState = "WindowState";
		
		/// <summary>
		/// The name of the WindowWidth setting.
		/// </summary>
		public const String WindowWidth = "WindowWidth";
		
		/// <summary>
		/// The name of the WindowHeight setting.
		/// </summary>
		public const String WindowHeight = "WindowHeight";

		/// <summary>
		/// The name of the WindowLeft setting.
		/// </summary>
		public const String WindowLeft = "WindowLeft";

		/// <summary>
		/// The name of the WindowTop setting.
		/// </summary>
		public const String WindowTop = "WindowTop";

		/// <summary>
		/// The name of the WindowState_Vision setting.
		/// </summary>
		public const String WindowState_Vision = "WindowState_Vision";

		/// <summary>
		/// The name of the 'Layout_Calvobex' setting.
		/// </summary>
		public const String Layout_CALVOBEX = "Layout_Calvobex";

		/// <summary>
		/// The name of the 'Layout_PV' setting.
		/// </summary>
		public const String Layout_PV = "Layout_PV";
		
		/// <summary>
		/// Number indicating user added repositories.
		/// </summary>
		public const String ProjectManager_User_Repository_Count = "CALVOBEX_RepositoryCount";
		
		/// <summary>
		/// Value describing an added repository.
		/// </summary>
		public const String ProjectManager_User_Repository_Alias = "CALVOBEX_Repository_Alias_{0}";
		
		/// <summary>
		/// Location of an added repository.
		/// </summary>
		public const String ProjectManager_User_Repository_Location = "CALVOBEX_Repository_Location_{0}";

        /// <summary>
        /// The name of the toolbar visibility setting for the controller.
        /// </summary>
        public const String ToolbarVisibility_Controller_CALVOBEX = "ToolbarVisibility_Controller_CALVOBEX";

        /// <summary>
        /// The name of the toolbar visibility setting for the vision application.
        /// </summary>
        public const String ToolbarVisibility_Vision_CALVOBEX = "ToolbarVisibility_Vision_CALVOBEX";

        /// <summary>
        /// Represents the default controller IP address.
        /// </summary>
        public const String DefaultControllerIPAddress = "DefaultControllerIpAddress";

        /// <summary>
        /// Represents the preconfigured controller ipaddress for full automation pieces of hardware. Uses PEBase.dll.
        /// </summary>
        public const String PVControllerAddress = "RobotControllerAddress";

        /// <summary>
        /// Represents the preconfigured vision sensor ipaddress for full automation pieces of hardware. Uses PEBase.dll.
        /// </summary>
        public const String PVVisionServerAddress = "DefaultVisionServerAddress";
    }
}
