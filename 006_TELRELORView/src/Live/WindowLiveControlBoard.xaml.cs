/*
 * An overlay window placed over a WindowLive's video border that gives play/pause, volume,
 * full-screen and brief-panel controls for the VLC player the live window owns.
 * ShowAndRegeditControlBoard creates one static instance and binds it to a live window: it takes
 * that window's request and VlcControl and subscribes to its mouse, key, size, location and player
 * events. A one-second timer hides the controls after three seconds without mouse movement unless
 * the pointer is over the bottom bar. InitCountDown either starts playback after a second or
 * counts down to the start time. Single clicks, the countdown and the immediate start all route
 * through Ellipse_MouseLeftButtonUp, the only place the play flag changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;
namespace TELRELOR.View.Live
{
    /// <summary>
    /// WindowLiveControlBoard.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLiveControlBoard : TELRELOR.Interface.BaseWindow
    {
        /// <summary>
        /// Borrowed from the owner window in ShowAndRegeditThis. It is stopped and disposed in
        /// Win_Closed when that window closes.
        /// </summary>
        private VlcControl vlcControl;
        /// <summary>
        /// Showing always plays ControlShow. Hiding does nothing while keepShowLock is set, so
        /// showController stays true and the next timer tick tries again.
        /// </summary>
        public bool ShowController
        {
            set {
                if (value)
                { 
                    Storyboard storyboard = FindResource("ControlShow") as Storyboard;
                    if (storyboard != null) storyboard.Begin();
                    showController = value;
                }
                else
                {
                    if(!keepShowLock)
                    {
                        Storyboard storyboard = FindResource("ControlHide") as Storyboard;
                        if (storyboard != null) storyboard.Begin();
                        showController = value;
                    }
                }
            }
        }
        public static WindowLiveControlBoard winLiveControlBoard;
        private Boolean play = false;//true 为播放
        /// <summary>
        /// Set true by a mouse-up that starts a click and cleared by every mouse-up. The pending
        /// single-click action runs only if no second mouse-up arrives within 500 ms.
        /// </summary>
        private Boolean onlyOneClick = true;
        private bool keepShowLock = false;
        private bool showController = true;
        /// <summary>
        /// Refreshed on every mouse move over the video. The auto-hide timer compares against it.
        /// </summary>
        private DateTime lastOperateTime = DateTime.Now;//刷新时间
        /// <summary>
        /// Time of the previous mouse-up, used to detect a second click within 500 ms. It starts at
        /// construction time, so a click within 500 ms of creation is treated as a second click.
        /// </summary>
        private DateTime timeForClick = DateTime.Now;//记录鼠标按键时间
        private GetLiveListRequest LiveReq = null;
        private System.Timers.Timer timerAnimation;

        public WindowLiveControlBoard()
        {
            InitializeComponent();
            Closed += WindowLiveControlBoard_Closed;
            // Elapsed fires on a thread-pool thread, which is why the handler goes through
            // Dispatcher.Invoke before touching the UI.
            timerAnimation = new System.Timers.Timer(1000);
            timerAnimation.Elapsed += TimerAnimation_Elapsed;
            timerAnimation.Start();
        }

        private void WindowLiveControlBoard_Closed(object sender, EventArgs e)
        {
            timerAnimation.Stop();
            timerAnimation = null;
        }

        private void TimerAnimation_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // For example, last movement at 10:00:00 and a tick at 10:00:04 gives 4 s > 3 s,
                // so the controls hide. The showController check avoids replaying the hide
                // storyboard on every tick.
                if (DateTime.Now - lastOperateTime > new TimeSpan(0, 0, 3) && showController) ShowController = false;
            }));
        }
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {
          
        }
        public static void ShowAndRegeditControlBoard(WindowLive win)
        {
            // A reused instance is re-bound to the given window on every call.
            if (winLiveControlBoard == null) winLiveControlBoard = new WindowLiveControlBoard();
            winLiveControlBoard.ShowAndRegeditThis(win);
            winLiveControlBoard.Show();
        }
        private void ShowAndRegeditThis(WindowLive win)
        {
            // Setting Owner keeps the overlay tied to the live window. The key and play handlers
            // cast Owner back to WindowLive.
            Owner = win;
            LiveReq = win.LiveReq;
            vlcControl = win.vlcControl;
            vlcControl.panelEvent.MouseMove += PanelEvent_MouseMove;
            vlcControl.panelEvent.MouseUp += PanelEvent_MouseUp;
            vlcControl.panelEvent.MouseDoubleClick += PanelEvent_MouseDoubleClick;
            vlcControl.PreviewKeyDown += VlcControl_PreviewKeyDown;
            // Escape reaches the handler whether focus is in the live window, the overlay, the WPF
            // VLC control or its WinForms player.
            win.PreviewKeyDown += Window_PreviewKeyDown;
            PreviewKeyDown += Window_PreviewKeyDown;
            // Aligns once now. The LocationChanged and SizeChanged subscriptions below keep the
            // overlay aligned afterwards.
            AdjustLocationAndSize(win.borderVideo);
            win.LocationChanged += Win_LocationChanged;
            win.borderVideo.SizeChanged += BorderVideo_SizeChanged;
            win.Closed += Win_Closed;
            vlcControl.MediaPlayer.PreviewKeyDown += MediaPlayer_PreviewKeyDown;
            vlcControl.MediaPlayer.Opening+=MediaPlayer_Opening;
            vlcControl.MediaPlayer.Playing+=MediaPlayer_Playing;
            vlcControl.MediaPlayer.Stopped+=MediaPlayer_Stopped;
            InitCountDown(win.LiveReq.timestamp);
        }

        private void MediaPlayer_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // The player raises WinForms key events, so it checks Forms.Keys. Passing
            // gridFullScreen as sender lets the toggle scan that grid's icons.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape && (Owner as WindowLive).FullScreen)
                gridFullScreen_MouseLeftButtonUp(gridFullScreen, null);
        }

        private void VlcControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && (Owner as WindowLive).FullScreen)
                gridFullScreen_MouseLeftButtonUp(gridFullScreen, null);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && (Owner as WindowLive).FullScreen)
                gridFullScreen_MouseLeftButtonUp(gridFullScreen, null);
        }

        /// <summary>
        /// Player events arrive off the UI thread. Opening shows the loading indicator, while
        /// Playing and Stopped hide it.
        /// </summary>
        private void MediaPlayer_Opening(object sender, VlcMediaPlayerOpeningEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Visible;
            }));
            Interaction("PrintLog", new object[] { "MediaPlayer_Opening" });
        }

        private void MediaPlayer_Playing(object sender, VlcMediaPlayerPlayingEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Hidden;
            }));
            Interaction("PrintLog", new object[] { "MediaPlayer_Playing" });
        }

        private void MediaPlayer_Stopped(object sender, VlcMediaPlayerStoppedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Hidden;
            }));
            Interaction("PrintLog", new object[] { "MediaPlayer_Stopped" });
        }
        private void InitCountDown(long timestamp)
        {
            // The timestamp is treated as milliseconds until start as of the last web update. For
            // example, 60000 with an update 20 s ago gives 40000 ms still to wait.
            double entryMSec = timestamp - (DateTime.Now - IApp.IResources.Live.LastWebUpdateTime).TotalMilliseconds;
            // Zero or less means the live has already started. Playback begins about one second
            // later through the same toggle a click uses, marshalled to the UI thread.
            if (entryMSec <= 0)
            {
                CountDownBoard.Visibility = Visibility.Hidden;
                ucLoading.Visibility = Visibility.Visible;
                Task.Factory.StartNew(new Action(()=> {
                    System.Threading.Thread.Sleep(1000);
                    Dispatcher.Invoke(new Action(() => { Ellipse_MouseLeftButtonUp(null, null); }));
                }));
            }
            else
            {
                CountDownBoard.Visibility = Visibility.Visible;
                // One millisecond is 10000 ticks, so 40000 ms becomes 400,000,000 ticks, or 40 s.
                // The long cast drops fractional milliseconds.
                TimeSpan ts = new TimeSpan((long)entryMSec * (long)10000);
                LiveStartTime = DateTime.Now + ts;
                System.Timers.Timer timer = new System.Timers.Timer(1000);
                timer.Elapsed += TimerForCountDown_Elapsed;
                // The countdown timer is held only by this closure and is stopped and disposed
                // when the live window closes.
                Owner.Closed += (s, ev) => { timer.Stop(); timer.Dispose(); };
                timer.Start();
            }
        }
        private DateTime LiveStartTime;
        private void TimerForCountDown_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                TimeSpan ts = LiveStartTime - DateTime.Now;
                // Once the start time is reached, the board hides and playback starts.
                if (!(ts.Ticks > 0))
                {
                    CountDownBoard.Visibility = Visibility.Hidden;
                    // Toggles only while play is false, so the toggle starts playback rather than
                    // stopping it.
                    if (!play) Ellipse_MouseLeftButtonUp(null, null);
                    // On a timer tick the timer stops and the board shows zero, so a negative
                    // remaining time is never displayed.
                    if (sender is System.Timers.Timer)
                    {
                        (sender as System.Timers.Timer).Stop();
                        CountDownBoard.DataContext = new TimeSpan(0);
                        return;
                    }
                }
                // Otherwise the board is bound to the remaining time.
                CountDownBoard.DataContext = ts;
            }));
        }
        private void PanelEvent_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            gridFullScreen_MouseLeftButtonUp(gridFullScreen, null);
        }

        /// <summary>
        /// First click at t=0: the gap since the last click is over 500 ms, so the flag is set and
        /// a background wait of 500 ms then toggles play. A second click at t=200 ms clears the
        /// flag and returns, which cancels that toggle and leaves the double-click to toggle full
        /// screen.
        /// </summary>
        private void PanelEvent_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            onlyOneClick = false;
            DateTime time = this.timeForClick;
            this.timeForClick = DateTime.Now;
            if (DateTime.Now - time < new TimeSpan(0, 0, 0, 0, 500)) 
                return;
            onlyOneClick = true;

            Task.Factory.StartNew(new Action(() =>
            {
                System.Threading.Thread.Sleep(500);
                // BeginInvoke queues the toggle on the UI thread without blocking the background
                // task.
                if(onlyOneClick) this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Ellipse_MouseLeftButtonUp(null, null);
                }));
            }));
        }

        private void PanelEvent_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.lastOperateTime = DateTime.Now;
            // Shows the controls only when hidden, so mouse movement does not restart the show
            // storyboard each time.
            if (!showController) ShowController = true;
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            // The player belongs to the live window, so it is stopped and released when that
            // window closes. Clearing the static field makes the next call build a new board.
            vlcControl.MediaPlayer.Stop();
            vlcControl.MediaPlayer.Dispose();
            winLiveControlBoard = null;
        }

        private void BorderVideo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border border = sender as Border;
            AdjustLocationAndSize(border);
        }
        private void Win_LocationChanged(object sender, EventArgs e)
        {
            WindowLive win = sender as WindowLive;
            if (win != null)
            {
                AdjustLocationAndSize(win.borderVideo);
            }
        }
        private void AdjustLocationAndSize(Border border)
        {
            if (border == null) return;
            // PointToScreen gives screen coordinates, which are divided by Tool.WinAPI.Proportion
            // before use as Left and Top. Width and height come straight from ActualWidth and
            // ActualHeight.
            Point location = border.PointToScreen(new Point(0, 0));//视频区域位置
            this.Left = location.X / Tool.WinAPI.Proportion;
            this.Top = location.Y / Tool.WinAPI.Proportion;
            this.Width = border.ActualWidth;
            this.Height = border.ActualHeight;
        }

  
        private void Ellipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
                // The icons are set from the value before the flip. Going from paused to playing
                // hides anglePlay and shows gridPause.
                anglePlay.Visibility = play ? Visibility.Visible : Visibility.Hidden;
                gridPause.Visibility = play ? Visibility.Hidden : Visibility.Visible;
                play = !play;
            if (play)
            {
                // Plays the owner's current rtmpAddress rather than the stored LiveReq, and marks
                // the title bar as live.
                vlcControl.MediaPlayer.Play(new Uri((Owner as WindowLive).LiveReq.rtmpAddress));
                (Owner as WindowLive).ucTitle.IsLiving = true;
            }
                else
            {
                vlcControl.MediaPlayer.Stop();
                (Owner as WindowLive).ucTitle.IsLiving = false;
            }
        }

        private void imageBtnleft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Flips the shared ShowLiveBrief setting and uses the new value both for the owner's
            // brief panel and the arrow icons.
            bool vs = IApp.IResources.Live.ShowLiveBrief = !IApp.IResources.Live.ShowLiveBrief;
            (Owner as WindowLive).ShowVideoBrief(vs);
            gridLeftToLeft.Visibility = vs ? Visibility.Visible : Visibility.Hidden;
            gridLeftToRight.Visibility = vs ? Visibility.Hidden : Visibility.Visible;
        }
        //声音控制
        private void UserControlVolume_VolumeChange(object sender, EventArgs e)
        {
            // Takes the value from the sending volume control, so the handler works only when
            // raised by a UserControlVolume.
            vlcControl.MediaPlayer.Audio.Volume = (sender as UserControls.UserControlVolume).VolumeValue;
        }

        private void gridBottom_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over the bottom bar, auto-hide is suppressed. Leaving clears
            // the lock, and the next idle tick hides the controls.
            keepShowLock = true;
        }

        private void gridBottom_MouseLeave(object sender, MouseEventArgs e)
        {
            keepShowLock = false;
        }

        private void gridFullScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (Owner as WindowLive).FullScreen = !(Owner as WindowLive).FullScreen;
            // Entering full screen while the brief panel is shown also collapses the panel through
            // its own toggle.
            var vs = (Owner as WindowLive).FullScreen;
            if (vs && IApp.IResources.Live.ShowLiveBrief)
                imageBtnleft_MouseLeftButtonUp(null, null);
            // Images tagged "max" show only outside full screen and the other images only in full
            // screen. The sender must be a Grid, which every caller in this class supplies.
            foreach (var Q in (sender as Grid).Children)
                if (Q is Image)
                    if ((Q as Image).Tag.ToString() == "max")
                        (Q as Image).Visibility = vs ? Visibility.Hidden : Visibility.Visible;
                    else
                        (Q as Image).Visibility = vs ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
