/*
 * Modal meeting-invite prompt that rings while it is open. GetInviteWindow builds the window and
 * keeps it in a static field. It then blocks on ShowDialog until the user answers.
 * CloseInviteWindow lets other code dismiss that same pending window, which makes GetInviteWindow
 * return false. The ringtone starts when the window loads and is stopped and released when it
 * unloads.
 */
using System;
using System.Media;
using System.Windows;

namespace TELRELOR.View.PublicWindow
{
    /// <summary>
    /// WindowInviteMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowInviteMessage
    {
        /// <summary>
        /// 邀请窗体
        /// </summary>
        private static WindowInviteMessage winInviteMSG;

        /// <summary>
        /// Created in Window_Loaded and disposed in Window_Unloaded, so it exists only while the
        /// window is shown.
        /// </summary>
        private SoundPlayer sp;

        /// <summary>
        /// 邀请人的名字
        /// </summary>
        public string InviteName
        {
            // Write-only: fills both the window title and the name label with the inviter's name.
            set
            {
                Title = string.Format("来自{0}的会议邀请", value);
                this.labelName.Content = value;
            }
        }

        public WindowInviteMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取邀请窗体是否点击了YES
        /// </summary>
        /// <param name="name">邀请的人名</param>
        /// <returns>true==accept invite</returns>
        public static bool GetInviteWindow(string name)
        {
            winInviteMSG = new WindowInviteMessage();
            winInviteMSG.InviteName = name;
            // Any close that doesn't set DialogResult to true counts as a decline, including
            // CloseInviteWindow or the title-bar close button.
            if (winInviteMSG.ShowDialog() != true)
            {
                winInviteMSG = null;
                return false;
            }
            winInviteMSG = null;
            return true;
        }

        /// <summary>
        /// 关闭邀请窗体
        /// </summary>
        public static void CloseInviteWindow()
        {
            if (winInviteMSG != null)
            {
                winInviteMSG.Close();
                winInviteMSG = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.sp = new SoundPlayer();
            // The path is relative to the application base directory. SoundPlayer.Play loads and
            // plays on another thread, so showing the window is not held up.
            this.sp.SoundLocation = AppDomain.CurrentDomain.BaseDirectory + "Sound\\incomingCall.wav";
            this.sp.Play();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.sp.Stop();
            this.sp.Dispose();
            this.sp = null;
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
