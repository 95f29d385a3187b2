using System;
using System.Runtime.InteropServices;

namespace Tools
{
    /// <summary>调用的 Windows API</summary>
    public class WinAPI
    {
        protected WinAPI() { }

        /// <summary>连网方式（InternetGetConnectedState 的标志）</summary>
        [Flags]
        public enum NetworkingMode
        {
            Modem = 0x01,
            Lan = 0x02,
            Proxy = 0x04,
            RasInstalled = 0x10,
            Offline = 0x20,
            Configured = 0x40
        }

        /// <summary>任务栏闪烁方式（FlashWindowEx 的标志）</summary>
        [Flags]
        public enum falshType : uint
        {
            闪动标题 = 0x01,
            灯泡闪动 = 0x02,
            BothForegroundAndTray = 0x03,
            WindowAndTray = 0x03
        }

        public enum WINLONG { GCL_HICON = -14, GCL_HICONSM = -34 }
        public enum WINMSG { WM_GETICON = 0x007F }
        public enum Winicon { ICON_SMALL2 = 2 }

        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int flags, int reserved);

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern int GetClassLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("kernel32.dll")]
        public static extern uint SetThreadExecutionState(uint esFlags);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>去掉窗口的标题栏和边框</summary>
        public static void SetWindowNoBorder(IntPtr hWnd)
        {
            const int GWL_STYLE = -16, WS_CAPTION = 0x00C00000, WS_THICKFRAME = 0x00040000;
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~(WS_CAPTION | WS_THICKFRAME));
        }

        /// <summary>闪烁窗口，直到它到前台</summary>
        public static void flashTaskBar(IntPtr hWnd, falshType type)
        {
            const uint FLASHW_TIMERNOFG = 0x0C;
            var info = new FLASHWINFO { hwnd = hWnd, dwFlags = (uint)type | FLASHW_TIMERNOFG, uCount = uint.MaxValue };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        /// <summary>屏幕缩放比例（设备像素 / WPF 单位）</summary>
        public static double Proportion
        {
            get
            {
                const int LOGPIXELSX = 88;
                IntPtr hdc = GetDC(IntPtr.Zero);
                try { return GetDeviceCaps(hdc, LOGPIXELSX) / 96.0; }
                finally { ReleaseDC(IntPtr.Zero, hdc); }
            }
        }
    }
}
