/*
 * A chat bubble that WindowPrivateChat.AddMessage uses for messages whose sender name equals the
 * chat partner's display name. Setting Message fills the name label and the rich-text body.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;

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
            get { return this.message; }
            set
            {
                // A null value throws here, because UserName is read straight after the
                // assignment.
                this.message = value;
                this.labelName.Content = this.message.UserName;
                this.RichTextBoxMessage.Document = BLL.StrToFlwoDoc(this.message.Context);               
            }
        }
        public bool HideDisplayName
        {
            set 
            {
                // Hiding is one-way, because false is ignored. This is used for a same-sender
                // message within five minutes of the previous one; the bottom margin becomes 4 and
                // the name and bubble shape are hidden.
                if (value == true)
                {                   
                    this.gridThis.Margin = new Thickness(0, 0, 0, 4);
                    this.labelName.Visibility = Visibility.Hidden;
                    this.borderSharp.Visibility = Visibility.Hidden;
                }
            }
        }
        public UserControlPrivateChatYourItem()
        {
            InitializeComponent();
        }
    }
}
