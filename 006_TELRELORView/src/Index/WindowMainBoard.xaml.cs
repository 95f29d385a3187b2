/*
 * Code-behind for the main board window, which tracks the single open instance in a static field
 * and keeps the logged-in tray state. It places the window at the top right of the primary screen
 * and starts loading contacts and the live list. Closing is intercepted while the user is online,
 * so exit runs through the app flow. Other code can update the contact-count labels from any
 * thread and can slide between the contact list and the live preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface.Resource;
using WPFPageCore;
using WPFPageCore.Pages;
using TELRELOR.Interface.IApp;
using TELRELOR.View.UserControls;
using TELRELOR.Interface;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Forms;
using System.Windows.Interop;
using TELRELOR.View.Live;
using System.Windows.Media.Animation;
using TELRELOR.Interface.Conference;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowMainBoard.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMainBoard : BaseWindow
    {
        /// <summary>
        /// Set in the constructor and cleared on Closed, so other code can reach the open window
        /// through it; it is null once the window has closed.
        /// </summary>
        public static WindowMainBoard winMainBoard;

        public WindowMainBoard()
        {
            winMainBoard = this;
            InitializeComponent();

            // Puts the tray control into its logged-in state as soon as the main board exists.
            UserControlTray.ucTray.Logined(true);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            base.Top = 5;
            // Uses ActualWidth, which is only measured after layout, so this must stay in Loaded.
            // With a 1920 px screen and a 300 px window, Left becomes 1550.
            base.Left = SystemParameters.PrimaryScreenWidth - base.ActualWidth - 70;
            userControlMainBoard.LabelMeetingName = IResources.User.CurrentUserDisplay;
            userControlListContacts.LoadListRun = true;
            IResources.Live.StartGetLiveList(true);

            this.Title = "真会通";
        }


        /// <summary>
        /// Only acts while online; otherwise the close goes ahead unchanged.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IResources.User.State == UserState.Online)//已登陆
            {
                if (IResources.Conference.InMeeting)
                {
                    // An active meeting or an open live window blocks exit, and the close is
                    // cancelled.
                    TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("您正在会议中，请先退出会议！", "提示");
                    e.Cancel = true;
                    return;
                }

                if (IResources.Live.WinLive != null)
                {
                    TELRELOR.View.UserControls.WindowMessage.ShowDialogOnlyYes("您正在观看直播，请先关闭直播窗口！", "提示");
                    e.Cancel = true;
                    return;
                }

                ButtonType btnType = TELRELOR.View.UserControls.WindowMessage.ShowDialog("您是否确定退出程序？", "退出");
                if (btnType == ButtonType.Yes)
                    IAppFlow.AppExit(false);
                // Cancelled even after Yes, so this window never closes here by itself; shutdown
                // is left to IAppFlow.AppExit.
                e.Cancel = true;
            }
        }

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            winMainBoard = null;
        }



        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        /// <summary>
        /// num carries sentinels: -2 shows the suggestion header, -1 shows "no results", and any
        /// other value is shown as the contact count. For example, 12 gives "我的联系人：" followed by
        /// "12".
        /// </summary>
        public void UpdateLabelMyFriendCount(int num)
        {
            // Invoke is synchronous, so the call is safe from background threads but blocks the
            // caller until the UI thread runs it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (num == -2)
                {
                    LabelMyFriend.Content="您可能想找："  ;
                    LabelMyFriendCount.Content=  string.Empty;
                }
                else if (num == -1)
                {
                    LabelMyFriend.Content="无搜索结果..."  ;
                    LabelMyFriendCount.Content=  string.Empty;
                }
                else
                {
                    LabelMyFriend.Content="我的联系人："  ;
                    LabelMyFriendCount.Content=  num.ToString();
                    
                }
            }));
        }

        /// <summary>
        /// Slides the contact list and the live preview sideways together over 150 ms, fading one
        /// out and the other in.
        /// </summary>
        public void OpenLiveStoryboard(bool open)
        {

            Duration durationTime = new Duration(TimeSpan.FromMilliseconds(150));

            Storyboard storyboardFly = new Storyboard();

            ThicknessAnimation aniGrid, aniLiveThickness;
            DoubleAnimation aniLiveOpacity, aniGridOpacity;

            // Opens only while the list sits at left margin 0, and closes only while the preview
            // does; any other call returns without animating. The check reads Margin as the
            // storyboard's held end value leaves it.
            if (open && gridList.Margin.Left == 0)
            {
                // With a container 300 wide, the list moves to (-300,0,300,0), fully off to the
                // left.
                aniGrid = new ThicknessAnimation(new Thickness(-gridStoryContainer.ActualWidth, 0, gridStoryContainer.ActualWidth, 0), durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniGrid, gridList);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniGrid, new PropertyPath("(Margin)"));

                // The preview always starts just off the right edge and ends at 0.
                aniLiveThickness = new ThicknessAnimation(new Thickness(gridStoryContainer.ActualWidth, 0, -gridStoryContainer.ActualWidth, 0), new Thickness(0), durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniLiveThickness, ucPreviewLive);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniLiveThickness, new PropertyPath("(Margin)"));

                aniGridOpacity = new DoubleAnimation(1, 0, durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniGridOpacity, gridList);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniGridOpacity, new PropertyPath("(Opacity)"));

                aniLiveOpacity = new DoubleAnimation(0, 1, durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniLiveOpacity, ucPreviewLive);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniLiveOpacity, new PropertyPath("(Opacity)"));
            }
            else if (!open && ucPreviewLive.Margin.Left == 0)
            {
                // No From value, so the list animates back from wherever its margin currently is.
                aniGrid = new ThicknessAnimation(new Thickness(0), durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniGrid, gridList);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniGrid, new PropertyPath("(Margin)"));

                aniLiveThickness = new ThicknessAnimation(new Thickness(gridStoryContainer.ActualWidth, 0, -gridStoryContainer.ActualWidth, 0), durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniLiveThickness, ucPreviewLive);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniLiveThickness, new PropertyPath("(Margin)"));

                aniGridOpacity = new DoubleAnimation(0, 1, durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniGridOpacity, gridList);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniGridOpacity, new PropertyPath("(Opacity)"));

                aniLiveOpacity = new DoubleAnimation(1, 0, durationTime);
                System.Windows.Media.Animation.Storyboard.SetTarget(aniLiveOpacity, ucPreviewLive);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(aniLiveOpacity, new PropertyPath("(Opacity)"));
            }
            else return;


            // All four animations share one storyboard, so they start together and finish
            // together.
            storyboardFly.Children.Add(aniGrid);
            storyboardFly.Children.Add(aniLiveThickness);
            storyboardFly.Children.Add(aniGridOpacity);
            storyboardFly.Children.Add(aniLiveOpacity);
            storyboardFly.Begin();

        }
    }
}
