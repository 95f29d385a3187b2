/*
 * Shows a modal meeting-invite prompt that plays a sound while open and reports whether the user
 * accepted. The static field holds the open window so CloseInviteWindow can dismiss it from
 * elsewhere, which makes GetInviteWindow return false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.PublicWindow
{
    /// <summary>
    /// WindowInviteMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowInviteMessage : Window
    {
        private static WindowInviteMessage winInviteMSG;
        private System.Media.SoundPlayer sp;
        public string InviteName
        {
            set
            {
                this.Title = string.Format("来自{0}的会议邀请", value);
                labelName.Content = value;
            }
        }
        public WindowInviteMessage()
        {
            InitializeComponent();
        }

        public static bool GetInviteWindow(string name)
        {
            winInviteMSG = new WindowInviteMessage();
            winInviteMSG.InviteName = name;
            bool? flag = winInviteMSG.ShowDialog();
            winInviteMSG = null;
            // Only an explicit Yes gives true. No, closing the window and CloseInviteWindow all
            // count as a decline.
            return flag == true;
        }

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
            sp = new System.Media.SoundPlayer();
            // The sound file is looked up under the application's base directory, not the working
            // directory.
            sp.SoundLocation = AppDomain.CurrentDomain.BaseDirectory+"Sound\\incomingCall.wav";
            sp.Play();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping and disposing here ends the sound when the window is unloaded.
            sp.Stop();
            sp.Dispose();
            sp = null;
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
