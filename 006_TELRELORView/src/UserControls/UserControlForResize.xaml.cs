/*
 * Lets a borderless window be resized from its edges and corners. Edge elements whose names are
 * "Resize" plus a direction call ResizePressed, which picks the matching cursor and, while the
 * left button is down, sends a size command to the host window's handle. The host window and its
 * HwndSource are looked up lazily through _HwndSource, so the control only has to sit inside a
 * window by the time the first press arrives.
 */
namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlForResize.xaml 的交互逻辑
    /// </summary>    
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Windows.Interop;

    public partial class UserControlForResize : UserControl
    {
        /// <summary>
        /// Host window, filled in together with _hwndSource by the _HwndSource getter.
        /// </summary>
        Window pwindow;
        /// <summary>
        /// 声明 SendMessage 方法, 使 Windows 可以捕获 MouseDown 事件, 
        /// 在 Windows 中窗口缩放或移动最终都要调用 SendMessage 方法
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        // 监听的消息
        private const int WM_SYSCOMMAND = 0x112;

        private HwndSource _hwndSource;

        // 当前重设大小的窗口的 Handle
        public HwndSource _HwndSource
        {
            // The lookup repeats while either the window or the source is still null, so a call
            // made before the window has a presentation source is retried on the next press
            // instead of caching null.
            get
            {
                // 初始化 Handle
                if (this.pwindow == null || this._hwndSource == null)
                {
                    pwindow = Window.GetWindow(this);
                    this._HwndSource = PresentationSource.FromVisual(pwindow) as HwndSource;                    
                }
                return this._hwndSource;
            }
            set
            {
                this._hwndSource = value;
            }
        }

        // 当鼠标放在 resize border 上时显示的不同光标样式
        private Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>{
             { ResizeDirection.Top,           Cursors.SizeNS},
             { ResizeDirection.Bottom,        Cursors.SizeNS},
             { ResizeDirection.Left,          Cursors.SizeWE},
             { ResizeDirection.Right,         Cursors.SizeWE},
             { ResizeDirection.TopLeft,       Cursors.SizeNWSE},
             { ResizeDirection.BottomRight,   Cursors.SizeNWSE},
             { ResizeDirection.TopRight,      Cursors.SizeNESW},
             { ResizeDirection.BottomLeft,    Cursors.SizeNESW}
         };

        public UserControlForResize()
        {
            this.InitializeComponent();
            this.MouseMove += Window_MouseMove;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                 
            }
        }

        /// <summary>
        /// 鼠标按下是重设大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResizePressed(object sender, MouseEventArgs e)
        {
            FrameworkElement rect = sender as FrameworkElement;
            // The sender's Name must be "Resize" followed by an enum member name, e.g.
            // "ResizeTopLeft" becomes "TopLeft"; any other name makes Enum.Parse throw.
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), rect.Name.Replace("Resize", ""));

            // 如果按下左键则实施改变当前窗口大小, 说白了核心功能就是 SendMessage 使系统捕获 MouseDown 事件
            this.Cursor = cursors[direction];
            // The cursor is set on every call, but resizing starts only while the left button is
            // held.
            if (e.LeftButton == MouseButtonState.Pressed) ResizeWindow(direction);
        }
        /// <summary>
        /// 关键核心方法
        /// </summary>
        /// <param name="direction"></param>
        private void ResizeWindow(ResizeDirection direction)
        {
            // Sends WM_SYSCOMMAND with 61440 (0xF000) plus the direction value, e.g. BottomRight
            // gives 61448. SendMessage does not return until the window has handled the command.
            SendMessage(_HwndSource.Handle, 0x112, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// 枚举了 8 个方向(上下左右及四个角)的 Resize
        /// </summary>
        private enum ResizeDirection
        {
            /// <summary>
            /// These numbers are added directly to 61440 in ResizeWindow, so each member must keep
            /// its value.
            /// </summary>
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }
    }

}
