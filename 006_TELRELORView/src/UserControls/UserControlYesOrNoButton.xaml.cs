/*
 * A clickable button built from a Border, a label and an optional image, with setters for its
 * text, image, font size and Yes/No preset captions. The Border handlers change its background for
 * hover, press and release. Release also raises Click, with this control rather than the Border as
 * sender.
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
        public event ClickThis Click;
        public delegate void ClickThis(object sender, EventArgs e);

        public UserControlYesOrNoButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置按钮显示的类型（是或否）
        /// </summary>
        public ButtonType ButtonType
        {
            set
            {
                // The preset caption replaces the text only when the label already shows some
                // text, so an empty label stays empty.
                if (Text != string.Empty)
                {
                    switch (value)
                    {
                        case ButtonType.Yes:
                            Text = "确定";
                            break;
                        case ButtonType.No:
                            Text = "取消";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 显示的文字
        /// </summary>
        public string Text
        {
            get
            {
                return labelYesNo.Content.ToString();
            }
            set
            {
                labelYesNo.Content = value;
            }
        }

        /// <summary>
        /// 显示的图片
        /// </summary>
        public ImageSource ImageSource
        {
            set
            {
                MyImage.Source = value;
            }
        }

        /// <summary>
        /// 是否显示图片,设置为false的话，字体会相对向右延伸
        /// </summary>
        public bool HasImage
        {
            set
            {
                // Collapsed takes the image out of layout, unlike Hidden, so the text moves into
                // its space.
                if (value) MyImage.Visibility = System.Windows.Visibility.Visible; else MyImage.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 文字大小
        /// </summary>
        public int TextFontSize
        {
            set
            {
                labelYesNo.FontSize = value;
            }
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
        /// Hover colour. Release sets the same brush, so a released button looks hovered until the
        /// mouse leaves.
        /// </summary>
        private void borderThis_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(0xc9, 0xdc, 0xff));
        }

        /// <summary>
        /// Leaving restores the resting colour.
        /// </summary>
        private void borderThis_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(0xDC, 0xE8, 0xFF));
        }

        /// <summary>
        /// Pressed colour, shown until the button is released or the mouse leaves.
        /// </summary>
        private void borderThis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(0xBB, 0xD2, 0xFF));
        }

        private void borderThis_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromRgb(0xc9, 0xdc, 0xff));
            // Click fires on any left release over the border, so a press that started elsewhere
            // and ends here still raises it.
            if (Click != null) Click(this, new EventArgs());
        }
    }
}
