/*
 * Saves and restores a window's native placement (show state, normal bounds, minimized and
 * maximized positions) as a settings string. Save reads the placement from the window handle and
 * writes its eleven ints in a fixed order with `BinaryWriter`. It then Base64-encodes the bytes
 * and stores them under "WindowState_" plus the key. Restore reverses those steps, discarding data
 * of the wrong size before reading it in the same order. It then fixes up the header fields and
 * applies the placement. `WritePlacement` and `ReadPlacement` must list the fields in the same
 * order, or restored bounds land in the wrong fields.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public static class WindowLayoutUtils
    {
        #region Constants 

        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        /// <summary>
        /// Eleven ints cover the struct: length, flags, showCmd, two points and a rect, as the
        /// writer emits them.
        /// </summary>
        private const int PlacementDataSize = 11 * sizeof(int);

        #endregion Constants

        #region Structs 

        /// <summary>
        /// Structs default to sequential layout, so field order here is the order the native RECT
        /// is marshalled in.
        /// </summary>
        [Serializable]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }
        }

        [Serializable]
        private struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Three ints, two two-int points and a four-int rect make eleven ints, or 44 bytes, which
        /// `PlacementDataSize` relies on.
        /// </summary>
        [Serializable]
        private struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public RECT normalPosition;
        }

        #endregion Structs

        #region Methods 

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        public static void SaveWindowState(ISettingsService settingsService, Window window, string key)
        {
            var handle = (new WindowInteropHelper(window)).Handle;
            GetWindowPlacement(handle, out var placement);

            byte[] data;
            using (var mem = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mem))
                {
                    WritePlacement(writer, placement);
                    writer.Flush();
                    // `ToArray` runs after `Flush` so that every written int is in the copied
                    // bytes.
                    data = mem.ToArray();
                }
            }

            // The 44 bytes encode to a 60-character string (15 three-byte groups of 4 characters
            // each).
            var saved = System.Convert.ToBase64String(data, 0, data.Length);
            // Restore must be given the same key, since both methods build the setting name the
            // same way.
            settingsService.UpdateSetting("WindowState_" + key, saved);
        }

        public static void RestoreWindowState(ISettingsService settingsService, Window window, string key)
        {
            var saved = settingsService.GetSetting("WindowState_" + key, (string)null);
            if (saved == null)
            { return; }

            // A string that is not valid Base64 throws `FormatException` here, which reaches the
            // caller.
            var data = System.Convert.FromBase64String(saved);
            // Truncated or otherwise resized data is ignored rather than read partially.
            if (data.Length != PlacementDataSize)
            { return; }

            WINDOWPLACEMENT placement;
            using (MemoryStream mem = new MemoryStream())
            {
                mem.Write(data, 0, data.Length);
                // Writing leaves the position at the end; without rewinding, the first `ReadInt32`
                // would throw `EndOfStreamException`.
                mem.Seek(0, SeekOrigin.Begin);
                using (var reader = new BinaryReader(mem))
                {
                    placement = ReadPlacement(reader);
                }
            }

            var handle = (new WindowInteropHelper(window)).Handle;
            // `SetWindowPlacement` needs `length` set to the struct size, so the stored value is
            // replaced rather than trusted.
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            // A window saved minimized comes back normal; any other show command, such as
            // maximized, is kept.
            placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
            SetWindowPlacement(handle, ref placement);
        }

        private static void WritePlacement(BinaryWriter writer, WINDOWPLACEMENT placement)
        {
            writer.Write(placement.length);
            writer.Write(placement.flags);
            writer.Write(placement.showCmd);
            writer.Write(placement.minPosition.X);
            writer.Write(placement.minPosition.Y);
            writer.Write(placement.maxPosition.X);
            writer.Write(placement.maxPosition.Y);
            writer.Write(placement.normalPosition.Left);
            writer.Write(placement.normalPosition.Top);
            writer.Write(placement.normalPosition.Right);
            writer.Write(placement.normalPosition.Bottom);
        }

        private static WINDOWPLACEMENT ReadPlacement(BinaryReader reader)
        {
            var placement = new WINDOWPLACEMENT();
            placement.length = reader.ReadInt32();
            placement.flags = reader.ReadInt32();
            placement.showCmd = reader.ReadInt32();
            // C# evaluates arguments left to right, so X is read before Y, matching the write
            // order.
            placement.minPosition = new POINT(reader.ReadInt32(), reader.ReadInt32());
            placement.maxPosition = new POINT(reader.ReadInt32(), reader.ReadInt32());
            placement.normalPosition = new RECT(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            return placement;
        }

        #endregion Methods
    }
}
