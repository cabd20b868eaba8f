/*
 * Removes the minimize and maximize buttons from a WPF window's native title bar when
 * `CanMinimize` or `CanMaximize` is false. It does this once, as soon as the window's Win32 handle
 * exists. Both flags default to false, so both buttons are removed unless a caller sets them. Only
 * `OnSourceInitialized` reads the flags, so they must be set before the window is shown; later
 * changes do nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Ralvenia.Wpf.Common.Resources.Helpers 
{

    internal class DisplayWindow : Window 
    {

        #region Constants 

        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x00020000;
        private const int WS_MAXIMIZEBOX = 0x00010000;

        #endregion Constants

        #region Properties 

        public bool CanMinimize { get; set; }

        public bool CanMaximize { get; set; }

        #endregion Properties

        #region Methods 

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle is valid here because the native window has just been created.
            var handle = new WindowInteropHelper(this).Handle;
            var currentStyle = GetWindowLong(handle, GWL_STYLE);
            var newStyle = currentStyle;
            if (!CanMinimize)
            {
                newStyle &= ~WS_MINIMIZEBOX;
            }

            if (!CanMaximize)
            {
                newStyle &= ~WS_MAXIMIZEBOX;
            }

            // The style is written back only when a bit was actually cleared.
            if (newStyle != currentStyle)
            {
                SetWindowLong(handle, GWL_STYLE, newStyle);
            }
        }

        #endregion Methods
    }
}
