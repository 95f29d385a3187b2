/*
 * A borderless WPF window base that still lets the user resize it from its edges and keeps a
 * maximized window within one monitor. The constructor removes the system frame and registers
 * MainWindow_SourceInitialized, which hooks WndProc into the message loop once the native handle
 * exists. WndProc answers WM_NCHITTEST by reporting a resize edge or corner when the cursor is
 * within 5 units of the border. It answers WM_GETMINMAXINFO by sizing the maximized window to the
 * monitor's work area, or to the whole monitor when a subclass sets IsFullScreen. Win32 holds the
 * native structs, constants and user32 imports these handlers use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace TELRELOR.View.UserControls
{
    public class BaseResizeWindow : TELRELOR.Interface.BaseWindow
    {
        #region Win32
        /// <summary>
        /// Native declarations for user32. The struct fields must keep the native order, because
        /// they are read from and written to message memory.
        /// </summary>
        public class Win32
        {

            #region Win32 Structs

            /// <summary>
            /// Passed by reference as a class. cbSize must be set to the marshalled size before
            /// GetMonitorInfo, and rcMonitor and rcWork come back in virtual-screen pixels.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class MONITORINFOEX
            {
                public int cbSize;
                public RECT rcMonitor;
                public RECT rcWork;
                public int dwFlags;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
                public char[] szDevice;
            }

            public struct POINT
            {
                public int x;
                public int y;

                public POINT(int x, int y)
                {
                    this.x = x;
                    this.y = y;
                }
            }

            /// <summary>
            /// Read from and written back to the memory at lParam of WM_GETMINMAXINFO, so the five
            /// POINT fields must keep the native order.
            /// </summary>
            public struct MINMAXINFO
            {
                public POINT ptReserved;
                public POINT ptMaxSize;
                public POINT ptMaxPosition;
                public POINT ptMinTrackSize;
                public POINT ptMaxTrackSize;
            };

            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }
            #endregion

            #region 消息

            public const int WM_GETMINMAXINFO = 0x24;

            #endregion

            #region 命中

            /// <summary>
            /// Win32 hit-test codes returned from WM_NCHITTEST. The system then treats the cursor
            /// as over that part of the frame; HTLEFT, for example, starts a resize from the left
            /// edge.
            /// </summary>
            public enum HitTest
            {
                HTERROR = (-2),
                HTTRANSPARENT = (-1),
                HTNOWHERE = 0,
                HTCLIENT = 1,
                HTCAPTION = 2,
                HTSYSMENU = 3,
                HTGROWBOX = 4,
                HTSIZE = HTGROWBOX,
                HTMENU = 5,
                HTHSCROLL = 6,
                HTVSCROLL = 7,
                HTMINBUTTON = 8,
                HTREDUCE = HTMINBUTTON,
                HTMAXBUTTON = 9,
                HTZOOM = HTMAXBUTTON,
                HTLEFT = 10,
                HTRIGHT = 11,
                HTTOP = 12,
                HTTOPLEFT = 13,
                HTTOPRIGHT = 14,
                HTBOTTOM = 15,
                HTBOTTOMLEFT = 16,
                HTBOTTOMRIGHT = 17,
                HTBORDER = 18,
                HTCLOSE = 20,
                HTHELP = 21,
            }
            public const Int32 WM_NCHITTEST = 0x0084;
            public const int WM_NCLBUTTONDOWN = 0xA1;

            /// <summary>
            /// Makes MonitorFromWindow return the nearest monitor, even when the window lies on
            /// none.
            /// </summary>
            public const int MONITOR_DEFAULTTONEAREST = 2;

            [DllImport("user32.dll")]
            public static extern IntPtr MonitorFromWindow(
                    IntPtr hwnd, 
                    int dwFlags);

            [DllImport("user32.dll")]
            public static extern bool GetMonitorInfo(
                    HandleRef hmonitor, 
                    [In, Out] MONITORINFOEX monitorInfo);

            [DllImport("user32.dll")]
            public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
            #endregion
        }
        #endregion

        #region 字段

        /// <summary>
        /// Width, in device-independent units, of the band along each edge that counts as a resize
        /// border.
        /// </summary>
        private readonly int customBorderThickness = 5;
        /// <summary>
        /// Distance from both adjacent edges within which a point counts as a corner.
        /// </summary>
        private readonly int cornerWidth = 5;

        private bool isFullScreen = false;
        /// <summary>
        /// 0 means not yet measured; DpiMultiple fills it on first read.
        /// </summary>
        private double dpiMultiple = 0;

        // 用于保存鼠标的位置
        private System.Windows.Point mousePoint = new System.Windows.Point();

        #endregion 字段





        #region 内部属性

        // DPI倍数
        private double DpiMultiple
        {
            get
            {
                // Measured once from the screen's Graphics as 96 / dpiX, so 96 dpi gives 1 and 144
                // dpi about 0.667. The value converts pixels into WPF units.
                if (dpiMultiple == 0)
                {
                    float dpiX;
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        dpiX = g.DpiX;
                    }
                    dpiMultiple = 96 / dpiX;
                }
                return dpiMultiple;
            }
        }

        #endregion 内部属性

        #region 构造方法
        /// <summary>
        /// Reading DpiMultiple fills the cache before any message arrives. WindowStyle None removes
        /// the caption and frame, and the hook added on SourceInitialized supplies resizing from
        /// the edges instead.
        /// </summary>
        public BaseResizeWindow()
        {
            double dpiX = DpiMultiple;
            this.BorderThickness = new Thickness(0);
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.AllowsTransparency = false;
            this.ResizeMode = System.Windows.ResizeMode.CanResize;
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
        }
        #endregion 构造方法
        #region 自定义属性

        /// <summary>
        /// 是否全屏
        /// </summary>
        protected bool IsFullScreen
        {
            // Read on every WM_GETMINMAXINFO, so a change takes effect the next time the system
            // asks for size limits.
            get { return isFullScreen; }
            set { isFullScreen = value; }
        }
        #endregion 自定义属性
        
        #region 自定义事件

        /// <summary>
        /// The native handle exists only from SourceInitialized on, so the hook can't be added in
        /// the constructor.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hwndSource == null)
                throw new Exception("Cannot get HwndSource instance.");
            hwndSource.AddHook(WndProc);
        }

        /// <summary>
        /// Only WM_GETMINMAXINFO and WM_NCHITTEST are handled. Every other message returns zero
        /// with handled left false, so WPF processes it as usual.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case Win32.WM_NCHITTEST:
                    return WmNCHitTest(lParam, ref handled);
            }

            return IntPtr.Zero;
        }
        #endregion 自定义事件
        #region 自定义方法

        private IntPtr WmNCHitTest(IntPtr lParam, ref bool handled)
        {
            // A maximized window offers no resize edges. Handled stays false, so the default hit
            // test applies.
            if (this.WindowState == WindowState.Maximized)
                return IntPtr.Zero;

            // lParam holds screen pixels: x in the low 16 bits and y in the next 16. The short
            // cast keeps negative values on monitors left of or above the primary one, and
            // DpiMultiple converts to the units of Left and Top, so pixel 1500 at 144 dpi becomes
            // 1000.
            mousePoint.X = (short)(lParam.ToInt64() & 0xffff);
            mousePoint.X *= DpiMultiple;
            mousePoint.Y = (short)(lParam.ToInt64() >> 16);
            mousePoint.Y *= DpiMultiple;

            // Handled is set before testing and cleared below when no border is hit. Corners are
            // tested before edges, so a point 3 units from both the top and left edges gives
            // HTTOPLEFT, not HTLEFT.
            handled = true;
            //窗口大小调整 上下左右
            if (Math.Abs(mousePoint.Y - this.Top) <= cornerWidth
                && Math.Abs(mousePoint.X - this.Left) <= cornerWidth)
            {
                return new IntPtr((int)Win32.HitTest.HTTOPLEFT);
            }
            else if (Math.Abs((this.ActualHeight + this.Top) - mousePoint.Y) <= cornerWidth
                && Math.Abs(mousePoint.X - this.Left) <= cornerWidth)
            {
                return new IntPtr((int)Win32.HitTest.HTBOTTOMLEFT);
            }
            else if (Math.Abs(mousePoint.Y - this.Top) <= cornerWidth &&
                     Math.Abs((this.ActualWidth + this.Left) - mousePoint.X) <= cornerWidth)
            {
                return new IntPtr((int)Win32.HitTest.HTTOPRIGHT);
            }
            else if (Math.Abs((this.ActualWidth + this.Left) - mousePoint.X) <= cornerWidth
                     && Math.Abs((this.ActualHeight + this.Top) - mousePoint.Y) <= cornerWidth)
            {
                return new IntPtr((int)Win32.HitTest.HTBOTTOMRIGHT);
            }
            else if (Math.Abs(mousePoint.X - this.Left) <= customBorderThickness)
            {
                return new IntPtr((int)Win32.HitTest.HTLEFT);
            }
            else if (Math.Abs((this.ActualWidth + this.Left) - mousePoint.X) <= customBorderThickness)
            {
                return new IntPtr((int)Win32.HitTest.HTRIGHT);
            }
            else if (Math.Abs(mousePoint.Y - this.Top) <= customBorderThickness)
            {
                return new IntPtr((int)Win32.HitTest.HTTOP);
            }
            else if (Math.Abs((this.ActualHeight + this.Top) - mousePoint.Y) <= customBorderThickness)
            {
                return new IntPtr((int)Win32.HitTest.HTBOTTOM);
            }

            // Outside every band the message falls through to WPF's default hit test.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Fills the native MINMAXINFO for the monitor nearest to the window and writes it back
        /// over lParam. It sets the maximized position relative to that monitor's top-left corner,
        /// the maximized and largest tracking size, and a 640×480 minimum tracking size.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.MINMAXINFO mmi =
                (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area
            // of the correct monitor
            WindowInteropHelper helper = new WindowInteropHelper(this);

            IntPtr monitor = Win32.MonitorFromWindow(helper.Handle, Win32.MONITOR_DEFAULTTONEAREST);

            Win32.MONITORINFOEX monitorInfo = new Win32.MONITORINFOEX();
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
            Win32.GetMonitorInfo(new HandleRef(this, monitor), monitorInfo);
            HwndSource hwndSource = HwndSource.FromHwnd(helper.Handle);
            if (hwndSource == null)
                throw new Exception("Cannot get HwndSource instance.");
            if (hwndSource.CompositionTarget == null)
                throw new Exception("Cannot get HwndTarget instance.");


            int x;

            // Full screen covers the whole monitor, taskbar included; otherwise only the work area
            // is used.
            if (IsFullScreen)
            {
                mmi.ptMaxPosition.x = 0;
                mmi.ptMaxPosition.y = 0;
                mmi.ptMaxTrackSize.x = mmi.ptMaxSize.x = x = monitorInfo.rcMonitor.Right - monitorInfo.rcMonitor.Left;
                mmi.ptMaxTrackSize.y = mmi.ptMaxSize.y = x = monitorInfo.rcMonitor.Bottom - monitorInfo.rcMonitor.Top;

                // Minimum tracking size in pixels, the same in both branches.
                mmi.ptMinTrackSize.x = 640;
                mmi.ptMinTrackSize.y = 480;
            }
            else
            {
                // 最大值
                mmi.ptMaxPosition.x = monitorInfo.rcWork.Left - monitorInfo.rcMonitor.Left;
                // Together with the x line above, the offset is relative to the monitor: a
                // 40-pixel taskbar on the left gives ptMaxPosition.x 40 and y 0.
                mmi.ptMaxPosition.y = monitorInfo.rcWork.Top - monitorInfo.rcMonitor.Top;
                // Sizes are the work area's width and height in pixels. ptMaxTrackSize is set to
                // the same values, so dragging can't go past the maximized size.
                mmi.ptMaxTrackSize.x = mmi.ptMaxSize.x = x = monitorInfo.rcWork.Right - monitorInfo.rcWork.Left;
                mmi.ptMaxTrackSize.y = mmi.ptMaxSize.y = x = monitorInfo.rcWork.Bottom - monitorInfo.rcWork.Top;

                mmi.ptMinTrackSize.x = 640;
                mmi.ptMinTrackSize.y = 480;
            }

            // Writing the struct back makes the changed limits visible to the system; WndProc then
            // marks the message handled.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #endregion

        /// <summary>
        /// This window has no text to translate, so the override does nothing.
        /// </summary>
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {
            
        }
    }
}
