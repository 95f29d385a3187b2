/*
 * Image button for title bars. ButtonType stores the choice at once and, through the dispatcher,
 * loads the matching icon and, for most types, a gray background. The mouse handlers animate
 * borderOP's opacity over 0.2 seconds: fade in on enter, dim to half on press, back to full on
 * release and fade out on leave. Click is raised when the left button is released.
 */
namespace TELRELOR.View.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    /// <summary>
    /// UserControlTitleButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlTitleButton : UserControl
    {
        public enum Button_Type
        {
            min,
            redu,
            max,
            close,
            save,
            center,
            /// <summary>
            /// An alias with the same value as min.
            /// </summary>
            minimized = min
        }

        public delegate void delegateClick(object sender, EventArgs e);
        /// <summary>
        /// 当按钮被点击时触发
        /// </summary>
        public event delegateClick Click;

        Button_Type buttonType;

        /// <summary>
        /// 按钮的操作类型
        /// </summary>
        public Button_Type ButtonType
        {
            get { return this.buttonType; }
            set
            {
                this.buttonType = value;
                // The icon and background are applied later, when the dispatcher runs the queued
                // action on the control's thread, not inside the setter. center has no case and
                // changes nothing, and close keeps its current background.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    switch (value)
                    {
                        case Button_Type.min:
                            this.imageThis.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/Icon/MinIcon.png", UriKind.RelativeOrAbsolute));
                            borderOP.Background = Brushes.Gray;
                            break;
                        case Button_Type.redu:
                            imageThis.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/Icon/ReductionIcon.png", UriKind.RelativeOrAbsolute));
                            borderOP.Background = Brushes.Gray;
                            break;
                        case Button_Type.max:
                            imageThis.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/Icon/MaxIcon.png", UriKind.RelativeOrAbsolute));
                            borderOP.Background = Brushes.Gray;
                            break;
                        case Button_Type.close:
                            imageThis.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/Icon/CloseIcon.png"));
                            break;
                        case Button_Type.save:
                            imageThis.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/chat/save2.png"));
                            borderOP.Background = Brushes.Gray;
                            break;
                    }
                }), null);
            }
        }

        public UserControlTitleButton()
        {
            this.InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DoubleAnimation an = new DoubleAnimation(1, 0.5, new Duration(TimeSpan.FromSeconds(0.2)));
            // Each BeginAnimation replaces any animation already running on Opacity.
            borderOP.BeginAnimation(UserControl.OpacityProperty, an);
            // Marking the press handled stops normally registered MouseDown handlers on ancestors,
            // such as a window-drag handler, from running for it.
            e.Handled = true;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoubleAnimation an = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            borderOP.BeginAnimation(UserControl.OpacityProperty, an);
            // Raised on release over the grid wherever the press began, since the mouse is not
            // captured.
            if (Click != null)
            {
                Click(this, new EventArgs());
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            DoubleAnimation an = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            borderOP.BeginAnimation(UserControl.OpacityProperty, an);
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Starts from 0.5 rather than the current opacity, so leaving after a hover jumps from
            // 1 to 0.5 before fading.
            DoubleAnimation an = new DoubleAnimation(0.5, 0, new Duration(TimeSpan.FromSeconds(0.2)));
            borderOP.BeginAnimation(UserControl.OpacityProperty, an);
        }
    }
}
