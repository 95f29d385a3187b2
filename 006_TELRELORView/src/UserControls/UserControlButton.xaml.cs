/*
 * Code-behind for a button-like control whose properties only push values into the XAML elements.
 * Text size, foreground and content go to LabelText, and image size and source go to ImageDisp.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlButton : UserControl
    {
        public UserControlButton()
        {
            InitializeComponent();
        }

        #region 成员
        public int TextSize
        {
            // Getters don't read the elements back. They return 0, an empty Point or null,
            // whatever was set.
            get
            {
                int a = 0;
                return a;
            }
            set
            {
                LabelText.FontSize = value;
            }
        }

        public Point ImageSize
        {
            get 
            {
                Point p = new Point();
                return p;
            }
            set
            {
                // X sets the width and Y the height.
                ImageDisp.Width = value.X;
                ImageDisp.Height = value.Y;
            }
        }

        public Brush TextForeground
        {
            get { return null; }
            set { LabelText.Foreground = value; }
        }

        public string DisplayText
        {
            get { return null; }
            set { LabelText.Content = value; }
        }

        public ImageSource ImageSource
        {
            get { return null; }
            set { ImageDisp.Source = value; }
        }
        #endregion
    }
}
