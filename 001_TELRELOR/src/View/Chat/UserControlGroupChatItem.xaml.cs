/*
 * Displays one group chat message as a sender name label plus a read-only rich text body. The body
 * is converted from the stored message text.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using Tools;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlGroupChatItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGroupChatItem : UserControl
    {
        IMessage msg;
        public IMessage MSG
        {
            // Write-only: assigning a message immediately fills the name label and rebuilds the
            // body document from Context.
            set 
            {
                this.msg = value;
                this.labelDisplayName.Content = value.UserName;
                this.richTextBox.Document = TextHelper.StrToFlwoDoc(value.Context);
            }
        }
        public UserControlGroupChatItem()
        {
            InitializeComponent();
        }
    }
}
