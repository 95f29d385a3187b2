/*
 * Code-behind for the main board window. The constructor stores the instance in a static field,
 * reports the tray as logged in, and wires the search, location, mode and visibility handlers. On
 * load the window is placed near the top right of the primary screen, the live list fetch starts
 * and the window is hooked. Search text flows from the search control to the contact list. Closing
 * while logged in is always cancelled, and exit is left to the app flow. One storyboard swaps the
 * contact list with the live preview. A 500 ms timer drives an edge-docking slide of the whole
 * window.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TELRELOR.View.UserControls;
using System.Runtime.InteropServices;
using System.Windows.Shapes;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Timers;
using TELRELOR.View.Main;
using System.Windows.Forms;
using TELRELOR.Interface;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowMainBoard.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMainBoard : BaseWindow
    {

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool PtInRect(ref System.Windows.Shapes.Rectangle r, System.Drawing.Point p);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool GetCursorPos(out System.Windows.Point pt);
 
        /// <summary>
        /// Set in the constructor and cleared in BaseWindow_Closed, so it is null once the window
        /// has closed and callers must check it.
        /// </summary>
        public static WindowMainBoard winMainBoard;
        public WindowMainBoard()
        {
            InitializeComponent();
            winMainBoard = this;

            UserControlTray.ucTray.Logined(true);

            // The text-change subscription waits until the search control has loaded.
            userControlSearch.Loaded += new RoutedEventHandler(UserControlSearch_Loaded);
            LocationChanged += new EventHandler(WindowMainBoard_LocationChanged);
            windowControlTitle.WindowModeChanged += new UserControlTitle.delegateWinMode(WindowControlTitle_WindowModeChanged);
            IsVisibleChanged += WindowMainBoard_IsVisibleChanged;
        }

        void WindowMainBoard_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        void WindowControlTitle_WindowModeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 设置窗体模式
        /// </summary>
        /// <param name="windowState">窗口显示状态</param>
        public void SetWindowState(WindowState windowState)
        {
            // The value is assigned directly, so for example WindowState.Minimized minimizes the
            // board.
            this.WindowState = windowState;
        }


        void WindowMainBoard_LocationChanged(object sender, EventArgs e)
        {
        }

        private void UserControlSearch_Loaded(object sender, RoutedEventArgs e)
        {
            userControlSearch.SearchTextChange += new Main.UserControlSearch.delegateTextChange(UserControlSearch_SearchTextChange);
        }

        private void UserControlSearch_SearchTextChange(object sender, string text)
        {
            // Text with visible characters passes, and so does null or "", so clearing the box
            // searches with "". Whitespace-only text such as "  " fails both tests and leaves the
            // list unchanged.
            if (!String.IsNullOrWhiteSpace(text) || (String.IsNullOrEmpty(text) && String.IsNullOrWhiteSpace(text)))
            {
                userControlListContacts.SearchContacts(text);
            }
        }

        /// <summary>
        /// 主面板载入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Top 5 is above the 3 px limit in WinSetTransAnimation, so the window does not
            // auto-hide until it is moved to the edge or a forced call arrives.
            this.Top = 5.0;
            // Right-aligned with a 70 px gap; a 1920-wide screen and a 300-wide window give Left
            // 1550.
            this.Left = (SystemParameters.PrimaryScreenWidth - this.ActualWidth - 70);
            userControlMainBoard.LabelMeetingName = BO.Resource.User.CurrentUserDisplay;
            TELRELOR.BO.Resource.Live.StartGetLiveList(true);
            TELRELOR.BLL.HwndSourceHandler.AddHook(this);
        }

        /// <summary>
        /// Only the first dropped path is used. When the drop holds no file list, GetData yields
        /// null and null is passed on.
        /// </summary>
        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // A dropped QR image joins its meeting, as a pasted one does.
            TELRELOR.BLL.HwndSourceHandler.DropQRCodeDispose(((string[])e.Data.GetData(System.Windows.DataFormats.FileDrop))?[0]);
        }
        /// <summary>
        /// 选择退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Logged-out sessions skip this block, and the close goes ahead normally.
            if (BO.Resource.User.State == UserState.Login)
            {
                if (BO.Resource.Conference.InMeeting)
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInMeeetingPleaseExit));
                    e.Cancel = true;
                    return;
                }
                if (BO.Resource.Live.WinLive != null)
                {
                    WindowMessage.ShowDialogOnlyYes( Constant.GetResource(Constant.WinMessgae.LangWMInLivePleaseExit));
                    e.Cancel = true;
                    return;
                }
                if (WindowMessage.ShowDialog(Constant.GetResource(Constant.WinMessgae.LangWMConfirmExitProgram), Constant.GetResource(Constant.WinMessgae.LangWMTitleExit)) == ButtonType.Yes)
                {
                    BO.Resource.IAppFlow.AppExit(false);
                }
                // Reached after any answer, so the window itself never closes here; a Yes hands
                // shutdown to AppExit instead.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 主面板关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            winMainBoard = null;
        }

        #region  直播
        /// <summary>
        /// The list and the live preview share gridStoryContainer and slide by its width while
        /// crossfading over 150 ms. With a width of 300, opening moves the list to margin
        /// (-300,0,300,0) and brings the preview in from (300,0,-300,0) to zero.
        /// </summary>
        public void OpenLiveStoryboard(bool open)
        {
            Duration duration = new Duration(TimeSpan.FromMilliseconds(150));
            Storyboard storyboard = new Storyboard();
            ThicknessAnimation thicknessAnimationOut;
            ThicknessAnimation thicknessAnimationIn;
            
            DoubleAnimation doubleAnimationOut;
            DoubleAnimation doubleAnimationIn;
            // Opening runs only while the list sits at Left 0, and closing only while the preview
            // does. A repeated call in the same direction falls through to the return.
            if (open && gridList.Margin.Left == 0)     //向左关闭
            {
                thicknessAnimationOut = new ThicknessAnimation(new Thickness(-gridStoryContainer.ActualWidth, 0, gridStoryContainer.ActualWidth, 0), duration);
                Storyboard.SetTarget(thicknessAnimationOut, gridList);
                Storyboard.SetTargetProperty(thicknessAnimationOut, new PropertyPath("(Grid.Margin)"));

                thicknessAnimationIn = new ThicknessAnimation(new Thickness(gridStoryContainer.ActualWidth, 0, -gridStoryContainer.ActualWidth, 0), new Thickness(), duration);
                Storyboard.SetTarget(thicknessAnimationIn, ucPreviewLive);
                Storyboard.SetTargetProperty(thicknessAnimationIn, new PropertyPath("(Grid.Margin)"));

                doubleAnimationOut = new DoubleAnimation(1, 0, duration);
                Storyboard.SetTarget(doubleAnimationOut, gridList);
                Storyboard.SetTargetProperty(doubleAnimationOut, new PropertyPath("(Grid.Opacity)"));

                doubleAnimationIn = new DoubleAnimation(0, 1, duration);
                Storyboard.SetTarget(doubleAnimationIn, ucPreviewLive);
                Storyboard.SetTargetProperty(doubleAnimationIn, new PropertyPath("(Grid.Opacity)"));

            }
            else if (!open && ucPreviewLive.Margin.Left == 0)  //向右关闭
            {
                // Only To is given, so the list returns from its current animated margin to zero.
                thicknessAnimationOut = new ThicknessAnimation(new Thickness(), duration);
                Storyboard.SetTarget(thicknessAnimationOut, gridList);
                Storyboard.SetTargetProperty(thicknessAnimationOut, new PropertyPath("(Grid.Margin)"));

                thicknessAnimationIn = new ThicknessAnimation(new Thickness(gridStoryContainer.ActualWidth, 0, -gridStoryContainer.ActualWidth, 0), duration);
                Storyboard.SetTarget(thicknessAnimationIn, ucPreviewLive);
                Storyboard.SetTargetProperty(thicknessAnimationIn, new PropertyPath("(Grid.Margin)"));

                doubleAnimationOut = new DoubleAnimation(0, 1, duration);
                Storyboard.SetTarget(doubleAnimationOut, gridList);
                Storyboard.SetTargetProperty(doubleAnimationOut, new PropertyPath("(Grid.Opacity)"));

                doubleAnimationIn = new DoubleAnimation(1, 0, duration);
                Storyboard.SetTarget(doubleAnimationIn, ucPreviewLive);
                Storyboard.SetTargetProperty(doubleAnimationIn, new PropertyPath("(Grid.Opacity)"));
            }
            else
            {
                return;
            }
            storyboard.Children.Add(thicknessAnimationOut);
            storyboard.Children.Add(thicknessAnimationIn);
            storyboard.Children.Add(doubleAnimationOut);
            storyboard.Children.Add(doubleAnimationIn);
            // The animations keep their final values, so Margin.Left reads the animated value at
            // the next call's guard.
            storyboard.Begin();
        }
        
        #endregion

        #region 面板贴边动画
        /// <summary>
        /// Replaced under lockTransAnimationObj whenever the docking timer is turned on or off.
        /// </summary>
        System.Timers.Timer _winTransTimer = new System.Timers.Timer();
        object lockTransAnimationObj = new object();
        /// <summary>
        /// 计时结束，开始隐藏窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerDealy(object sender, System.EventArgs e)
        {
            // Elapsed runs off the UI thread, which is why WinSetTransAnimation goes through
            // Dispatcher.BeginInvoke.
            WinSetTransAnimation(false,false);
        }
        /// <summary>
        /// With force true, state chooses the result: true shows the window and false hides it.
        /// With force false, the mouse position decides.
        /// </summary>
        public void WinSetTransAnimation(bool force,bool state)
        {
            this.Dispatcher.BeginInvoke(new Action(()=>{
            // Reads as (Top > 3 and not forced) or hidden. An undocked window is left alone unless
            // forced, and a hidden window is never animated.
            if (this.Top > 3 && force == false || !this.IsVisible)
                return;

                // The cursor is in device pixels and is divided by Proportion to match WPF units.
                // With Proportion 1.5, x 1500 becomes 1000.
                double mousex = System.Windows.Forms.Control.MousePosition.X/ Tools.WinAPI.Proportion;
                double mousey = System.Windows.Forms.Control.MousePosition.Y / Tools.WinAPI.Proportion;
                Rect rect = this.RestoreBounds;

                //贴边显示隐藏
                DoubleAnimation doubleAnimation;
                // The window is shown when the cursor touches the top edge (y ≤ 1) inside the
                // window's horizontal span, or when a forced show arrives. The window must also be
                // fully above the screen, with its bottom at or above 0.
                if (((mousey <= 1 && mousex >= rect.Left && mousex <= rect.Left + rect.Width) || (force ? state : false))
                    && rect.Top < 0 && rect.Top + rect.Height <= 0)
                {
                    this.Topmost = true;
                    doubleAnimation = new DoubleAnimation();
                    doubleAnimation.From = this.RestoreBounds.Top;
                    doubleAnimation.To = 2;
                    if (force && state)
                        userControlSearch.textboxSearch.Focus();
                }
                else if (this.RestoreBounds.Top <= 3 && this.RestoreBounds.Top >= 0 && !userControlSearch.textboxSearch.IsKeyboardFocused)
                {
                     // The window hides when it is docked between 0 and 3, the search box lacks
                     // focus, and the cursor leaves the window's span or drops below its bottom.
                     // For a window at Top 2 with height 600, a cursor at y 700 starts the hide.
                     if (mousex > rect.Left + rect.Width || mousex < rect.Left||  (mousey < rect.Top && mousey > 3) || mousey > rect.Top + rect.Height || (force ? state : false))
                    {
                        this.Topmost = true;
                        doubleAnimation = new DoubleAnimation();
                        doubleAnimation.From = this.RestoreBounds.Top;
                        // Sliding to -Height puts the bottom edge at 0, which is exactly what the
                        // show branch tests for.
                        doubleAnimation.To = -this.RestoreBounds.Height;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
                doubleAnimation.Completed += new EventHandler(WintransAnimation_Completed);
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                // Animating TopProperty overrides the local Top until WintransAnimation_Completed
                // releases it.
                this.BeginAnimation(Window.TopProperty, doubleAnimation);
            }));
        }

        void WintransAnimation_Completed(object sender, EventArgs e)
        {
            // For an animation's Completed event the sender is its AnimationClock.
            AnimationClock animationClock = sender as AnimationClock;
            {
                if (animationClock != null)
                {
                    // Stopping the clock drops the animated value and reverts Top to its base
                    // value. The final position is read first and then written back as the local
                    // value, so the window stays where it ended.
                    double finalTop = this.Top;
                    animationClock.Controller.Stop();
                    this.Top = finalTop;
                    // Topmost is raised for the slide and cleared again once the slide is done.
                    this.Topmost = false;
                }
            }
        }

        /// <summary>
        /// 设置贴边动画计时器状态
        /// </summary>
        /// <param name="state">false关，true开</param>
        private void SetWinTransAnimationTimerState(bool state)
        {
            // Any old timer is stopped and dropped before a new one is made, so at most one runs.
            // Its 500 ms interval repeats, calling TimerDealy each time.
            lock (lockTransAnimationObj)
            {
                if (_winTransTimer != null)
                {
                    _winTransTimer.Stop();
                    _winTransTimer = null;
                }
                if (state)
                {
                    _winTransTimer = new System.Timers.Timer(500);
                    _winTransTimer.Elapsed += new ElapsedEventHandler(TimerDealy);
                    _winTransTimer.Start();
                }
            }
            
        }
        #endregion

    }
}
