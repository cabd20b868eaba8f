namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Routes drag and drop events on one element to handlers keyed by data format name.
    /// </summary>
    public class DropManager
    {
        private readonly FrameworkElement element;
        private readonly Dictionary<string, Action<FrameworkElement, DragEventArgs>> dropHandlers;
        private readonly Dictionary<string, Action<FrameworkElement, DragEventArgs>> dragOverHandlers;

        /// <summary>
        /// True only when exactly one non-empty path was dropped; the first path is still returned
        /// through the out value when more were dropped.
        /// </summary>
        public static bool GetFileExplorerDropInfo(DragEventArgs e, out string fileOrDirectoryName)
        {
            string[] fileDropFormats = (string[])e.Data.GetData(DataFormats.FileDrop);

            fileOrDirectoryName = fileDropFormats?.FirstOrDefault();

            return fileDropFormats != null && fileDropFormats.Length == 1 && !string.IsNullOrEmpty(fileOrDirectoryName);
        }

        /// <summary>
        /// True when file data is present and no entry is empty; an empty array also returns true.
        /// </summary>
        public static bool GetFileExplorerMultiDropInfo(DragEventArgs e, out string[] fileOrDirectoryNames)
        {
            fileOrDirectoryNames = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (fileOrDirectoryNames != null)
            {
                bool hasEmptyEntry = fileOrDirectoryNames.Any(f => string.IsNullOrEmpty(f));

                return !hasEmptyEntry;
            }

            return false;
        }

        /// <summary>
        /// Instantiate a drop manager allowing for drag and drop events on the provided element
        /// </summary>
        /// <param name="element">The element supporting drag and drop</param>
        public DropManager(FrameworkElement element)
        {
            this.element = element;

            dropHandlers = new Dictionary<string, Action<FrameworkElement, DragEventArgs>>();
            dragOverHandlers = new Dictionary<string, Action<FrameworkElement, DragEventArgs>>();

            // AllowDrop must be set or WPF never raises DragOver or Drop on the element.
            this.element.AllowDrop = true;
            this.element.Drop += Element_Drop;
            this.element.DragOver += Element_DragOver;
        }

        /// <summary>
        /// Instantiate a drop manager allowing for the given drag and drop events on the provided element
        /// </summary>
        /// <param name="element">The element supporting drag and drop</param>
        /// <param name="dataNames">The names of the drop data to catch</param>
        /// <param name="performDrop">The action to take when the drop occurs</param>
        /// <param name="performDragOver">The action to take when the drag over occurs</param>
        public DropManager(FrameworkElement element, string[] dataNames, Action<FrameworkElement, DragEventArgs> performDrop, Action<FrameworkElement, DragEventArgs> performDragOver = null)
            : this(element)
        {
            AddHandler(dataNames, performDrop, performDragOver);
        }

        /// <summary>
        /// Instantiate a drop manager allowing for the given drag and drop events on the provided element
        /// </summary>
        /// <param name="element">The element supporting drag and drop</param>
        /// <param name="dataName">The name of the drop data to catch</param>
        /// <param name="performDrop">The action to take when the drop occurs</param>
        /// <param name="performDragOver">The action to take when the drag over occurs</param>
        public DropManager(FrameworkElement element, string dataName, Action<FrameworkElement, DragEventArgs> performDrop, Action<FrameworkElement, DragEventArgs> performDragOver = null)
            : this(element)
        {
            AddHandler(dataName, performDrop, performDragOver);
        }

        /// <summary>
        /// Each format may be registered only once; Dictionary.Add throws on a duplicate name. A
        /// null drag-over handler is allowed.
        /// </summary>
        public void AddHandler(string dataName, Action<FrameworkElement, DragEventArgs> performDrop, Action<FrameworkElement, DragEventArgs> performDragOver = null)
        {
            dropHandlers.Add(dataName, performDrop);
            dragOverHandlers.Add(dataName, performDragOver);
        }

        /// <summary>
        /// Stops at the first duplicate name and throws, leaving the earlier names of the array
        /// registered.
        /// </summary>
        public void AddHandler(string[] dataNames, Action<FrameworkElement, DragEventArgs> performDrop, Action<FrameworkElement, DragEventArgs> performDragOver = null)
        {
            foreach (string dataName in dataNames)
            {
                AddHandler(dataName, performDrop, performDragOver);
            }
        }

        private void Element_Drop(object sender, DragEventArgs e)
        {
            // When several formats are present, the first matching registered key wins in
            // dictionary order.
            string handlerName = dropHandlers.Keys.FirstOrDefault(dh => e.Data.GetDataPresent(dh));

            // Data with no registered format is refused, so the drop does nothing.
            if (string.IsNullOrEmpty(handlerName))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            dropHandlers[handlerName].Invoke(element, e);
        }

        private void Element_DragOver(object sender, DragEventArgs e)
        {
            // Matches against drop handler keys; both dictionaries always share the same keys, so
            // the drag-over lookup cannot miss.
            string handlerName = dropHandlers.Keys.FirstOrDefault(dh => e.Data.GetDataPresent(dh));

            if (string.IsNullOrEmpty(handlerName))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // Copy is set before the custom handler runs, so the handler can still override the
            // effect.
            e.Effects = DragDropEffects.Copy;

            dragOverHandlers[handlerName]?.Invoke(element, e);

            // Marked handled so the Copy effect is not reset by further handling up the tree.
            e.Handled = true;
        }
    }
}
