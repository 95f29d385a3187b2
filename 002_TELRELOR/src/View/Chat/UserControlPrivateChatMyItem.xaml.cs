/*
 * Shows one of the user's own messages in a private chat: setting Message stores it, puts the name
 * returned by TextHelper.GetLimitString with 8 in the label, and fills the rich text box from the
 * message text. HideDisplayName collapses the name label and borderSharp and shrinks the margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TELRELOR.BO;
using TELRELOR.Handler;
using Tools;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlPrivateChatMyItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPrivateChatMyItem : UserControl
    {
        Message message;
        public Message Message
        {
            get { return message; }
            set
            {
                message = value;

                // message is dereferenced at once, so assigning null throws
                // NullReferenceException.
                this.labelName.Content = TextHelper.GetLimitString(8, message.UserName);
                this.RichTextBoxMessage.Document = BLLHandler.StrToFlwoDoc(message.Context);
            }
        }
        public bool HideDisplayName
        {
            set
            {
                // Only true has an effect; setting false later does not restore the margin or make
                // the name and border visible again.
                if (value)
                {
                        this.gridThis.Margin = new Thickness(0, 0, 0, 4);                        
                        this.labelName.Visibility = Visibility.Collapsed;
                        this.borderSharp.Visibility = Visibility.Collapsed;
                }
            }
        }
        public UserControlPrivateChatMyItem()
        {
            InitializeComponent();
        }
    }
}
