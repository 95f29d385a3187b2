/*
 * A separator row in the chat list that shows only the time of day of the value assigned to Time.
 */
using System;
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
            set
            {
                // ToShortTimeString drops the date, so two separators a day apart can read the
                // same.
                this.labelTime.Content = value.ToShortTimeString();
            }
        }
        public UserControlPrivateChatTimeLine()
        {
            InitializeComponent();
        }
    }
}
