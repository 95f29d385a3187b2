/*
 * Custom title bar for a borderless window: dragging, double-click maximize, and the minimize,
 * maximize, restore and close buttons act on the hosting window, found lazily through
 * Window.GetWindow. WinState carries every button and double-click state change; it raises
 * WindowModeChanged, then applies the state and swaps the maximize and restore buttons.
 * PWindow_StateChanged keeps those buttons in step when the window changes state by other means,
 * and Border_SizeChanged trims the title to the bar's width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.Interface;

namespace TELRELOR.View.Live
{
    /// <summary>
    /// UserControlLiveTitle.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLiveTitle : UserControl
    {

        #region Property


        /// <summary>
        /// Raised by WinState's setter with the new WindowState boxed as sender, before the window
        /// changes.
        /// </summary>
        public delegate void delegateWinMode(object sender, EventArgs e);
        public event delegateWinMode WindowModeChanged;

        public bool IsLiving { set
        {
        } }


        /// <summary>
        /// Write-only; stores the text and re-trims it to the current bar width at once.
        /// </summary>
        public string Title
        {
            set
            {
                title = value;
                Border_SizeChanged(null, null);
            }
        }

        private bool canMaximized = false;

        public bool CanMaximized
        {
            get { return canMaximized; }
            // Turning this on shows the maximize button and hides restore whatever the current
            // state; turning it off hides both.
            set
            {
                canMaximized = value;
                if (value)
                {
                    buttonMax.Visibility = Visibility.Visible;
                    buttonReduction.Visibility = Visibility.Collapsed;
                }
                else
                {
                    buttonReduction.Visibility = buttonMax.Visibility = Visibility.Collapsed;
                }
            }
        }

        private bool canMinimized = true;

        public bool CanMinimized
        {
            get { return canMinimized; }
            set
            {
                canMinimized = value;
                buttonMin.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        WindowState winState;
        public WindowState WinState
        {
            get { return winState; }
            set
            {
                winState = value;
                // Handlers run before the window state and buttons change; Minimized changes only
                // the window and leaves the buttons as they were.
                if (WindowModeChanged != null) WindowModeChanged(value, new EventArgs());
                switch (value)
                {
                    case WindowState.Maximized:
                        PWindow.WindowState = WindowState.Maximized;
                        buttonMax.Visibility = Visibility.Collapsed;
                        buttonReduction.Visibility = Visibility.Visible;
                        break;
                    case WindowState.Minimized:
                        PWindow.WindowState = WindowState.Minimized;
                        break;
                    case WindowState.Normal:
                        PWindow.WindowState = WindowState.Normal;
                        buttonReduction.Visibility = Visibility.Collapsed;
                        buttonMax.Visibility = Visibility.Visible;
                        break;
                }
            }
        }


        Window pWindow;
        private Window PWindow
        {
            get
            {
                // Resolved on first use and cached; while the control sits in no window, GetWindow
                // returns null and a later call tries again.
                if (pWindow == null)
                    pWindow = Window.GetWindow(this);
                return pWindow;
            }
        }

        private string title;
        #endregion

        public UserControlLiveTitle()
        {
            InitializeComponent();
            MouseDown+=new MouseButtonEventHandler(BaseWindow_MouseLeftButtonDown);
            MouseDoubleClick+=new MouseButtonEventHandler(UserControlTitle_MouseDoubleClick);
            Loaded+=new RoutedEventHandler(UserControlLiveTitle_Loaded);
        }

        private void UserControlLiveTitle_Loaded(object sender, RoutedEventArgs e)
        {
            // StateChanged is hooked on Loaded once a host window exists.
            Window win = PWindow;
            if(win!=null)
                PWindow.StateChanged+=new EventHandler(PWindow_StateChanged);
        }

        private void PWindow_StateChanged(object sender, EventArgs e)
        {
            // Only windows that allow maximizing track the buttons; any state other than Normal,
            // Minimized included, shows restore.
            if (!canMaximized) return;
            if (PWindow.WindowState == WindowState.Normal)
            {
                buttonMax.Visibility = Visibility.Visible;
                buttonReduction.Visibility = Visibility.Collapsed;
            }
            else
            {
                buttonMax.Visibility = Visibility.Collapsed;
                buttonReduction.Visibility = Visibility.Visible;
            }
        }

        #region Event

        private void BaseWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons do nothing.
            if (e.LeftButton == MouseButtonState.Pressed) PWindow.DragMove(); 
        }
        
        private void UserControlTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click toggles between Maximized and Normal through WinState, using the value
            // stored here rather than the window's own state.
            if (CanMaximized)
            {
                if (WinState == WindowState.Maximized) WinState = WindowState.Normal;
                else WinState = WindowState.Maximized;
            }
        }

        #endregion

        #region Method

        public void FillLanguageToObject(ILanguage Language)
        {

        }

        #endregion

        private void btnClose_Click(object sender, EventArgs e)
        {
            PWindow.Close();
        }

        private void btnMax_Click(object sender, EventArgs e)
        {
            WinState = WindowState.Maximized;
        }
        private void btnRedu_Click(object sender, EventArgs e)
        {
            WinState = WindowState.Normal;
        }
        private void btnMin_Click(object sender, EventArgs e)
        {
            WinState = WindowState.Minimized;
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Integer arithmetic turns width into a character limit: a 324-pixel bar allows
                // 324*20/162 = 40 characters, and a 100-pixel bar allows 12. Any exception falls
                // back to the untrimmed title.
                int num = (int)borderTitle.ActualWidth * 20 / 162;
                labelTitle.Content = BLL.GetLimitString(num, title);
            }
            catch
            {
                labelTitle.Content = title;
            }
        }

    }
}
