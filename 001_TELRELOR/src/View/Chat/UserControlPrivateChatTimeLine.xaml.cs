/*
 * Separator row that shows a short clock time between private chat messages. Time is write-only
 * and only updates the label.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlPrivateChatTimeLine.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPrivateChatTimeLine : UserControl
    {
        public DateTime Time
        {
            // Only the short time string is shown; the date is not displayed.
            set { this.labelTime.Content = value.ToShortTimeString(); }
        }
        public UserControlPrivateChatTimeLine()
        {
            InitializeComponent();
        }
    }
}
