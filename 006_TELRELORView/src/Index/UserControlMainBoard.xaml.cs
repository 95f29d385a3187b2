/*
 * Header board of the index view: shows the current meeting name and switches between the on and
 * off status images when the client reports a subscription state. Its buttons open the config
 * window, start an e-mail for the current user, and ask the host through Interaction to open the
 * live storyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using WPF.DazzleUI2.Controls;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlMainBoard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMainBoard : BaseUserControl
    {
        private string labelMeetingName;

        public UserControlMainBoard()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Can be set from any thread, since the label update is marshalled synchronously to the UI
        /// thread.
        /// </summary>
        public string LabelMeetingName
        {
            set
            {
                labelMeetingName = value;
                Dispatcher.Invoke(new Action(() =>
                {
                    LabelMeeting.Content = value;
                }));
            }
        }
       

        public override void FillLanguageToObject(ILanguage Language)
        {

        }

        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            // The value is copied out of the native pointer before the UI update is queued, so the
            // queued lambda never reads ptr. A value of 2 shows the on image; anything else shows
            // the off image.
            uint x = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (x == 2)
                {
                    imageStatusOff.Visibility = Visibility.Hidden;
                    imageStatusOn.Visibility = Visibility.Visible;
                }
                else
                {
                    imageStatusOff.Visibility = Visibility.Visible;
                    imageStatusOn.Visibility = Visibility.Hidden;
                }
            }));
        }

        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            Config.Config.GetConfigWindow();
        }

        private void buttonEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BLL.SendEmail(IApp.IResources.User.EntityId);
            }
            catch (System.Exception ex)
            {
                // Any failure is reported in a message box instead of being rethrown.
                MessageBox.Show("打开OutLook失败，错误信息：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UserControlLiveBorderButton_Click(object sender, EventArgs e)
        {
            Interaction("OpenLiveStoryboard", true);
        }
    }
}
