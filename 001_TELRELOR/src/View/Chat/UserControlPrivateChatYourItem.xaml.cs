/*
 * Shows one chat message from the other party in a private chat. The shown sender name is limited
 * through GetLimitString with a limit of 8. The text is placed as plain content.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using Tools;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlPrivateChatYourItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPrivateChatYourItem : UserControl
    {
        private IMessage message;
        public IMessage Message
        {
            get { return message; }
            set
            {
                message = value;
                // Context is assigned straight to Content, so it is shown as given with no rich
                // text conversion.
                this.labelName.Content = TextHelper.GetLimitString(8, message.UserName);
                this.RichTextBoxMessage.Content = message.Context;
            }
        }
        public bool HideDisplayName
        {
            set
            {
                // Only true has an effect, collapsing the name label and its decoration for
                // consecutive messages. False leaves the current state unchanged.
                if (value)
                {
                    this.gridThis.Margin = new Thickness(0, 0, 0, 4);
                    this.labelName.Visibility = System.Windows.Visibility.Collapsed;
                    this.borderSharp.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public UserControlPrivateChatYourItem()
        {
            InitializeComponent();
        }
    }
}
