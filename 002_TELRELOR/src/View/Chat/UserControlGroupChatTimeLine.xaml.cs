/*
 * Shows a time divider in group chat; setting Time writes only the time of day in the current
 * culture's short format, so the date part is not shown.
 */
using System;
using System.Windows.Controls;
namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlGroupChatTimeLine.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGroupChatTimeLine : UserControl
    {
        public DateTime Time
        {
            set
            {
                labelTime.Content = value.ToShortTimeString();
            }
        }
        public UserControlGroupChatTimeLine()
        {
            InitializeComponent();
        }
    }
}
