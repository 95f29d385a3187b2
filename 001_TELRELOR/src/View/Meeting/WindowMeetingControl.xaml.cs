/*
 * Keeps the owner window sized and placed over the borderVideo element, and gives this borderless
 * window title-bar dragging, maximize/restore, minimize, close and full-screen switching. The
 * Loaded handler hooks the video border's size changes and this window's moves to one shared sync
 * step, then runs that step once. Minimize and close act on the owner, while maximize and restore
 * act on this window.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using TELRELOR.View.UserControls;
using TELRELOR.View.PublicWindow;
using TELRELOR.View.Chat;
using Tools;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// WindowMeetingControl.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMeetingControl : BaseResizeWindow
    {
        public WindowMeetingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both handlers only fire on later changes, so they are called once here to line the owner
        /// up at load.
        /// </summary>
        private void borderVideo_Loaded(object sender, RoutedEventArgs e)
        {
            ((Border)sender).SizeChanged += BorderVideo_SizeChanged;
            this.LocationChanged += WindowMeetingControl_LocationChanged;
            BorderVideo_SizeChanged(sender, null);
            WindowMeetingControl_LocationChanged(null, null);
        }

        private void WindowMeetingControl_LocationChanged(object sender, EventArgs e)
        {
            // Width and height are copied unscaled, but the screen position below is divided by
            // WinAPI.Proportion.
            this.Owner.Height = borderVideo.ActualHeight;
            this.Owner.Width = borderVideo.ActualWidth;
            Point p = borderVideo.PointToScreen(new Point(0, 0));
            this.Owner.Left = p.X / WinAPI.Proportion;
            this.Owner.Top = p.Y / WinAPI.Proportion;
        }

        private void BorderVideo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Owner.Height = ((Border)sender).ActualHeight;
            this.Owner.Width = ((Border)sender).ActualWidth;
            Point p = ((Border)sender).PointToScreen(new Point(0, 0));
            this.Owner.Left = p.X / WinAPI.Proportion;
            this.Owner.Top = p.Y / WinAPI.Proportion;
        }

        #region 鼠标事件
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        #region 最大化、最小化、关闭etc

        private void BaseResizeWindow_StateChanged(object sender, EventArgs e)
        {
            // The two buttons are exclusive: btnRed also shows while minimized, since any state
            // other than Normal counts.
            btnMax.Visibility = WindowState == WindowState.Normal ? Visibility.Visible : Visibility.Collapsed;
            btnRed.Visibility = WindowState != WindowState.Normal ? Visibility.Visible : Visibility.Collapsed;
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing the owner also closes this window, because WPF closes owned windows along
            // with their owner.
            this.Owner.Close();
        }

        private void btnMin_Click(object sender, EventArgs e)
        {
            this.Owner.WindowState = WindowState.Minimized;
        }

        private void btnRed_Click(object sender, EventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void btnMax_Click(object sender, EventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void UserControlMeetingTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }
        public void FullScreen(bool full)
        {
            if (full)
            {
                // Dropping to Normal first makes the later set to Maximized a real state change,
                // so StateChanged and layout run again with the title hidden and no border.
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }
                IsFullScreen = true;
                this.gridTitle.Visibility = Visibility.Collapsed;
                this.borderWin.BorderThickness = new Thickness(0);
                this.WindowState = WindowState.Maximized;
                this.Owner.WindowState = WindowState.Maximized;
            }
            else
            {
                IsFullScreen = false;
                this.gridTitle.Visibility = Visibility.Visible;
                // Restores the frame without a top edge.
                this.borderWin.BorderThickness = new Thickness(1, 0, 1, 1);
                this.WindowState = WindowState.Normal;
                this.Owner.WindowState = WindowState.Normal;
            }
        }
        #endregion

    }
}
