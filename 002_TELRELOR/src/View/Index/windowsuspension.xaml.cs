/*
 * A single floating pop-up window sits beside a user item in its owner window and lists that
 * user's meeting rooms. GetWindowSuspension creates or reuses the one shared instance, places it
 * next to the element and fills it. Three timers then drive it: time2 fades it in or out, time1
 * watches the mouse and closes it once the pointer leaves both windows, and time3 slides it to a
 * new target. The room list is fetched on a background thread and added to the panel on the UI
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Xml.Serialization;
using System.Threading;
using System.Windows.Media.Animation;
using ServiceAccess;
using TELRELOR.Interface;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowSuspension.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSuspension : BaseWindow
    {
        /// <summary>
        /// Passed to UpdateWinSunContext when the content is refreshed in the middle of a slide,
        /// and copied into MyState.
        /// </summary>
        bool isAdd = false;
        /// <summary>
        /// The room-list loader that is running now; a new refresh aborts it before starting
        /// another.
        /// </summary>
        Thread threadUpdate;

        /// <summary>
        /// 主窗体
        /// </summary>
        static WindowSuspension ws = null;

        /// <summary>
        /// True from GetWindowSuspension until WindowSuspensionClose; it decides whether time2
        /// raises or lowers the opacity, and whether the next GetWindowSuspension slides the window
        /// or shows it in place.
        /// </summary>
        bool isShow = false;

        //点击类型
        UserControlUserItem.ItemTypeStatus userType;

        //不知道窗口离鼠标多远会自动缩回去，用计时器专门监视
        System.Timers.Timer time1 = null;

        //窗体滑进滑出
        System.Timers.Timer time2 = null;

        //检测边缘靠近
        System.Timers.Timer time3 = null;

        /// <summary>
        /// Mouse position relative to this window (pThis) and to the owner of the triggering
        /// element (pBase), refreshed on each time1 tick.
        /// </summary>
        Point pThis;
        Point pBase;

        /// <summary>
        /// Screen position, in device-independent units, that the UIElement setter computes and the
        /// slide heads for.
        /// </summary>
        Point pTarget;//目标位置

        /// <summary>
        /// Index of the next entry in Pmove and moveOpacity that time3 applies; stepping stops at
        /// 20.
        /// </summary>
        int countMoveStep = 0;//滑到边上的动作步数
        /// <summary>
        /// Filled by WinSusMoving: twenty positions that run linearly from the current Top toward
        /// pTarget.Y, with X fixed at pTarget.X.
        /// </summary>
        Point[] Pmove = new Point[20];
        double[] moveOpacity = new double[20];

        /// <summary>
        /// 构造函数
        /// </summary>
        WindowSuspension()
        {
            // The constructor is private, so every instance comes from GetWindowSuspension.
            // System.Timers timers fire on pool threads, so each handler below marshals its work
            // through Dispatcher.Invoke.
            InitializeComponent();
            time1 = new System.Timers.Timer();
            time1.Interval = 1000;
            time1.Elapsed += new System.Timers.ElapsedEventHandler(time1_Elapsed);

            time2 = new System.Timers.Timer();
            time2.Interval = 10;
            time2.Elapsed += new System.Timers.ElapsedEventHandler(time2_Elapsed);

            time3 = new System.Timers.Timer();
            time3.Interval = 10;
            time3.Elapsed += new System.Timers.ElapsedEventHandler(time3_Elapsed);
        }

        /// <summary>
        /// 显示窗体时启动计时，监视触发窗体收回事件
        /// </summary>
        void time1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs once a second while the window is fully shown, and only checks the mouse
            // position.
            Dispatcher.Invoke(new Action(() =>
                {
                    pThis = Mouse.GetPosition((IInputElement)this);//相对于本窗体的位置
                    Window m = Window.GetWindow(uiElement);
                    // If the triggering element is no longer in any window, the pop-up fades out.
                    if (m == null)
                    {
                        WindowSuspensionClose("");
                        return;
                    }
                    pBase = Mouse.GetPosition((IInputElement)m);//相对于主窗体的位置
                    // Inside the owner, only points at Y 162 or below count; the pop-up closes
                    // only when the pointer is outside both the owner region and this window.
                    if (pBase.X < 0 || pBase.X > m.Width || pBase.Y < 162 || pBase.Y > m.Height)
                    {
                        if (pThis.X < 0 || pThis.X > this.Width || pThis.Y < 0 || pThis.Y > this.Height)
                        {
                            WindowSuspensionClose("");
                            return;
                        }
                    } 
                    
                }));
        }

        /// <summary>
        /// 窗体滑进滑出
        /// </summary>
        void time2_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    if (isShow)
                    {
                        // A step of 0.05 every 10 ms takes about twenty ticks to go between 0 and
                        // 1.
                        this.Opacity += 0.05;
                    }
                    else
                    {
                        this.Opacity -= 0.05;
                    }
                    if (this.Opacity >= 1)
                    {
                        this.Opacity = 1;
                        // Watching the mouse starts only once the fade-in is complete, and it
                        // stops again when the window is fully faded out.
                        time1.Start();
                        time2.Stop();
                    }
                    if (this.Opacity <= 0)
                    {
                        this.Opacity = 0;
                        time1.Stop();
                        time2.Stop();
                    }
                }));
        }

        void time3_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Step 9 is where the opacity reaches its lowest point (0.1), so the content
                    // is swapped while the window is nearly invisible.
                    if (countMoveStep == 9)
                    {
                        ws.UpdateWinSunContext(this.IsAdd);
                    }

                    double pt = Tools.WinAPI.Proportion;

                    // Past the midpoint, if the bottom edge is within 10 units of the screen
                    // bottom, the target is raised to 20 units above the bottom edge and the slide
                    // is recomputed from the current Top, restarting at step 10.
                    if (countMoveStep > 9 && ws.Top + ws.ActualHeight > SystemParameters.PrimaryScreenHeight - 10)
                    {
                        time3.Stop();
                        ws.pTarget.Y = SystemParameters.PrimaryScreenHeight - ws.ActualHeight - 20;
                        Point pFrom = UIElement.PointToScreen(new Point(0, 0));
                        // Screen position of the element divided by Proportion, minus the new
                        // window top, plus 15. For example, an element at 900 with the target at
                        // 700 puts the arrow's top at 215.
                        ws.borderLeft.Margin = new Thickness
                        {
                            Left = 2,
                            Top = pFrom.Y / pt - ws.pTarget.Y + 15//原本的位置加上窗口的移动距离 再加上opacity的高度
                        };
                        ws.borderRight.Margin = new Thickness
                        {
                            Right = 2,
                            Top = pFrom.Y / pt - ws.pTarget.Y + 15//原本的位置加上窗口的移动距离 再加上opacity的高度
                        };
                        ws.WinSusMoving(10);
                    }
                    // In the same tick after a restart, step 10 is applied at once and the count
                    // moves to 11.
                    if (countMoveStep < 20)
                    {
                        Left = Pmove[countMoveStep].X;
                        Top = Pmove[countMoveStep].Y;
                        Opacity = moveOpacity[countMoveStep];
                        countMoveStep++;
                    }
                    else
                    {
                        time3.Stop();
                    }
                }));
        }

        /// <summary>
        /// The item the window was opened for; the setter works out pTarget and which side arrow to
        /// show.
        /// </summary>
        FrameworkElement uiElement;
        /// <summary>
        /// 触发的元素
        /// </summary>
        public FrameworkElement UIElement
        {
            get { return uiElement; }
            set
            {
                uiElement = value;

                Window w = Window.GetWindow(value);
                borderLeft.Visibility = borderRight.Visibility= System.Windows.Visibility.Hidden ;
                if (w != null)
                {
                    // PointToScreen gives physical pixels; dividing by Proportion turns them into
                    // WPF units to compare with SystemParameters.
                    Point pForm = value.PointToScreen(new Point(0, 0));
                    //获取相对于桌面的位置
                    double p = Tools.WinAPI.Proportion;
                    pForm.X /= p;
                    pForm.Y /= p;

                    // An element whose left edge plus 195 lies in the left half of the screen
                    // places the window at the owner's right edge minus 10, with the left arrow
                    // shown; otherwise X is the owner's Left minus the owner's ActualWidth, with
                    // the right arrow shown.
                    if (pForm.X + 195 < SystemParameters.PrimaryScreenWidth / 2)
                    {
                        pForm.X = w.Left + w.ActualWidth -10;
                        borderLeft.Visibility = System.Windows.Visibility.Visible;
                        borderRight.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        pForm.X = w.Left - w.ActualWidth;
                        borderRight.Visibility = System.Windows.Visibility.Visible;
                        borderLeft.Visibility = Visibility.Hidden;
                    }
                    pTarget.X = pForm.X;
                    // The window top sits 20 above the element, and the arrow margins reset to 30
                    // from the top.
                    pTarget.Y = pForm.Y - 20;
                    ws.borderLeft.Margin = new Thickness { Left = 2, Top = 30 };
                    ws.borderRight.Margin = new Thickness { Right = 2, Top = 30 };
                }
            }
        }

        public bool IsAdd
        {
            get { return isAdd; }
            set { isAdd = value; }
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        public static WindowSuspension GetWindowSuspension(FrameworkElement _ui, VidyoPortalUser.Entity _user)
        {
            // One instance is shared across calls; it is owned by the element's window, and that
            // window's Closed event resets it.
            if (ws == null)
            {
                ws = new WindowSuspension();
                ws.Topmost = true;
                Window w = Window.GetWindow(_ui);
                if (w != null)
                {
                    ws.Owner = w;
                    w.Closed += new EventHandler(MainWin_Closed);
                }
            }
            // _ui must be a UserControlUserItem; the "as" casts give null otherwise and these
            // member accesses throw.
            ws.userType = (_ui as View.Index.UserControlUserItem).ItemType_Status;
            ws.User = _user;

            ws.UIElement = _ui;

            //判断之前是否正在显示  正在显示时切换不要迟滞...
            if (ws.isShow)
            {
                // An already visible window slides from where it is instead of being hidden. IsAdd
                // is set just after the slide starts, and time3 only reads it at step 9, which
                // comes on a later tick.
                ws.WinSusMoving(0);
                ws.IsAdd = (_ui as View.Index.UserControlUserItem).Isadd;
            }
            else
            {
                // A window that is not yet shown is placed directly at the target and filled
                // before Show.
                ws.Left = ws.pTarget.X;
                ws.Top = ws.pTarget.Y;

                ws.IsAdd = (_ui as View.Index.UserControlUserItem).Isadd;
                ws.UpdateWinSunContext((_ui as View.Index.UserControlUserItem).Isadd);

                ws.Show();
            }
            ws.isShow = true;
            // Fades in, or, if the opacity is already 1, clamps it and restarts time1.
            ws.time2.Start();//进入动画    

            return ws;
        }

        /// <summary>
        /// 主窗体关闭事件
        /// </summary>
        private static void MainWin_Closed(object sender, EventArgs e)
        {
            // Dropping the static lets the next call build a new window for whichever owner is
            // current then.
            ws = null;
        }

        /// <summary>
        /// 滑到边上的动作
        /// </summary>
        void WinSusMoving(int startStep)
        {
            //计算动画位置
            for (int i = 0; i < 20; i++)
            {
                // The position is taken from Top at the time of the call. For example, with Top
                // 100 and a target of 300, step 10 gives 200 and step 19 gives 290.
                Pmove[i] = new Point(pTarget.X, this.Top + (pTarget.Y - this.Top) * i / 20);
            }
            //计算不透明度。
            for (int i = 0; i < 10; i++)
            {
                // Mirrored fade: steps 0–9 go from 1 down to 0.1 and steps 10–19 go back up, so
                // step 10 is 0.1 and step 19 is 1.
                moveOpacity[i] = moveOpacity[20 - i - 1] = 1 - 0.1 * i;
            }
            this.countMoveStep = startStep;
            time3.Start();
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        public void WindowSuspensionClose(object param)
        {
            // Acts on the shared instance; the fade-out runs on time2 while the room list is
            // cleared at once.
            ws.isShow = false;
            //退出动画    
            ws.time2.Start();
            ws.Dispatcher.Invoke(new Action(() =>
            {
                ws.stackpanelMeeting.Children.Clear();
            }));
        }

        VidyoPortalUser.Entity user;
        /// <summary>
        /// 用户信息
        /// </summary>
        VidyoPortalUser.Entity User
        {
            get { return user; }
            set { user = value; }
        }

        /// <summary>
        /// 更新窗口数据
        /// </summary>
        private void UpdateWinSunContext(bool isadd)
        {
            // 窗口数据
            MyState.userType = ws.userType;
            // MyState receives the item type, add flag and user before the room list is rebuilt.
            MyState.IsAdd = isadd;
            MyState.User = user;
            stackpanelMeeting.Children.Clear();//先将下面部分窗口数据清空
            //创建线程获取人员会议室数据
            if (threadUpdate != null)
            {
                // Only one loader runs at a time: an older one that is still running is aborted so
                // its results cannot be added to the newly cleared panel.
                if (threadUpdate.IsAlive)
                {
                    threadUpdate.Abort();
                }
                threadUpdate = null;
            }
            threadUpdate = new Thread(new ThreadStart(() =>
            {
                //获取人员已创建会议室数据
                //如果是服务号则不需要请求 人员数据  暂时以此判断 VidyoPortalUser.MemberStatus
                if (user.MemberStatus == VidyoPortalUser.MemberStatus.SERVICE)
                {
                    ws.Dispatcher.Invoke(new Action(() =>
                    {
                        UserControlConnectRoom ucr = new UserControlConnectRoom();
                        ucr.User = user;
                        ucr.IsCreatedRoom = false;
                        stackpanelMeeting.Children.Add(ucr);
                    }));
                    return;
                }
                VidyoPortalUserServiceWithAuthentication serv = VidyoPortalUserServiceWithAuthentication.VPUS;
                if (serv == null)
                {
                    // With no authenticated service, or if the search throws, the panel stays
                    // empty.
                    return;
                }
                VidyoPortalUser.SearchByEntityIDRequest sc_byEI = new VidyoPortalUser.SearchByEntityIDRequest();
                sc_byEI.entityID = user.entityID;
                VidyoPortalUser.SearchByEntityIDResponse serByEidRes = null;
                try
                {
                    serByEidRes = serv.searchByEntityID(sc_byEI);
                }
                catch
                {
                    return;
                }
                ws.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        //匿名用户或会议室
                        if (ws.userType == UserControlUserItem.ItemTypeStatus.Anonymous ||
                            ws.userType == UserControlUserItem.ItemTypeStatus.RoomHasPIN ||
                            ws.userType == UserControlUserItem.ItemTypeStatus.RoomNoPIN)
                        {
                            UserControlConnectRoom ucr = new UserControlConnectRoom();
                            ucr.User = user;
                            ucr.IsCreatedRoom = false;
                            stackpanelMeeting.Children.Add(ucr);
                        }
                        else
                        {
                            //获取人员已创建会议室数据

                            if (serByEidRes.Entity != null)
                            {
                                foreach (VidyoPortalUser.Entity i in serByEidRes.Entity)
                                {
                                    UserControlConnectRoom ucr = new UserControlConnectRoom();
                                    ucr.User = i;
                                    // The entity's own room goes first, marked as not created; the
                                    // others are appended as created rooms. Any exception while
                                    // building the list is swallowed.
                                    if (i.entityID == User.entityID)
                                    {
                                        ucr.IsCreatedRoom = false;
                                        stackpanelMeeting.Children.Insert(0, ucr);
                                    }
                                    else
                                    {
                                        ucr.IsCreatedRoom = true;
                                        stackpanelMeeting.Children.Add(ucr);
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }));
            }));
            // As a background thread, the loader does not keep the process alive on exit.
            threadUpdate.IsBackground = true;
            threadUpdate.Start();
        }
    }
}
