/*
 * Shows the time at which a chat message appeared, as a label.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// 出一条消息出现的时间。
    /// </summary>
    public partial class UserControlGroupChatTimeLine : UserControl
    {
        /// <summary>
        /// 设置时间。
        /// </summary>
        public DateTime Time
        {
            set
            {
                // ToShortTimeString drops the date and follows the current culture's short time
                // pattern, so 14:05 on any day shows the same text.
                this.labelTime.Content = value.ToShortTimeString();
            }
        }
        /// <summary>
        /// 出一条消息出现的时间。
        /// </summary>
        public UserControlGroupChatTimeLine()
        {
            InitializeComponent();
        }
    }
}
