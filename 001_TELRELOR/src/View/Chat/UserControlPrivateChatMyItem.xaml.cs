/*
 * Shows one chat message sent by the local user in a private chat. The shown sender name is
 * limited through GetLimitString with a limit of 8. The text is placed as plain content.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using Tools;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlPrivateChatMyItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPrivateChatMyItem : UserControl
    {
        private IMessage message;
        public IMessage Message
        {
            get { return message; }
            set
            {
                message = value;
                // Unlike the group chat item, Context is assigned directly as content, without
                // conversion to a flow document.
                this.labelName.Content = TextHelper.GetLimitString(8, message.UserName);
                this.RichTextBoxMessage.Content = message.Context;
            }
        }
        public bool HideDisplayName
        {
            set
            {
                // Only true has an effect: it collapses the name and its decoration and tightens
                // the margin. Setting false afterwards does not restore them.
                if (value)
                {
                    this.gridThis.Margin = new Thickness(0, 0, 0, 4);
                    this.labelName.Visibility = System.Windows.Visibility.Collapsed;
                    this.borderSharp.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public UserControlPrivateChatMyItem()
        {
            InitializeComponent();
        }
    }
}
