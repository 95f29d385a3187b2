/*
 * Shows one group chat message: setting MSG keeps the message, puts its UserName in the label and
 * loads its Context into the rich text box after conversion by BLL.StrToFlwoDoc.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// 群聊的一条具体信息显示。
    /// </summary>
    public partial class UserControlGroupChatItem : UserControl
    {
        /// <summary>
        /// 消息内容。
        /// </summary>
        private IMessage msg;
        /// <summary>
        /// 获取或设置消息内容。
        /// </summary>
        public TELRELOR.Interface.IMessage MSG
        {
            set 
            { 
                msg = value;
                this.labelDisplayName.Content = value.UserName;
                // The whole document is replaced on each assignment, so setting MSG again discards
                // the earlier text.
                this.richTextBox.Document = BLL.StrToFlwoDoc(value.Context); 
            }
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public UserControlGroupChatItem()
        {
            InitializeComponent();
        }
    }
}
