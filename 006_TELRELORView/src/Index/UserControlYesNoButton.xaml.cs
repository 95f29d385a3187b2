/*
 * Makes a label act as a two-state button. Pressing or releasing the mouse on it sets IsMouseDown,
 * whose setter swaps the label's background image and text colour together. The background is
 * built from MouseDownImage or MouseLeaveImage at the moment of each change, so both names should
 * be set before the first press. Text writes straight through to the label's content.
 */
#region NameSpace Import

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;

#endregion

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlYesNoButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlYesNoButton : BaseUserControl
    {
        #region  定义变量

        bool isMouseDown;
        string mouseDownImage;
        string mouseLeaveImage;
        string text;

        #endregion

        #region 属性方法

        #region 返回和设置是否选中

        public bool IsMouseDown
        {
            get { return isMouseDown; }
            set
            {
                isMouseDown = value;
                // Builds a site-of-origin pack URI, so the image is read from a folder next to the
                // application rather than from embedded resources; for example, MouseDownImage
                // "yes_down" gives "/Skin/YSPimage/config/yes_down.png".
                labelYesNo.Background = new ImageBrush(new BitmapImage(new Uri("pack://Siteoforigin:,,," + string.Format("/Skin/YSPimage/config/{0}.png", value == true ? mouseDownImage : mouseLeaveImage))));
                // White text is used on the pressed image and black text on the normal one.
                labelYesNo.Foreground = new SolidColorBrush(value == true ? Colors.White : Colors.Black);
            }
        }

        #endregion

        #region 返回和设置 按下时的图片路径

        public string MouseDownImage
        {
            get { return mouseDownImage; }
            set { mouseDownImage = value; }
        }

        #endregion

        #region 返回和设置 鼠标离开时的图片路径

        public string MouseLeaveImage
        {
            get { return mouseLeaveImage; }
            set { mouseLeaveImage = value; }
        }

        #endregion

        #region 返回和设置 本体上的文字

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                labelYesNo.Content = value;
            }
        }

        #endregion

        #endregion

        #region 构造函数

        public UserControlYesNoButton()
        {
            InitializeComponent();
        }

        #endregion

        #region 重写方法

        public override void FillLanguageToObject(ILanguage Language)
        {
        }
        #endregion

        #region 控件事件

        #region 鼠标按下

        private void labelYesNo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = true;
        }

        #endregion

        #region 鼠标离开

        /// <summary>
        /// Only a release over the label restores the normal look, because no mouse-leave handler
        /// resets the state.
        /// </summary>
        private void labelYesNo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = false;
        }

        #endregion

        #endregion
    }
}
