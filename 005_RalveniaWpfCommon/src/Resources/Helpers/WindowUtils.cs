using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralvenia.Wpf.Common.Resources.Helpers 
{
    public static class WindowUtils 
    {

        #region Methods 

        /// <summary>
        /// Falls back to the topmost visible window when none is active. Returns null if no window
        /// is visible.
        /// </summary>
        public static Window GetActiveWindow()
        {
            Window activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            if (activeWindow == null)
            {
                // If we don't have an active window then find the top most window that is visible
                activeWindow = Application.Current.Windows.OfType<Window>().Where((Window w) => { return w.IsVisible; }).OrderByDescending((Window w) => { return w.Topmost; }).FirstOrDefault();
            }

            return activeWindow;
        }

        /// <summary>
        /// Walks up the visual tree to the nearest cell or row and reports its edit state. The cell
        /// is checked before the row, so the innermost match wins.
        /// </summary>
        public static bool IsDataGridEditing(UIElement element)
        {
            // Start at the top of the UI element and look for a cell or row
            while (null != element)
            {
                if (element is DataGridCell || element is DataGridRow)
                {
                    break;
                }

                // A non-UIElement parent, such as a Visual3D, ends the walk and gives false.
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            // If we found a cell scan its editing status
            if (element is DataGridCell cell)
            {
                return cell.IsEditing;
            }

            // If we found a row scan its editing status
            if (element is DataGridRow row)
            {
                return row.IsEditing;
            }

            return false;
        }

        #endregion Methods
    }
}
