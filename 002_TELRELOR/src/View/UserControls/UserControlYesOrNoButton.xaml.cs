/*
 * Clickable yes/no style button built from a bordered panel with an optional image and a label.
 * Apart from the Text dependency property, its settings are write-only setters that push values
 * straight into the named XAML elements. Mouse handlers on the border shade its background for
 * hover, press and release. Releasing the left button over the border raises the custom Click
 * event with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlYesOrNoButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlYesOrNoButton : UserControl
    {
        #region 静态属性
        /// <summary>
        /// 文本属性
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(UserControlYesOrNoButton), null);
        #endregion

        #region 属性
        /// <summary>
        /// 按钮类型
        /// </summary>
        public ButtonType ButtonType
        {
            // This setter only ever makes the label visible and never hides it. The check reads
            // Text at the moment ButtonType is assigned, so Text must be set first for a Yes
            // button to show its label. A null Text also passes the check.
            set
            {
                if (this.Text != string.Empty && value == ButtonType.Yes)
                {
                    this.labelYesNo.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 文本属性
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 按钮的图片，如果不设置这个图片是空的
        /// </summary>
        public ImageSource ImageSource
        {
            set
            {
                this.MyImage.Source = value;
            }
        }

        /// <summary>
        /// 有没有图片
        /// </summary>
        public bool HasImage
        {
            set
            {
                // Collapsed rather than Hidden, so a button without an image takes up no layout
                // space.
                if (value)
                {
                    this.MyImage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.MyImage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public int TextFontSize
        {
            set
            {
                this.labelYesNo.FontSize = value;
            }
        }
        #endregion

        #region 点击事件
        /// <summary>
        /// 点击事件
        /// </summary>
        public event ClickThis Click;

        /// <summary>
        /// 点击事件引用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ClickThis(Object sender, EventArgs e);
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserControlYesOrNoButton()
        {
            InitializeComponent();
        }

        private void stackPanelThis_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void stackPanelThis_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void stackPanelThis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void stackPanelThis_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Hover shade. MouseLeave restores the lighter resting shade, and pressing the button
        /// darkens it further.
        /// </summary>
        private void borderThis_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(201, 220, 255));
        }

        private void borderThis_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(220, 232, 255));
        }

        private void borderThis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(187, 210, 255));
        }

        /// <summary>
        /// Restores the hover shade, since the pointer is still over the border, then raises Click.
        /// Only the button-up is handled, so pressing elsewhere and releasing over the border also
        /// fires Click.
        /// </summary>
        private void borderThis_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(201, 220, 255));
            if (this.Click != null)
            {
                this.Click(this, new EventArgs());
            }
        }
    }
}
