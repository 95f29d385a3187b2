/*
 * Shows a single shared, always-on-top popup beside a user item control, listing the rooms tied to
 * that user. GetWindowSuspension creates or reuses the static instance, positions it through the
 * UIElement setter and starts the fade-in timer. time2 changes the opacity step by step, and once
 * the popup is fully visible time1 polls the mouse to close it. When the popup is already open,
 * time3 slides it to the new item, and at the halfway step UpdateWinSunContext rebuilds the room
 * list on a background thread. All three timers fire off the UI thread, so each handler marshals
 * its work through Dispatcher.Invoke.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using TELRELOR.Interface;
using TELRELOR.LogView;
using TELRELOR.Config;
using TELRELOR.Tool;
using TELRELOR.Tool.Chat;
using ServiceAccessSample;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowSuspension.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSuspension : BaseWindow
    {
        /// <summary>
        /// The one shared instance; MainWin_Closed resets it to null so that the next request
        /// builds a fresh window.
        /// </summary>
        private static WindowSuspension ws = null;
        private WindowSuspension()
        {
            InitializeComponent();
            
            // Mouse-leave poll, once per second; time2 starts it only after the fade-in finishes.
            time1 = new System.Timers.Timer();
            time1.Interval = 1000;
            time1.Elapsed += new System.Timers.ElapsedEventHandler(time1_Elapsed);

            // Fade timer: at 0.05 opacity per 10 ms tick, a full fade takes about 20 ticks.
            time2 = new System.Timers.Timer();
            time2.Interval = 10;
            time2.Elapsed += new System.Timers.ElapsedEventHandler(time2_Elapsed);

            // Slide timer that steps through the 20 entries of Pmove and moveOpacity.
            time3 = new System.Timers.Timer();
            time3.Interval = 10;
            time3.Elapsed += new System.Timers.ElapsedEventHandler(time3_Elapsed);
           
        }

        bool isAdd;
        Thread threadUpdate;
        UserControlUserItem.ItemTypeStatus userType;

        System.Timers.Timer time1, time2, time3;
        System.Windows.FrameworkElement uiElement;
        VidyoPortalUser.Entity user;


        bool isShow = false;
        System.Windows.Point pThis = new System.Windows.Point();
        System.Windows.Point pBase = new System.Windows.Point();
        System.Windows.Point pTarget = new System.Windows.Point();
        /// <summary>
        /// Precomputed slide path and opacities, indexed by countMoveStep from 0 to 19.
        /// </summary>
        System.Windows.Point[] Pmove = new System.Windows.Point[20];
        double[] moveOpacity = new double[20];
        int countMoveStep = 0;

        /// <summary>
        /// Closes the popup only when the mouse is outside both the parent window's area below its
        /// top 162 units and the popup itself.
        /// </summary>
        private void time1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(
                delegate
                {
                    pThis = Mouse.GetPosition(this);

                    // If the item is no longer in a window, the popup closes at once.
                    Window parentWin = Window.GetWindow(uiElement);
                    if (parentWin == null)
                    {
                        this.WindowSuspensionClose("");
                        return;
                    }
                    pBase = Mouse.GetPosition(parentWin);
                    if (!(pBase.X >= 0 && pBase.X <= parentWin.Width && pBase.Y >= 162 && pBase.Y <= parentWin.Height))
                        if (!(pThis.X >= 0 && pThis.X <= this.Width && pThis.Y >= 0 && pThis.Y <= this.Height))
                            this.WindowSuspensionClose("");
                        
                }));
            
            
        }
        private void time2_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(
            delegate
            {
                // isShow sets the direction: GetWindowSuspension sets it to fade in,
                // WindowSuspensionClose clears it to fade out.
                if (isShow)
                {
                    this.Opacity += 0.05;
                }
                else
                {
                    this.Opacity -= 0.05;
                }
                // At full opacity the fade stops and the mouse-leave poll begins.
                if (this.Opacity >= 1)
                {
                    this.Opacity = 1;
                    time1.Start();
                    time2.Stop();
                }
                // At zero opacity both timers stop; the window stays shown but invisible.
                if (this.Opacity <= 0)
                {
                    this.Opacity = 0;
                    time1.Stop();
                    time2.Stop();
                }
            }));
        }
        private void time3_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(
            delegate
            {
                // At step 9 the opacity is at its lowest (0.1), so the list is swapped while it is
                // hardest to see.
                if (countMoveStep == 9)
                    ws.UpdateWinSunContext(this.IsAdd);
                double p = WinAPI.Proportion;
                // After the swap, if the popup's bottom edge would come within 10 units of the
                // screen bottom, the target is raised so that the bottom sits 20 units above it,
                // and the slide restarts from step 10.
                if (countMoveStep > 9 && ws.Top + ws.ActualHeight > SystemParameters.PrimaryScreenHeight - 10)
                {
                    time3.Stop();
                    ws.pTarget.Y = SystemParameters.PrimaryScreenHeight - ws.ActualHeight - 20;

                    Point pb = this.UIElement.PointToScreen(new Point(0, 0));
                    // The border margins are set again from the new target Y, scaled by
                    // WinAPI.Proportion.
                    ws.borderLeft.Margin = new Thickness { Left = 2, Top = (ws.ActualHeight - ws.pTarget.Y * p) + 15 };
                    ws.borderRight.Margin = new Thickness { Right = 2, Top = (ws.ActualHeight - ws.pTarget.Y * p) + 15 };
                    ws.WinSusMoving(10);
                }
                // Each tick applies one precomputed position and opacity; after step 19 the timer
                // stops.
                if (countMoveStep < 20)
                {
                    this.Left = Pmove[countMoveStep].X;
                    this.Top = Pmove[countMoveStep].Y;
                    this.Opacity = moveOpacity[countMoveStep];
                    countMoveStep++;
                }
                else
                    time3.Stop();
            }));
        }

        public FrameworkElement UIElement
        {
            get { return uiElement; }
            set
            {
                uiElement = value;
                
                //获取该控件所在窗口
                System.Windows.Window parentWin = System.Windows.Window.GetWindow(value);
                // Both border markers are hidden first, so they stay collapsed if the control has
                // no window.
                this.borderLeft.Visibility = this.borderRight.Visibility = System.Windows.Visibility.Collapsed;
                if (parentWin != null)
                {
                    //该控件的附属窗口坐标
                    Point pb = value.PointToScreen(new Point(0, 0));

                    // The screen point from PointToScreen is divided by WinAPI.Proportion before
                    // it is compared with SystemParameters screen sizes.
                    double p = WinAPI.Proportion;
                    pb.X /= p;
                    pb.Y /= p;

                    // If the item's X plus 195 lies left of the screen centre, the popup goes at
                    // the parent window's right edge minus 10 with the left border shown.
                    // Otherwise it goes one parent width left of the parent with the right border
                    // shown. For example, on a 1920-wide screen, X = 500 gives 695 < 960, so the
                    // popup goes on the right side.
                    double w = SystemParameters.PrimaryScreenWidth;
                    double h = SystemParameters.PrimaryScreenHeight;
                    
                    //设置透明边框的位置
                    if (pb.X + 195 < w / 2)
                    {
                        pb.X = (parentWin.Left + parentWin.ActualWidth) - 10;
                        borderLeft.Visibility = System.Windows.Visibility.Visible;
                        borderRight.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        pb.X = parentWin.Left - parentWin.ActualWidth;
                        borderRight.Visibility = System.Windows.Visibility.Visible;
                        borderLeft.Visibility = System.Windows.Visibility.Hidden;
                    }
                    // The target sits 20 units above the item's top; GetWindowSuspension or
                    // WinSusMoving reads it.
                    pTarget.X = pb.X;
                    pTarget.Y = pb.Y - 20;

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

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        /// <summary>
        /// _ui must be a UserControlUserItem: the `as` casts yield null for any other control, and
        /// the member access then throws.
        /// </summary>
        public static WindowSuspension GetWindowSuspension(FrameworkElement _ui, VidyoPortalUser.Entity _user)
        {
            if (ws == null)
            {
                ws = new WindowSuspension();
                ws.Topmost = true;
                Window w = Window.GetWindow(_ui);
                if (w != null)
                {
                    ws.Owner = w;
                    // When the owning window closes, the static instance is dropped.
                    w.Closed += new EventHandler(MainWin_Closed);
                }
            }
            // User and type are set before UIElement, so the later content update reads current
            // values.
            ws.userType = (_ui as UserControlUserItem).ItemType_Status;
            ws.User = _user;
            ws.UIElement = _ui;
            // An open popup slides from its current place to the new target; a hidden one jumps
            // straight there and loads its list before Show.
            if (ws.isShow)
            {
                ws.IsAdd = (_ui as UserControlUserItem).Isadd;
                ws.WinSusMoving(0);
            }
            else
            {
                ws.Left = ws.pTarget.X;
                ws.Top = ws.pTarget.Y;
                ws.IsAdd = (_ui as UserControlUserItem).Isadd;
                ws.UpdateWinSunContext((_ui as UserControlUserItem).Isadd);
                ws.Show();
            }
            // Both paths end by fading in; on an open popup this is effectively a no-op at full
            // opacity.
            ws.isShow = true;
            ws.time2.Start();
            return ws;
        }
        private static void MainWin_Closed(object sender, System.EventArgs e)
        {
            ws = null;
        }
        /// <summary>
        /// Every step takes the target X at once and moves Y linearly from the current Top. Step i
        /// sits at i/20 of the distance, so step 19 ends at 95% of the way.
        /// </summary>
        private void WinSusMoving(int startStep)
        {
            for (int i = 0; i < 20; i++)
                Pmove[i] = new Point(pTarget.X, this.Top + (pTarget.Y - this.Top) * i / 20);

            // Opacity falls from 1 to 0.1 over steps 0 to 9 and rises back from 0.1 to 1 over
            // steps 10 to 19.
            for (int i = 0; i < 10; i++)
                moveOpacity[i] = moveOpacity[20 - i - 1] = 1-0.1*i;
            // Starting at 10 skips the fade-down half, as the clamping branch in time3_Elapsed
            // needs.
            countMoveStep = startStep;
            time3.Start();
        }

        /// <summary>
        /// Starts the fade-out and empties the room list; the timers stop once opacity reaches 0.
        /// </summary>
        public void WindowSuspensionClose(object param)
        {
            WindowSuspension.ws.isShow = false;
            WindowSuspension.ws.time2.Start();

            WindowSuspension.ws.Dispatcher.Invoke(new Action(delegate
             {
                 WindowSuspension.ws.stackpanelMeeting.Children.Clear();
             }));
        }

        VidyoPortalUser.Entity User
        {
            get { return user; }
            set { user = value; }
        }
        /// <summary>
        /// Clears the list and loads the room entries for user on a worker thread, then fills
        /// stackpanelMeeting on the UI thread.
        /// </summary>
        void UpdateWinSunContext(bool isadd)
        {
            this.MyState.userType = WindowSuspension.ws.userType;
            this.MyState.IsAdd = isadd;
            this.MyState.User = user;
            this.stackpanelMeeting.Children.Clear();
            // A still-running load from an earlier item is aborted, so stale results are not added
            // to the list.
            if (this.threadUpdate != null)
            {
                if (this.threadUpdate.IsAlive)
                    this.threadUpdate.Abort();
                this.threadUpdate = null;

            }
            this.threadUpdate = new System.Threading.Thread(new ThreadStart(delegate
                {
                    //获取room数据前先得到所有满足条件的room
                    VidyoPortalUserServiceWithAuthentication bs = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
                    // With no service or a failed search, the list is simply left empty.
                    if (bs == null)
                        return;
                    VidyoPortalUser.SearchByEntityIDRequest searchReq = new VidyoPortalUser.SearchByEntityIDRequest();
                    searchReq.entityID = this.user.entityID;
                    VidyoPortalUser.SearchByEntityIDResponse searchRes;
                    try
                    {
                        searchRes = bs.searchByEntityID(searchReq);
                        
                    }
                    catch
                    {
                        return;
                    }

                    WindowSuspension.ws.Dispatcher.Invoke(
                        new System.Action(delegate
                            {
                                try
                                {
                                    // A room item gets one entry for the user itself, and the
                                    // search result is not used.
                                    if (this.userType == UserControlUserItem.ItemTypeStatus.RoomHasNoPIN || this.userType == UserControlUserItem.ItemTypeStatus.RoomHasPIN || this.userType == UserControlUserItem.ItemTypeStatus.RoomNoPIN)
                                    {
                                        UserControlConnectRoom roomItem = new UserControlConnectRoom();
                                        roomItem.User = user;
                                        roomItem.IsCreatedRoom = false;
                                        this.stackpanelMeeting.Children.Add(roomItem);
                                    }
                                    else
                                    {
                                        if (searchRes.Entity != null)
                                        {
                                            foreach (VidyoPortalUser.Entity roomOwner in searchRes.Entity)
                                            {
                                                UserControlConnectRoom roomItem = new UserControlConnectRoom();
                                                roomItem.User = roomOwner;
                                                // The entry whose ID matches the user goes first
                                                // with IsCreatedRoom false; every other entry is
                                                // appended with IsCreatedRoom true.
                                                if (roomOwner.entityID == User.entityID)
                                                {
                                                    roomItem.IsCreatedRoom = false;
                                                    this.stackpanelMeeting.Children.Insert(0, roomItem);
                                                }
                                                else
                                                {
                                                    roomItem.IsCreatedRoom = true;
                                                    this.stackpanelMeeting.Children.Add(roomItem);
                                                }
                                            }
                                        }
                                    }
                                    
                                }
                                catch
                                {
                                }
                            }));
                }));
            // As a background thread, it does not keep the process alive at exit.
            this.threadUpdate.IsBackground = true;
            this.threadUpdate.Start();
            
        }
    }
}
