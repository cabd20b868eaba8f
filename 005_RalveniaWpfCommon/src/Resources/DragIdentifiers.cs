using System;

namespace Ralvenia.Wpf.Common.Resources
{
	/// <summary>
	/// Defines identifiers for drag data used throughout the application.
	/// </summary>
	internal static class DragIdentifiers
	{
		/// <summary>
		/// The name for VisionToolDragData.
		/// </summary>
		public const String VisionToolDragDataName = "VisionToolDrag";

		/// <summary>
		/// The name for GplProjectDragData.
		/// </summary>
		public const String GplProjectDragDataName = "GplProjectDrag";

		/// <summary>
		/// The name for GplFileDragData.
		/// </summary>
		public const String GplFileDragDataName = "GplFileDrag";

		/// <summary>
		/// Represents the statement being dragged from a statement definition.
		/// </summary>
		public const String StatementDefinitionDrag = "StatementDefinitionDrag";

		/// <summary>
		/// Represents the statement being dragged from a previously dragged statement.
		/// </summary>
		public const String StatementInstanceDrag = "StatementInstanceDrag";

		/// <summary>
		/// Represents the drag of GPO descriptor reference.
		/// </summary>
		public const String GpoReferenceDrag = "GpoReferenceDrag";

		/// <summary>
		/// Represents a resource to be dragged.
		/// </summary>
		public const String VisualResourceDrag = "VisualResource";

		/// <summary>
		/// Represents a the resource link hierarchy to be dragged.
		/// </summary>
		public const String VirtualResourceLinkHierarchyDrag = "VirtualResourceHierarchyLink";
	}
}
