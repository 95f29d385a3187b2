/*
 * Runs a single settings window that hosts seven panels in Border1 and switches between them with
 * side buttons. At construction it reads the native configuration through a Vidyo32 get request,
 * stores it in the static strucConfig and hands it to five of the panels. Save and Apply write
 * strucConfig back with a set request and then run the password panel's change step, which can log
 * the user out. UserControlConfigButton is the side button: it swaps its background image and text
 * colour, and when selected it deselects its siblings in the parent StackPanel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ServiceAccess;
using TELRELOR.View.UserControls;
using TELRELOR.Interface;

namespace TELRELOR.View.Config
{
    /// <summary>
    /// Config.xaml 的交互逻辑
    /// </summary>
    public partial class Config : BaseWindow
    {
        /// <summary>
        /// Shared instance. GetConfigWindow reuses it while it is open and replaces it once it has
        /// closed.
        /// </summary>
        private static Config configWindow = null;

        /// <summary>
        /// Creates and shows a new window when there is none or the last one has closed (hasShown
        /// false). Otherwise it restores the window from minimized and briefly sets Topmost, which
        /// raises it above other windows without leaving it pinned on top.
        /// </summary>
        public static Config GetConfigWindow()
        {
            if (configWindow == null || !configWindow.hasShown)
            {
                configWindow = new Config();
                configWindow.Show();
            }
            else
            {
                configWindow.Topmost = true;
                configWindow.WindowState = WindowState.Normal;
                configWindow.Topmost = false;
            }
            return configWindow;
        }

        /// <summary>
        /// Set true in Loaded and false in Closed, so a closed window is treated as gone and gets
        /// rebuilt on the next request.
        /// </summary>
        private bool hasShown = false;

        /// <summary>
        /// One panel per side button, built once in the constructor, so switching between tabs
        /// keeps each panel's edits.
        /// </summary>
        private UserControlConfigStatus borderstatus;
        private UserControlConfigNetwork bordernetwork;
        private UserControlConfigDevice borderdevice;
        private UserControlConfigVideo bordervideo;
        private UserControlConfigOption borderoption;
        private UserControlConfigAbout borderabout;
        private UserControlConfigChangePassword borderChangepw;

        /// <summary>
        /// Byte size of the marshalled configuration, measured in GetConfiguration and reused by
        /// SetConfiguration, so GetConfiguration must run first.
        /// </summary>
        private int size;
        private IntPtr ptrConfig;
        /// <summary>
        /// Static, so the structure read at construction is the same one written back on Save or
        /// Apply, across instances.
        /// </summary>
        public static Vidyo32.VidyoClientRequestConfiguration strucConfig;

        /// <summary>
        /// The panels are built before GetConfiguration because it assigns the loaded structure to
        /// them; Status is then marked selected and shown first.
        /// </summary>
        public Config()
        {
            InitializeComponent();
            borderstatus = new UserControlConfigStatus();
            bordernetwork = new UserControlConfigNetwork();
            borderdevice = new UserControlConfigDevice();
            bordervideo = new UserControlConfigVideo();
            borderoption = new UserControlConfigOption();
            borderabout = new UserControlConfigAbout();
            borderChangepw = new UserControlConfigChangePassword();
            labelStatus.IsMouseDown = true;
            GetConfiguration();
            this.Border1.Child = borderstatus;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is known only after layout, so centring is done here. For example, a
            // 1920-wide screen and an 800-wide window give Left = 960 - 400 = 560; the int cast
            // applies only to the screen width.
            this.Top = 25;
            this.Left = (int)SystemParameters.PrimaryScreenWidth / 2 - this.ActualWidth / 2;
            hasShown = true;
            labelStatus.IsMouseDown = true;
        }

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            hasShown = false;
        }


        /// <summary>
        /// 实现界面多语言
        /// </summary>
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {

        }


        /// <summary>
        /// Shared handler for the side buttons. It picks the panel by the sender's Name, marks that
        /// button selected (which deselects the others) and puts the panel into Border1; any other
        /// name does nothing.
        /// </summary>
        private void labelConfig_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch ((sender as UserControlConfigButton).Name)
            {
                case "labelStatus":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = borderstatus;
                    break;
                case "labelNetwork":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = bordernetwork;
                    break;
                case "labelDevice":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = borderdevice;
                    break;
                case "labelVideo":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = bordervideo;
                    break;
                case "labelOption":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = borderoption;
                    break;
                case "labelChangepasswd":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = borderChangepw;
                    break;
                case "labelAbout":
                    (sender as UserControlConfigButton).IsMouseDown = true;
                    this.Border1.Child = borderabout;
                    break;
            }
        }

        /// <summary>
        /// Gives Cancel, Save and Apply their pressed look by swapping the background image; the
        /// action itself waits for mouse up.
        /// </summary>
        private void label_MouseDown(object sender, MouseEventArgs e)
        {
            switch ((sender as Label).Name)
            {
                case "labelCancel":
                    this.labelCancel.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/qxon.png")));
                    break;
                case "labelSave":
                    this.labelSave.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/bcon.png")));
                    break;
                case "labelApply":
                    this.labelApply.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/yyon.png")));
                    break;
            }
        }

        /// <summary>
        /// Restores the normal image and then acts. Cancel closes without writing anything. Save
        /// writes the configuration and closes when the password change succeeded or was not
        /// attempted (null). Apply writes too, but closes only on a successful password change.
        /// </summary>
        private void label_MouseUp(object sender, MouseEventArgs e)
        {
            switch ((sender as Label).Name)
            {
                case "labelCancel":
                    this.labelCancel.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/qx.png", UriKind.RelativeOrAbsolute)));
                    this.Close();
                    break;
                case "labelSave":
                    this.labelSave.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/bc.png", UriKind.RelativeOrAbsolute)));
                    this.SetConfiguration();
                    bool? saveResult = PassWordSave();
                    if (saveResult == true || saveResult == null)
                        this.Close();
                    break;
                case "labelApply":
                    this.labelApply.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/yy.png", UriKind.RelativeOrAbsolute)));
                    this.SetConfiguration();
                    if (PassWordSave() == true)
                        this.Close();
                    break;
            }
        }

        /// <summary>
        /// Restores the normal image when the pointer leaves, so a press dragged off a button does
        /// not keep the pressed look.
        /// </summary>
        private void label_MouseLeave(object sender, MouseEventArgs e)
        {
            switch ((sender as Label).Name)
            {
                case "labelCancel":
                    this.labelCancel.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/qx.png")));
                    break;
                case "labelSave":
                    this.labelSave.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/bc.png")));
                    break;
                case "labelApply":
                    this.labelApply.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/yy.png")));
                    break;
            }
        }

        #region Function

        /// <summary>
        /// Marshals an empty structure into unmanaged memory and sends the get request with its
        /// pointer and size. A zero result means the buffer was filled, so it is read back into
        /// strucConfig and given to the five panels; About and the password panel do not receive
        /// it. On any other result, strucConfig and the panels keep their earlier values.
        /// </summary>
        public void GetConfiguration()
        {
            Vidyo32.VidyoClientRequestConfiguration tagConfig = new Vidyo32.VidyoClientRequestConfiguration();

            size = System.Runtime.InteropServices.Marshal.SizeOf(tagConfig);
            ptrConfig = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(tagConfig, ptrConfig, false);
            uint vdResult = Vidyo32.VidyoClientSendRequest(Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, ptrConfig, (int)size);

            if (vdResult == 0)
            {
                strucConfig = (Vidyo32.VidyoClientRequestConfiguration)System.Runtime.InteropServices.Marshal.PtrToStructure(ptrConfig, typeof(Vidyo32.VidyoClientRequestConfiguration));
                this.borderstatus.StrucConfig = strucConfig;
                this.bordernetwork.StrucConfig = strucConfig;
                this.borderdevice.StrucConfig = strucConfig;
                this.bordervideo.StrucConfig = strucConfig;
                this.borderoption.StrucConfig = strucConfig;
            }

        }

        public void SetConfiguration()
        {
            // Uses a fresh buffer of the size measured in GetConfiguration and fills it from the
            // current strucConfig; the request's result is not checked here.
            ptrConfig = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(strucConfig, ptrConfig, false);
            uint vdResult = Vidyo32.VidyoClientSendRequest(Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_CONFIGURATION, ptrConfig, (int)size);

        }

        /// <summary>
        /// Passes through ChangePassword's three-way result. False switches to the password panel
        /// so the user sees the problem. True logs out: it shows a notice, marks the tray as logged
        /// out, stops the contact list timer if that list exists, shows the login window and closes
        /// the main board if it is open.
        /// </summary>
        private bool? PassWordSave()
        {
            bool? result = this.borderChangepw.ChangePassword();

            if (result == null)
            {
                return null;
            }
            else
            {
                if (result == false)
                {
                    this.labelChangepasswd.IsMouseDown = true;
                    this.Border1.Child = borderChangepw;
                    return false;
                }
                else if (result == true)
                {
                    WindowMessage.ShowDialogOnlyYes("密码修改成功，程序即将注销", "提示");
                    Index.UserControlTray.ucTray.Logined(false);

                    if (TELRELOR.View.Index.UserControlListContacts.ucListContacts != null)
                        TELRELOR.View.Index.UserControlListContacts.ucListContacts.SetUpdateTimerState(false);
                    TELRELOR.View.Index.WindowLogin.ShowLogin();
                    if (TELRELOR.View.Index.WindowMainBoard.winMainBoard != null)
                        TELRELOR.View.Index.WindowMainBoard.winMainBoard.Close();

                    return true;
                }
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// 按钮
    /// </summary>
    public partial class UserControlConfigButton : UserControl
    {
        /// <summary>
        /// Image file names under the config skin folder for the selected and unselected looks;
        /// both are empty until the setters below are used.
        /// </summary>
        private string mouseDownImage = string.Empty;
        private string mouseLeaveImage = string.Empty;

        public UserControlConfigButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. True shows the selected image with white text and deselects the siblings;
        /// false shows the unselected image with black text.
        /// </summary>
        public bool IsMouseDown
        {
            set
            {
                this.labelThis.Background = new ImageBrush(new BitmapImage(new Uri(string.Format("pack://Siteoforigin:,,,/Skin/YSPimage/config/{0}", value ? mouseDownImage : mouseLeaveImage))));
                this.labelThis.Foreground = new SolidColorBrush(value ? Colors.White : Colors.Black);
                // Only the true branch calls BtnDownHandle, so the false assignments made there do
                // not recurse.
                if (value)
                    BtnDownHandle();
            }
        }

        public string MouseDownImage
        {
            set
            {
                mouseDownImage = value;
            }
        }

        public string MouseLeaveImage
        {
            set
            {
                mouseLeaveImage = value;
            }
        }

        /// <summary>
        /// Null, empty or whitespace text is ignored, which leaves the current content in place.
        /// </summary>
        public string Text
        {
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                    this.labelThis.Content = value;
            }
        }

        /// <summary>
        /// 其他按钮置灰
        /// </summary>
        private void BtnDownHandle()
        {
            // Requires the button to sit directly in a StackPanel; every other config button in
            // that panel is set to unselected.
            foreach (var btn in (this.Parent as StackPanel).Children)
            {
                if (btn is UserControlConfigButton && (btn as UserControlConfigButton) != this)
                    (btn as UserControlConfigButton).IsMouseDown = false;
            }
        }
    }
}
