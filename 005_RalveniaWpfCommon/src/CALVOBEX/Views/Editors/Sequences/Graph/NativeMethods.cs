/*
 * Exposes four Win32 calls for taking the desktop window's device context, querying its
 * capabilities and releasing it, with every handle passed as an int.
 */
using System.Runtime.InteropServices; 

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Graph 
{ 
    public static class NativeMethods 
    { 
        [DllImport("User32.dll")] public static extern int GetDesktopWindow(); 
        /// <summary>
        /// Each device context taken here must be given back through ReleaseDC with the same window
        /// handle.
        /// </summary>
        [DllImport("User32.dll")] public static extern int GetWindowDC(int hWnd); 
        [DllImport("User32.dll")] public static extern int ReleaseDC(int hWnd, int hDc);
        [DllImport("GDI32.dll")] public static extern int GetDeviceCaps(int hdc, int nIndex); 
    } 
}
