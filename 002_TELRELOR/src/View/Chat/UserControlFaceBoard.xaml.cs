/*
 * Highlights face cells on hover and forwards image clicks: entering a Border gives it a one-unit
 * border, leaving sets it back to zero, and releasing the left button over an image raises
 * FaceClick.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlFaceBoard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlFaceBoard : UserControl
    {

        public delegate void DelegateFaceClick(object sender, System.EventArgs e);
        public event DelegateFaceClick FaceClick;
        public UserControlFaceBoard()
        {
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The cast throws InvalidCastException unless the handler is attached to a Border.
            Border border = (Border)sender;
            border.BorderThickness = new System.Windows.Thickness(1);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            border.BorderThickness = new System.Windows.Thickness(0);
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no subscribers FaceClick is null, and this check avoids invoking a null
            // delegate; the image under the mouse is passed on as sender.
            if (this.FaceClick != null)
            {
                this.FaceClick(sender, e);
            }
        }
    }
}
