/*
 * Shows a single "connecting to conference" window and, for non-guest users, asks the portal
 * service to join the current conference with at most five attempts. ShowWindowCalling creates the
 * window only when none exists. The Closed handler clears winCalling and resets the shared
 * conference flags, so another call can start. SetProgressBarLoadingValue animates the progress
 * bar in steps of 50. The cancel button tells the Vidyo client to cancel the call and leave, then
 * closes the window.
 */
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowCalling.xaml 的交互逻辑
    /// </summary>
    public partial class WindowCalling : Window
    {
        /// <summary>
        /// Non-null while a window is open. The constructor is private, so ShowWindowCalling is the
        /// only way to create one.
        /// </summary>
        public static WindowCalling winCalling;
        public static System.Windows.Controls.Label labelCall;
        public static System.Windows.Controls.Label labelName;

        private WindowCalling()
        {
            InitializeComponent();
            labelCall = this.LabelCall;
            labelName = this.LabelName;
            this.Closed += WindowCalling_Closed;
        }

        private void WindowCalling_Closed(object sender, EventArgs e)
        {
            // Clearing InMeeting and re-enabling CanLinkConference on every close lets the main
            // view link to a conference again, whether the call succeeded or was cancelled.
            TELRELOR.Interface.IApp.IResources.Conference.InMeeting = false;
            if (TELRELOR.Model.Main.main != null)
            {
                TELRELOR.Model.Main.main.mainViewModel.CanLinkConference = true;
            }
            winCalling = null;
        }

        public static void ShowWindowCalling()
        {
            if (winCalling == null)
            {
                winCalling = new WindowCalling();
            }
            else
            {
                return;
            }
            winCalling.Show();
            winCalling.LabelCall.Content = "正在连接会议室：";
            winCalling.LabelName.Content = TELRELOR.Interface.IApp.IResources.Conference.CurrentConferenceName;
            winCalling.Show();
        }

        /// <summary>
        /// Counts join attempts across calls to RetryEnterRoom. Nothing in this class resets it, so
        /// once it passes 5, every later call only shows the failure text.
        /// </summary>
        private int retryTime = 1;
        public void RetryEnterRoom()
        {
            if (TELRELOR.Interface.IApp.IResources.Conference.IsGuest)
            {
                return;
            }
            // Trace: starting at 1, the loop below increments before each try, so the calls run
            // with retryTime 2 through 6. That makes five joinConference calls at most, ending at
            // 6.
            if (retryTime > 5)
            {
                this.LabelCall.Content = "连接失败,";
                this.LabelName.Content = "请稍后重试";
                return;
            }

            if (string.IsNullOrEmpty(TELRELOR.Interface.IApp.IResources.Conference.CurrentConferenceID))
            {
                this.LabelCall.Content = "连接失败,";
                this.LabelName.Content = "请主动进入";
                return;
            }

            VidyoPortalUserService vpus = VidyoPortalUserServiceWithAuthentication.VPUS;
            if (vpus == null)
            {
                this.LabelCall.Content = "网络连接失败,";
                this.LabelName.Content = "请检查";
                return;
            }


            JoinConferenceRequest joinRequest = new JoinConferenceRequest();

            joinRequest.Item = TELRELOR.Interface.IApp.IResources.Conference.CurrentConferenceID;
            // The conference ID is sent as an extension ID. A PIN is attached only when a
            // non-empty one is stored.
            joinRequest.ItemElementName = ItemChoiceType1.extensionID;
            if (!string.IsNullOrEmpty(TELRELOR.Interface.IApp.IResources.Conference.ConferencePIN))
            {
                joinRequest.PIN = TELRELOR.Interface.IApp.IResources.Conference.ConferencePIN;
            }

            bool joinSuccess = false;
            // Repeats until the portal answers OK or the attempts run out. A response that is not
            // OK retries at once, while an exception waits one second before the next try.
            while (!joinSuccess & retryTime <= 5)
            {
                retryTime++;
                try
                {
                    JoinConferenceResponse joinResponse = vpus.joinConference(joinRequest);
                    joinSuccess = joinResponse.OK == OK.OK;
                }
                catch (Exception)
                {
                    // When the fifth attempt throws, retryTime is already 6, so the loop stops
                    // here without sleeping.
                    if (retryTime > 5)
                    {
                        this.LabelCall.Content = "连接失败,";
                        this.LabelName.Content = "请稍后重试";
                        break;
                    }
                    Thread.Sleep(1000);
                }
            }
            if (!joinSuccess)
            {
                this.LabelCall.Content = "连接失败,";
                this.LabelName.Content = "请稍后重试";
            }
        }

        public void SetProgressBarLoadingValue(bool up)
        {
            // Invoke runs the animation on the window's dispatcher, so callers may use this method
            // from a non-UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A new animation starts only while the bar is below 80. Each one moves from the
                // current value up by 50 over one second, capped at 100: for example, 40 goes to
                // 90, and 70 goes to 100 instead of 120.
                if (this.progressBarLoading.Value < 80)
                {
                    Storyboard storyboard = new Storyboard();
                    DoubleAnimation myDoubleAnimation = new DoubleAnimation(this.progressBarLoading.Value, this.progressBarLoading.Value + 50 > 100 ? 100 : this.progressBarLoading.Value + 50, new Duration(TimeSpan.FromMilliseconds(1000)));
                    Storyboard.SetTarget(myDoubleAnimation, this.progressBarLoading);
                    Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Value)"));
                    storyboard.Children.Add(myDoubleAnimation);
                    storyboard.Begin();
                }
            }));
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sends the cancel-call request first and the leave request second, then closes the
            // window. The Closed handler then resets the conference flags.
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_REQUEST_CANCEL_CALL_INITIATE, IntPtr.Zero, 0);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_REQUEST_LEAVE, IntPtr.Zero, 0);
            Close();
        }
    }
}
