/*
 * A label that acts as a press button: its background swaps between two named skin images while
 * the mouse button is held on it, and it shows the caller-supplied text. Both image names should
 * be set before the control loads, because loading immediately builds the released-state image
 * path.
 */
using System;
using TELRELOR.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlPinYseNoButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPinYseNoButton : BaseUserControl
    {
        public UserControlPinYseNoButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resetting the state on load makes the control start with the MouseLeaveImage background.
        /// </summary>
        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsMouseDown = false;
        }

        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {
            
        }

        private bool isMouseDown;

        /// <summary>
        /// This property is write-only; each assignment reloads the bitmap from disk rather than
        /// caching it.
        /// </summary>
        public bool IsMouseDown
        {
            set
            {
                isMouseDown = value;
                var appPath = AppDomain.CurrentDomain.BaseDirectory;
                // For example, if value is true and MouseDownImage is "yesDown", this loads
                // BaseDirectory + "/Skin/YSPimage/Index/yesDown.png".
                labelYesNo.Background = new ImageBrush(new BitmapImage(new Uri(appPath + string.Format("/Skin/YSPimage/Index/{0}.png", value ? mouseDownImage : mouseLeaveImage), UriKind.RelativeOrAbsolute)));
            }
        }

        private string mouseDownImage;

        public string MouseDownImage
        {
            get { return mouseDownImage; }
            set { mouseDownImage = value; }
        }

        private string mouseLeaveImage;

        public string MouseLeaveImage
        {
            get { return mouseLeaveImage; }
            set { mouseLeaveImage = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                labelYesNo.Content = value;
            }
        }

        private void labelYesNo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = true;
        }

        /// <summary>
        /// Releasing the button restores the MouseLeaveImage background.
        /// </summary>
        private void labelYesNo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = false;
        }

    }
}
