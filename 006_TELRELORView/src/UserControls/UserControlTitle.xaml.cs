/*
 * Custom title bar for the window that contains it. Pressing the bar drags the window, and a
 * double-click toggles between maximized and normal when CanMaximized is set. The buttons also
 * route through WinState, whose setter stores the value, raises WindowModeChanged, then applies
 * the state to the host window and swaps the maximize and restore buttons. The host window is
 * found once, on first use, through PWindow.
 */
namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlTitle.xaml 的交互逻辑
    /// </summary>
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using TELRELOR.Interface;

    public partial class UserControlTitle : UserControl
    {
        /// <summary>
        /// Only the setter touches buttonMin, so the starting visibility is whatever
        /// InitializeComponent set up.
        /// </summary>
        bool canMinimized = true;

        public bool CanMinimized
        {
            get { return canMinimized; }
            set
            {
                canMinimized = value;
                buttonMin.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        Window pWindow;

        /// <summary>
        /// 返回当前窗体的对象
        /// </summary>
        private Window PWindow
        {
            get
            {
                // Cached after the first non-null lookup; the control must be inside a window when
                // first used.
                if (pWindow == null)
                    pWindow = Window.GetWindow(this);
                return pWindow;
            }
        }

        public delegate void delegateWinMode(object sender, EventArgs e);

        public string Title
        {
            set
            {
                this.labelTitle.Content = value;
            }
        }

        /// <summary>
        /// Starts at WindowState.Normal, the enum's default, so the first double-click maximizes.
        /// It reflects only values set through WinState.
        /// </summary>
        WindowState winState;
        public WindowState WinState
        {
            get { return winState; }
            set
            {
                winState = value;
                // Raised before the window changes, with the new WindowState value as sender.
                if (WindowModeChanged != null)
                    WindowModeChanged(value, new EventArgs());
                switch (value)
                {
                    case WindowState.Maximized:
                        this.PWindow.WindowState = WindowState.Maximized;

                        this.buttonMax.Visibility = System.Windows.Visibility.Collapsed;
                        this.buttonReduction.Visibility = System.Windows.Visibility.Visible;
                        break;
                    // Minimizing leaves the maximize and restore buttons as they were, matching
                    // the state before minimizing.
                    case WindowState.Minimized:
                        this.PWindow.WindowState = WindowState.Minimized;
                        break;
                    case WindowState.Normal:
                        this.PWindow.WindowState = WindowState.Normal;
                        this.buttonReduction.Visibility = System.Windows.Visibility.Collapsed;
                        this.buttonMax.Visibility = System.Windows.Visibility.Visible;
                        break;

                }
            }
        }
        public event delegateWinMode WindowModeChanged;

        /// <summary>
        /// False by default, so double-clicking does nothing until it is turned on.
        /// </summary>
        bool canMaximized = false;
        /// <summary>
        /// 是否可以按窗口最大化
        /// </summary>
        public bool CanMaximized
        {
            get
            {
                return canMaximized;
            }

            set
            {
                canMaximized = value;
                // True shows maximize and hides restore; false hides both.
                if (value)
                {
                    this.buttonMax.Visibility = Visibility.Visible;
                    this.buttonReduction.Visibility = Visibility.Collapsed;
                }
                else
                    this.buttonReduction.Visibility = this.buttonMax.Visibility = Visibility.Collapsed;
            }
        }
        public UserControlTitle()
        {
            this.InitializeComponent();
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(BaseWindow_MouseLeftButtonDown);
            this.MouseDoubleClick += UserControlTitle_MouseDoubleClick;
        }

        private void BaseWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so presses with other buttons are
            // ignored here.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                PWindow.DragMove();
        }

        private void UserControlTitle_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (CanMaximized)
            {
                // Toggles on the tracked WinState, not on the window's own WindowState.
                if (this.WinState == WindowState.Maximized)
                    this.WinState = WindowState.Normal;
                else
                    this.WinState = WindowState.Maximized;
            }
        }
        public void FillLanguageToObject(ILanguage Language)
        {
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            PWindow.Close();
        }

        private void btnMax_Click(object sender, EventArgs e)
        {
            this.WinState = WindowState.Maximized;
        }

        private void btnRedu_Click(object sender, EventArgs e)
        {
            this.WinState = WindowState.Normal;
        }

        private void btnMin_Click(object sender, EventArgs e)
        {
            this.WinState = WindowState.Minimized;
        }
    }
}
