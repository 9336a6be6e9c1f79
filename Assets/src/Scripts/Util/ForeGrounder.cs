/*
 * Makes an unfocused Windows player flash its window through a P/Invoke call to FlashWindowEx on
 * the active window. On every other platform, or when the game already has focus, it does nothing.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Draws the user's eye to the game window: on Windows its taskbar button flashes until the
    /// window is focused.
    /// </summary>
    public static class ForeGrounder
    {
        /// <summary>
        /// The combined flag value is passed to FlashWindowEx as it is. Count and Timeout stay 0.
        /// </summary>
        private const uint FlashAllUntilForeground = 0x3 | 0xC;

        /// <summary>
        /// Sequential layout keeps the field order that the native call reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Window;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FlashWindowInfo info);

        public static void SetFocusAlarmWindow()
        {
            // The editor reports a different platform value, so this never flashes while running
            // in the editor.
            if (Application.platform != RuntimePlatform.WindowsPlayer || Application.isFocused)
                return;

            var info = new FlashWindowInfo { Window = GetActiveWindow(), Flags = FlashAllUntilForeground };
            // The native call expects Size to hold the marshalled size of the struct.
            info.Size = (uint)Marshal.SizeOf(info);
            // The return value is ignored.
            FlashWindowEx(ref info);
        }
    }
}
