/*
 * Win32 declarations from dwmapi, user32 and gdi32, with the constants and structs they take; the
 * cursor and key-state imports stay private behind two wrappers that return a WPF Point and a
 * bool.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ObreRen.Utils
{
    /// <summary>
    /// The Win32 declarations that PhoneWindow and the full-screen bars use.
    /// </summary>
    public static class PhoneWindowWinApi
    {
        /// <summary>
        /// GWL_EXSTYLE is the SetWindowLong index for extended styles; with WS_EX_TOOLWINDOW set
        /// there, a window stays off the taskbar and Alt+Tab.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TOOLWINDOW = 0x00000080;

        public enum DWMWINDOWATTRIBUTE
        {
            /// <summary>
            /// Attribute 33 is the window corner preference, and DWMWCP_DONOTROUND asks DWM for
            /// square corners; systems without this attribute return an error HRESULT as the int
            /// result.
            /// </summary>
            DWMWA_WINDOW_CORNER_PREFERENCE = 33
        }

        public enum DWM_WINDOW_CORNER_PREFERENCE
        {
            DWMWCP_DONOTROUND = 1
        }

        public enum WM
        {
            WINDOWPOSCHANGING = 0x0046,
            EXITSIZEMOVE = 0x0232
        }

        public enum VirtualKeyCodes
        {
            LeftButton = 0x01
        }

        /// <summary>
        /// Sequential layout mirrors the native WINDOWPOS, so the lParam of WM_WINDOWPOSCHANGING
        /// can be marshalled into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// The cursor position in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            GetCursorPos(out POINT point);
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// True while the key or mouse button is held down.
        /// </summary>
        public static bool CheckKey(VirtualKeyCodes code)
        {
            // Only the high bit 0x8000 is tested; the low bit, which is set by a press since an
            // earlier query, is ignored.
            return (GetAsyncKeyState((int)code) & 0x8000) != 0;
        }
    }
}
