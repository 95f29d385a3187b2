/*
 * Meeting control bar whose full-screen toggle passes its checked state to the window that hosts
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// MeetingControlBoard.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingControlBoard : UserControl
    {
        public MeetingControlBoard()
        {
            InitializeComponent();
        }

        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source is UserControls.UserControlImgToggleButton button)
            {
                // IsChecked is nullable, so an unset state counts as not full screen. The control
                // must be hosted in a WindowMeetingControl, because the cast result is used
                // directly.
                bool value = button.IsChecked == true ? true : false;
                (Window.GetWindow(this) as WindowMeetingControl).FullScreen(value);
            }
        }
    }
}
