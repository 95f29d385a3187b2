/*
 * Shows one group chat message: assigning MSG stores it, puts the sender's user name in the label
 * and loads the message text into the rich text box.
 */
using System.Windows.Controls;
using TELRELOR.BO;
using TELRELOR.Handler;
namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlGroupChatItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGroupChatItem : UserControl
    {
        Message msg;
        public Message MSG
        {
            set
            {
                msg = value;
                this.labelDisplayName.Content = value.UserName;
                this.richTextBox.Document = BLLHandler.StrToFlwoDoc(value.Context);
            }
        }
        public UserControlGroupChatItem()
        {
            InitializeComponent();
        }
    }
}
