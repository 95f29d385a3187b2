/*
 * Shows a shareable meeting link for a room as a QR code, with buttons to copy it or email it.
 * Assigning User fetches the room's URI and PIN through BLL on the UI thread. It puts the URI into
 * the QR control and writes a notice of how long the code stays valid, based on the user's
 * SharePeriod in hours. Copy puts the same URI text on the clipboard, and email passes the room's
 * entity ID to BLL.SendEmail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ServiceAccess;
using System.Windows.Threading;
using TELRELOR.Interface;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;
namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowShareLink.xaml 的交互逻辑
    /// </summary>
    public partial class WindowShareLink : Window
    {
        private ServiceAccess.VidyoPortalUser.Entity user;
        public WindowShareLink()
        {
            InitializeComponent();
          
        }

        public VidyoPortalUser.Entity User{
            set{
                user = value;             
                this.Dispatcher.Invoke(new Action(() =>
                {
                    string[] uriAndPin = BLL.GetTELRELORRoomUriAndPin(user.entityID);
                    // A null result is treated as a failed server connection and leaves the QR
                    // control and notice unchanged.
                    if (uriAndPin == null)
                    {
                        MessageBox.Show("未能连接到服务器，请重试");
                    }
                    else
                    {
                        string strURI = uriAndPin[0];
                        qrcode.Text = (strURI);
                        string sharePeriod = IApp.IResources.User.SharePeriod.ToString();
                        // The expiry is the current time plus SharePeriod hours, formatted as
                        // month, day and 24-hour time.
                        DateTime dt = DateTime.Now + new TimeSpan(IApp.IResources.User.SharePeriod, 0, 0);
                        string strDate = dt.ToString("M月d日HH:mm");
                        // Whole days are shown as days and anything else as hours. A SharePeriod
                        // of 48 reads as 2 days, and 36 reads as 36 hours.
                        if (IApp.IResources.User.SharePeriod % 24 == 0)
                            labelQRCodeNotice.Content = "该二维码" + (IApp.IResources.User.SharePeriod / 24)
                            + "天内（" + strDate + "前）有效";
                        else labelQRCodeNotice.Content = "该二维码" + IApp.IResources.User.SharePeriod
                        + "小时内（" + strDate + "前）有效";
                    }
                }));
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void UserControlTitleButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            // Reads user, so User must have been assigned first.
            BLL.SendEmail(user.entityID);
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies whatever text the QR control holds, which is the room URI once User has
            // loaded successfully.
            System.Windows.Clipboard.SetText(qrcode.Text);
            labelNotice.Content = "会议链接已复制到剪贴板！";
        }
    }
}
