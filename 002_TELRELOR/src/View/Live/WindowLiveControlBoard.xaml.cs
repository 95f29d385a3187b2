/*
 * Runs a transparent overlay window that sits on top of a WindowLive's video border and drives its
 * VLC player: play/stop toggling, full screen, volume, a brief-panel switch, a countdown to the
 * broadcast start, and controls that fade out when the mouse is idle. ShowAndRegeditControlBoard
 * creates or reuses one static instance, makes the live window its owner, and hooks the player
 * panel's mouse events, the Escape key, and the owner's move, resize and close events before
 * starting the countdown. System.Timers callbacks and worker tasks run off the UI thread, so they
 * marshal UI work through the Dispatcher. Closing the live window stops and disposes the player
 * and clears the static instance.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;

using static TELRELOR.BO.Resource;

using TELRELOR.View.UserControls;
using System.Windows.Threading;
using Vlc.DotNet.Wpf;
using Vlc.DotNet.Core;
using WinApi = Tools.WinAPI;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;

namespace TELRELOR.View.Live
{
    public partial class WindowLiveControlBoard : BaseWindow
    {
        VlcControl vlcControl; // VLC播放核心控件
        /// <summary>
        /// Becomes true when Ellipse_MouseLeftButtonUp starts playback and false when it stops it;
        /// when the countdown ends, playback starts only if this is false.
        /// </summary>
        bool play = false; // 播放控制
        /// <summary>
        /// Set by ShowAndRegeditControlBoard and reset to null in Win_Closed.
        /// </summary>
        public static WindowLiveControlBoard winLiveControlBoard = null; // 单例模式
        Timer timerAnimation; // 控制条淡出检测计时器
        /// <summary>
        /// Each mouse-up clears this, and only an accepted single click sets it again; the delayed
        /// task toggles playback only if no later mouse-up cleared it within 500 ms.
        /// </summary>
        bool onlyOneClick = true; // 视频单击事件只执行一次的标志位
        /// <summary>
        /// Time of the previous mouse-up on the video panel, used to measure the gap to the next
        /// one.
        /// </summary>
        DateTime timeForClick = DateTime.Now;
        /// <summary>
        /// True while the mouse is over the bottom bar; while set, requests to hide are ignored.
        /// </summary>
        bool keepShowLock = false; // 保持显示，不淡出
        bool showController = true; // 是否显示了播放控制条
        /// <summary>
        /// Refreshed by mouse movement over the video; the animation timer hides the controls once
        /// this is more than 3 s old.
        /// </summary>
        DateTime lastOperateTime = DateTime.Now; // 最后操作时间，检测控制条淡出
        GetLiveListRequest LiveReq; //这次直播请求
        /// <summary>
        /// Absolute local time computed once from the remaining milliseconds; each countdown tick
        /// subtracts the current time from it.
        /// </summary>
        DateTime LiveStartTime;//这次直播的开始时间
        
        #region 淡入淡出
        /// <summary>
        /// Write-only switch: true starts the ControlShow storyboard, false starts ControlHide
        /// unless keepShowLock is set; showController records any accepted request even when the
        /// storyboard resource is not found.
        /// </summary>
        public bool ShowController
        {
            set
            {
                if (value) // 显示
                {
                    Storyboard sb = this.FindResource("ControlShow") as Storyboard;
                    if (sb != null) { sb.Begin(); }
                    showController = value;
                }
                else // 淡出
                {
                    if (!keepShowLock)
                    {
                        Storyboard sb = this.FindResource("ControlHide") as Storyboard;
                        if (sb != null) { sb.Begin(); }
                        showController = value;
                    }
                }
            }
        }
        #endregion
        #region 直播控制
        public WindowLiveControlBoard()
        {
            InitializeComponent();
            Closed += new EventHandler(WindowLiveControlBoard_Closed);
            
            // Elapsed fires on a thread-pool thread every 1000 ms, which is why the handler goes
            // through Dispatcher.Invoke.
            timerAnimation = new Timer(1000);
            timerAnimation.Elapsed += TimerAnimation_Elapsed;
            timerAnimation.Start();
        }
        void WindowLiveControlBoard_Closed(object sender, EventArgs e)
        {
            timerAnimation.Stop();
            timerAnimation = null;
        }

        #region 控制条淡入淡出
        /// <summary>
        /// Example: last mouse move at 10:00:00 and a tick at 10:00:04 gives 4 s &gt; 3 s, so the
        /// controls hide; afterwards showController is false and later ticks do nothing, but if
        /// keepShowLock blocked the hide, each tick tries again.
        /// </summary>
        void TimerAnimation_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                //超时淡出控制条
                if (DateTime.Now - lastOperateTime > new TimeSpan(0, 0, 3) &&
                    showController)
                {
                    ShowController = false;
                }
            }));
        }
        #endregion
        public static void ShowAndRegeditControlBoard(WindowLive win)
        {
            if (winLiveControlBoard == null)
            {
                winLiveControlBoard = new WindowLiveControlBoard();
            }
            winLiveControlBoard.ShowAndRegeditThis(win);
            winLiveControlBoard.Show();
        }
        void ShowAndRegeditThis(WindowLive win)
        {
            // Owner must be a WindowLive; the key, play and full-screen handlers cast Owner back
            // to that type.
            this.Owner = win;
            LiveReq = win.LiveReq;
            // 注册vlc控件事件，使用winform panel存放画面
            this.vlcControl = win.vlcControl;
            // These are WinForms events from the player's panel, so their handlers take
            // System.Windows.Forms argument types.
            this.vlcControl.panelEvent.MouseMove += new System.Windows.Forms.MouseEventHandler(PanelEvent_MouseMove);
            this.vlcControl.panelEvent.MouseUp += PanelEvent_MouseUp;
            this.vlcControl.panelEvent.MouseDoubleClick += PanelEvent_MouseDoubleClick;
            this.vlcControl.PreviewKeyDown += VlcControl_PreviewKeyDown;
            // Escape is hooked on the player, the live window and this board, so whichever has
            // focus can leave full screen.
            win.PreviewKeyDown += Window_PreviewKeyDown;
            this.PreviewKeyDown += Window_PreviewKeyDown;

            // 控制条跟着窗口显示
            AdjustLocationAndSize(win.borderVideo);
            
            // 控制条跟着窗口走位
            win.LocationChanged += new EventHandler(Win_LocationChanged);
            // 控制条调整大小
            win.borderVideo.SizeChanged += new SizeChangedEventHandler(BorderVideo_SizeChanged);
            win.Closed += new EventHandler(Win_Closed);

            this.vlcControl.MediaPlayer.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(MediaPlayer_PreviewKeyDown);

            // VLC may raise these off the UI thread; each handler marshals the loading-indicator
            // change to the Dispatcher and then logs through Interaction.
            this.vlcControl.MediaPlayer.Opening += new EventHandler<VlcMediaPlayerOpeningEventArgs>(MediaPlayer_Opening);
            this.vlcControl.MediaPlayer.Playing += new EventHandler<VlcMediaPlayerPlayingEventArgs>(MediaPlayer_Playing);
            this.vlcControl.MediaPlayer.Stopped += new EventHandler<VlcMediaPlayerStoppedEventArgs>(MediaPlayer_Stopped);

            // The timestamp is the remaining milliseconds as of the last web update.
            InitCountDown(win.LiveReq.timestamp);
        }

        /// <summary>
        /// All three key handlers act the same way: Escape while the owner is in full screen calls
        /// the full-screen toggle with gridFullScreen as sender, which leaves full screen.
        /// </summary>
        private void MediaPlayer_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape && 
                (Owner as WindowLive).FullScreen)
            {
                gridFullScreen_MouseLeftButtonUp(this.gridFullScreen, null);
            }
        }

        void VlcControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape && 
                (Owner as WindowLive).FullScreen)
            {
                gridFullScreen_MouseLeftButtonUp(this.gridFullScreen, null);
            }
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape && 
                (Owner as WindowLive).FullScreen)
            {
                gridFullScreen_MouseLeftButtonUp(this.gridFullScreen, null);
            }
        }

        void MediaPlayer_Opening(object sender, VlcMediaPlayerOpeningEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Visible;
            }));
            Interaction("PrintLog", "MediaPlayer_Opening");
        }

        void MediaPlayer_Playing(object sender, Vlc.DotNet.Core.VlcMediaPlayerPlayingEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Hidden;
            }));
            Interaction("PrintLog", "MediaPlayer_Playing");
        }

        void MediaPlayer_Stopped(object sender, Vlc.DotNet.Core.VlcMediaPlayerStoppedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                ucLoading.Visibility = Visibility.Hidden;
            }));
            Interaction("PrintLog", "MediaPlayer_Stopped");
        }

        //倒计时及无流直播提示
        void InitCountDown(long timestamp)
        {
            //根据最后更新时间计算倒计时
            double leftTime = timestamp - (DateTime.Now - TELRELOR.BO.Resource.Live.LastWebUpdateTime).TotalMilliseconds;

            // leftTime is the timestamp minus the milliseconds elapsed since LastWebUpdateTime.
            // Example: 60000 with an update 15 s ago leaves 45000 ms; with an update 70 s ago it
            // is -10000, so the start time counts as reached.
            if (leftTime <= 0)
            {
                //已到开播时间，隐藏倒计时
                CountDownBoard.Visibility = Visibility.Hidden;
                ucLoading.Visibility = Visibility.Visible;
                //尝试播放 - 可能是因为播放器启动慢，导致点播放后没播出来，这里延迟一下再次尝试播放
                Task.Factory.StartNew(() => //开启线程
                {
                    System.Threading.Thread.Sleep(1000);
                    this.Dispatcher.Invoke(new Action(() => 
                    {
                        // Toggles from the current play flag; while play is still false this
                        // starts the stream.
                        this.Ellipse_MouseLeftButtonUp(null, null);
                    }));
                });
            }
            else
            {
                //显示倒计时
                CountDownBoard.Visibility = Visibility.Visible;
                // One millisecond is 10000 ticks, so 45000 ms becomes 450,000,000 ticks, which is
                // 45 s.
                TimeSpan elsp = new TimeSpan((long)leftTime * 10000L);
                LiveStartTime = DateTime.Now + elsp;
                #region 倒计时
                // This timer is kept only by its own subscriptions; the Owner.Closed lambda is
                // what stops and disposes it.
                Timer timerCountDown = new Timer(1000);
                timerCountDown.Elapsed += TimerForCountDown_Elapsed;
                Owner.Closed += (s, ev) => { timerCountDown.Stop(); timerCountDown.Dispose(); };
                timerCountDown.Start();
                #endregion
            }
        }

        /// <summary>
        /// Remaining time is recomputed from LiveStartTime on every tick instead of being
        /// decremented, so late ticks do not add drift.
        /// </summary>
        void TimerForCountDown_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                //根据此刻已经进行的时间，计算剩余时间
                TimeSpan left = LiveStartTime - DateTime.Now;
                // Once the start time is reached, the board hides, playback starts if it is not
                // already running, and the timer stops with the display set to zero.
                if (left.Ticks <= 0)
                {
                    CountDownBoard.Visibility = Visibility.Hidden;
                    //尝试播放
                    if (!play)
                    {
                        Ellipse_MouseLeftButtonUp(null, null);
                    }
                    if (sender is Timer)
                    {
                        (sender as Timer).Stop();
                        CountDownBoard.DataContext = new TimeSpan(0);
                    }
                }
                else
                {
                    // The remaining TimeSpan becomes the board's DataContext for display.
                    CountDownBoard.DataContext = left;
                }
            }));
        }

        void PanelEvent_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //双击进入或退出全屏
            gridFullScreen_MouseLeftButtonUp(this.gridFullScreen, null);
        }
        /// <summary>
        /// Trace: a click at t=0 with a previous click 500 ms or more earlier is accepted, and its
        /// task sleeps 500 ms. A second click at t=200 clears onlyOneClick and returns, because the
        /// gap is under 500 ms. The task then wakes, finds the flag false and does not toggle, so
        /// the double click only toggles full screen.
        /// </summary>
        void PanelEvent_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //双击只会触发一次单击
            onlyOneClick = false; // 打开开关
            /////// 检测双击
            DateTime beforeClickTime = timeForClick; // 这一刻时间
            timeForClick = DateTime.Now;         // 下一次点击时间
            if (DateTime.Now - beforeClickTime < new TimeSpan(0, 0, 0, 0, 500)) // 如果小于500毫秒
            {
                return; // 忽视这次点击
            }
            ////// 确认单击，切换播放/停止
            onlyOneClick = true;
            Task.Factory.StartNew(() => //开启线程
            {
                System.Threading.Thread.Sleep(500); // 等待500毫秒
                if (onlyOneClick)
                {
                    // BeginInvoke queues the toggle without blocking the worker task.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Ellipse_MouseLeftButtonUp(null, null);
                    }));
                }
            });
        }

        void PanelEvent_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lastOperateTime = DateTime.Now; // 刷新最后操作时间
            if (!showController)
            {
                ShowController = true; // 检测到鼠标移动，显示控制条
            }
        }

        /// <summary>
        /// With the player disposed and the static field cleared, the next
        /// ShowAndRegeditControlBoard builds a new board.
        /// </summary>
        void Win_Closed(object sender, EventArgs e)
        {
            //关闭直播窗口时停止并释放播放器
            this.vlcControl.MediaPlayer.Stop();
            this.vlcControl.MediaPlayer.Dispose();
            winLiveControlBoard = null;
        }

        // 控制条跟着直播窗口进行调整
        void BorderVideo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border border = sender as Border;
            AdjustLocationAndSize(border);
        }

        void Win_LocationChanged(object sender, EventArgs e)
        {
            WindowLive win = sender as WindowLive;
            if (win != null)
            {
                AdjustLocationAndSize(win.borderVideo);
            }
        }

        /// <summary>
        /// PointToScreen gives pixels, and Left and Top are divided by WinApi.Proportion to match
        /// window coordinates; for example, with a proportion of 1.5, a screen X of 300 gives Left
        /// 200. ActualWidth and ActualHeight are used unchanged.
        /// </summary>
        void AdjustLocationAndSize(Border border)
        {
            if (border == null) { return; }
            System.Windows.Point p = border.PointToScreen(new System.Windows.Point(0, 0));
            // win的Left属性使用的是像素，要按照设备独立像素才可
            this.Left = p.X / WinApi.Proportion;
            this.Top = p.Y / WinApi.Proportion;
            this.Width = border.ActualWidth;
            this.Height = border.ActualHeight;
        }

        /// <summary>
        /// The icons are set from the old flag before it flips. From play false, anglePlay is
        /// hidden and gridPause shown, then play becomes true and the stream opens.
        /// </summary>
        private void Ellipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            anglePlay.Visibility = play ? Visibility.Visible : Visibility.Hidden;
            gridPause.Visibility = play ? Visibility.Hidden : Visibility.Visible;
            play = !play;
            if (play) //点击后，产生了暂停效果，就是从播放转为暂停，当前是播放状态
            {
                // The Uri is built on each start from the owner's LiveReq.rtmpAddress.
                vlcControl.MediaPlayer.Play(new Uri((Owner as WindowLive).LiveReq.rtmpAddress));
                (Owner as WindowLive).ucTitle.IsLiving = true;
            }
            else //点击后，产生了播放效果，就是从暂停转为播放，当前是暂停状态
            {
                vlcControl.MediaPlayer.Stop();
                (Owner as WindowLive).ucTitle.IsLiving = false;
            }
        }

        /// <summary>
        /// Flips the shared ShowLiveBrief setting, applies it to the owner, and swaps the two arrow
        /// grids to match.
        /// </summary>
        private void imageBtnleft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TELRELOR.BO.Resource.Live.ShowLiveBrief = !TELRELOR.BO.Resource.Live.ShowLiveBrief;
            (Owner as WindowLive).ShowVideoBrief(TELRELOR.BO.Resource.Live.ShowLiveBrief);
            gridLeftToLeft.Visibility = TELRELOR.BO.Resource.Live.ShowLiveBrief ? Visibility.Visible : Visibility.Hidden;
            gridLeftToRight.Visibility = TELRELOR.BO.Resource.Live.ShowLiveBrief ? Visibility.Hidden : Visibility.Visible;
        }

        #region 调节音量
        private void UserControlVolume_VolumeChange(object sender, EventArgs e)
        {
            // VolumeValue is passed directly to the VLC audio volume.
            this.vlcControl.MediaPlayer.Audio.Volume = (sender as UserControlVolume).VolumeValue;
        }
        #endregion
        #region 是否保持显示控制条
        private void gridBottom_MouseEnter(object sender, MouseEventArgs e)
        {
            keepShowLock = true;
        }

        private void gridBottom_MouseLeave(object sender, MouseEventArgs e)
        {
            keepShowLock = false;
        }
        #endregion
        #region 全屏
        /// <summary>
        /// Flips the owner's FullScreen. Entering full screen while the brief is shown collapses
        /// the brief first. sender must be a Grid; the Escape and double-click paths pass
        /// gridFullScreen.
        /// </summary>
        private void gridFullScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (Owner as WindowLive).FullScreen = !(Owner as WindowLive).FullScreen;
            bool isFullScreen = (Owner as WindowLive).FullScreen;
            if (isFullScreen)
            {
                if (TELRELOR.BO.Resource.Live.ShowLiveBrief)
                    this.imageBtnleft_MouseLeftButtonUp(null, null);
            }
            foreach (object obj in (sender as Grid).Children)
            {
                if (obj is Image)
                {
                    // Every Image child needs a Tag. The one tagged "max" shows only outside full
                    // screen, and the others show the reverse.
                    if ((obj as Image).Tag.ToString() == "max")
                    {
                        (obj as Image).Visibility = isFullScreen ? Visibility.Hidden : Visibility.Visible;
                    }
                    else
                    {
                        (obj as Image).Visibility = isFullScreen ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }
        }

        #endregion
        #endregion

    }
}
