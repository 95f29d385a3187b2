/*
 * Shows and edits the media port range and the force-proxy flag of a Vidyo client configuration.
 * Assigning StrucConfig fills both port boxes and the proxy toggle, and each later text or toggle
 * change writes straight into Config.strucConfig. The focus handlers only swap the background
 * image of the border around the focused port box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;
namespace TELRELOR.View.Config
{
    public partial class UserControlConfigNetwork : BaseUserControl,IConfig
    {
        ServiceAccess.Vidyo32.VidyoClientRequestConfiguration vidConfig;
        public UserControlConfigNetwork()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(ILanguage Language)
        { 
        }

        #region IConfig 成员

        public ServiceAccess.Vidyo32.VidyoClientRequestConfiguration StrucConfig
        {
            get
            {
                return vidConfig;
            }
            set
            {
                vidConfig = value;
                textMediaLowPort.Text = value.mediaLowPort.ToString();
                textMediaHighPort.Text = value.mediaHighPort.ToString();
                littlebuttonForceProxy.IsChecked = (value.enableForceProxy == 0 ? false : true);
            }
        }

        #endregion

        /// <summary>
        /// Text that does not parse as uint (empty, letters, a minus sign, or above 4294967295)
        /// leaves the stored port unchanged. A parsed value outside 1 to 65535 becomes 40000, so 0
        /// or 70000 store 40000, while 5000 is kept. This runs on every keystroke, so partial input
        /// is written too.
        /// </summary>
        private void textMediaLowPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            uint x;
            bool x1 = uint.TryParse(textMediaLowPort.Text.ToString(), out x);
            if(x1)
            Config.strucConfig.mediaLowPort = (uint)((x >0 && x < 65536) ? x : 40000);
        }

        /// <summary>
        /// Same parsing as the low port, but an out-of-range value such as 0 or 70000 falls back to
        /// 65535.
        /// </summary>
        private void textMediaHighPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            uint x;
            bool x1 = uint.TryParse(textMediaHighPort.Text.ToString(), out x);
            if (x1)
            Config.strucConfig.mediaHighPort = (uint)((x >0 && x < 65536) ? x : 65535);
        }

        private void littlebuttonForceProxy_isCheckedChanged(object sender, EventArgs e)
        {
            Config.strucConfig.enableForceProxy = (ServiceAccess.Vidyo32.VidyoBool)(littlebuttonForceProxy.IsChecked ? 1 : 0);
        }

        /// <summary>
        /// The images load from the Skin folder at the application's site of origin, and a new
        /// ImageBrush is built on every focus change.
        /// </summary>
        private void textMediaLowPort_GotFocus(object sender, RoutedEventArgs e)
        {
            borderMediaLowPort.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/input02on.png")));

        }

        private void textMediaHighPort_GotFocus(object sender, RoutedEventArgs e)
        {
            borderMediaHighPort.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/input02on.png")));

        }

        private void textMediaLowPort_LostFocus(object sender, RoutedEventArgs e)
        {
            borderMediaLowPort.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/input02.png")));

        }

        private void textMediaHighPort_LostFocus(object sender, RoutedEventArgs e)
        {
            borderMediaHighPort.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/config/input02.png")));

        }

    }
}
