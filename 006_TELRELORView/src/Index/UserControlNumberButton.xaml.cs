/*
 * A key-style label that shows a pressed state by recolouring itself. A press gives white text on
 * dark blue, and a release or leaving the control gives black text on light grey. Hovering tints
 * the background light blue. All the mouse handlers except hover go through IsMouseDown, so its
 * setter is the one place that restores the normal colours.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlNumberButton.xaml 的交互逻辑
    /// 按键控件
    /// </summary>
    public partial class UserControlNumberButton : TELRELOR.Interface.BaseUserControl
    {
        private bool isMouseDown = false;
        private string mouseDownImage;
        private string mouseLeaveImage;
        private string text;

        public bool IsMouseDown
        {
            get
            {
                return isMouseDown;
            }
            set
            {
                isMouseDown = value;
                // Repaints on every assignment, even when the value does not change. That is why
                // MouseLeave can clear the hover tint by assigning false again.
                labelNumber.Background = new SolidColorBrush(value ? Color.FromRgb(62, 92, 154) : Color.FromRgb(243, 243, 243));
                labelNumber.Foreground = new SolidColorBrush(value ? Colors.White : Colors.Black);
            }
        }
        public string MouseDownImage
        {
            get
            {
                return mouseDownImage;
            }
            set
            {
                mouseDownImage = value;
            }
        }
        public string MouseLeaveImage
        {
            get
            {
                return mouseLeaveImage;
            }
            set
            {
                mouseLeaveImage = value;
            }
        }
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // The backing field and the visible label content are written together, so the
                // getter returns exactly what the label shows.
                text = value;
                labelNumber.Content = value;
            }
        }

        public UserControlNumberButton()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {

        }

        private void labelNumber_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = true;
        }

        private void labelNumber_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = false;
        }

        private void labelNumber_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only the background changes on hover and IsMouseDown is left alone. A press while
            // hovering replaces this tint, and a later release returns to grey, not to the hover
            // colour.
            labelNumber.Background = new SolidColorBrush(Color.FromRgb(180, 200, 243));
        }

        private void labelNumber_MouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseDown = false;
        }
    }
}
