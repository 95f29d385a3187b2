/*
 * Separator row that shows a short clock time between group chat messages. Its Time property is
 * write-only and only updates the label.
 */
using System;
using System.Windows;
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
            // Only the short time appears, so separators on different days look alike.
            set { this.labelTime.Content = value.ToShortTimeString(); }
        }
        public UserControlGroupChatTimeLine()
        {
            InitializeComponent();
        }
    }
}
