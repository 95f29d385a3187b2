/*
 * Shows and sends the group chat of the current conference inside a WPF panel. On load it fetches
 * the stored chat for the current conference ID, keeps and renders only messages under 24 hours
 * old, and saves the chat again on unload. Incoming native group-chat events are unmarshalled and
 * checked for commands before anything is shown. Other text, and text typed and sent here, passes
 * through AddMessage, which adds a time separator when there is a gap. The static ucGroupChat
 * field points to the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows;
using TELRELOR.Interface;
using System.Threading.Tasks;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// Interaction logic for UserControlGroupChat.xaml
    /// </summary>
    public partial class UserControlGroupChat : BaseUserControl
    {

        /// <summary>
        /// Backing field only; the IsShowGroupChat setter also updates the conference flag, the
        /// visibility and the video layout.
        /// </summary>
        bool isShowGroupChat;
        /// <summary>
        /// Last rendered message, which AddMessage compares against to decide on a time separator;
        /// nothing shown here resets it.
        /// </summary>
        IMessage previousMSG;
        IChat chatNote;

        public IChat ChatNote
        {
            // Lazily selects the conference's GroupChat, or creates one tagged with the conference
            // ID and GroupChat room type if none exists; a created chat is only persisted when
            // Unloaded calls Save.
            get
            {
                if (chatNote == null)
                {
                    chatNote = IApp.IResources.ChatFactory.Select(IApp.IResources.Conference.CurrentConferenceID, ChatRoomType.GroupChat);
                    if (chatNote == null)
                    {
                        chatNote = IApp.IResources.ChatFactory.CreateChat();
                        chatNote.ChatId = IApp.IResources.Conference.CurrentConferenceID;
                        chatNote.RoomType = ChatRoomType.GroupChat;
                    }
                }
                return chatNote;
            }
        }

        private FlowDocument FlowDoc
        {
            get
            {
                return richTextBox.Document;
            }
        }

        /// <summary>
        /// Set before InitializeComponent, so a later instance replaces an earlier one here.
        /// </summary>
        public static UserControlGroupChat ucGroupChat;
        public UserControlGroupChat()
        {
            ucGroupChat = this;
            InitializeComponent();
        }

        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This overwrites any chat created earlier by ChatNote; if Select returns null, the
            // ChatNote getter creates one on first use.
            chatNote = IApp.IResources.ChatFactory.Select(IApp.IResources.Conference.CurrentConferenceID, ChatRoomType.GroupChat);
            if (chatNote != null && chatNote.Messages != null)
            {
                List<IMessage> tempMSGS = new List<IMessage>();
                foreach (IMessage imsg in chatNote.Messages)
                {
                    // For example, a message 25 hours old is neither shown nor kept, and replacing
                    // Messages drops it from the next Save.
                    if (DateTime.Now - imsg.Time < TimeSpan.FromHours(24))
                    {
                        AddMessage(imsg);
                        tempMSGS.Add(imsg);
                    }
                }
                chatNote.Messages = tempMSGS;
            }
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Skipped while no chat has been selected or created yet.
            if (chatNote != null)
                chatNote.Save();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        public void ShowGroupChat(object param)
        {
            IsShowGroupChat = !IsShowGroupChat;
        }

        public bool IsShowGroupChat
        {
            get
            {
                return isShowGroupChat;
            }
            // The conference flag is updated first, and the video layout is asked to resize last,
            // after the visibility change; Hidden, unlike Collapsed, keeps the control's layout
            // space.
            set
            {
                IApp.IResources.Conference.ShownGroupChat = value;
                isShowGroupChat = value;
                if (value)
                {
                    Visibility = Visibility.Visible;
                }
                else
                    Visibility = Visibility.Hidden;
                Interaction("ResizeOrMoveVideo", "");
            }
        }

        #region 1、聊天室消息处理

        //接收消息
        public void VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT(IntPtr ptr)
        {
            // Copies the native event struct into a managed value before reading the sender URI
            // and text.
            ServiceAccess.Vidyo32.VidyoClientOutEventGroupChat messageNotificationEvent =
                (ServiceAccess.Vidyo32.VidyoClientOutEventGroupChat)Marshal.
                PtrToStructure(ptr, typeof(ServiceAccess.Vidyo32.VidyoClientOutEventGroupChat));
            // Commands between clients, and the room controller's JSON commands, travel as
            // group-chat text; they are carried out and not shown.
            string text = messageNotificationEvent.GetMessage();
            if (Handler.CommandHandler.CheckCommand(messageNotificationEvent.uri, text))
            {
                Handler.CommandHandler.ReceiveZSTCommand(messageNotificationEvent.uri, text, true);
                return;
            }
            // Text counts as a JSON command when it starts with a brace and contains the quoted
            // key type.
            if (text.StartsWith("{") && text.Contains("\"type\""))
            {
                Handler.CommandHandler.ReceveXMPPCommand(text);
                return;
            }

            // The message is stored in the chat before its fields are filled; the display fields
            // are then read from the same event.
            IMessage imsg = IApp.IResources.ChatFactory.CreateMessage();
           ChatNote.Messages.Add(imsg);

           imsg.UserName = messageNotificationEvent.GetDisplayName();
            imsg.Context = messageNotificationEvent.GetMessage();
            // The native callback may arrive off the UI thread, so rendering, which touches the
            // panel and scroll viewer, is marshalled synchronously onto the dispatcher.
            Dispatcher.Invoke(new Action(
                () =>
                {
                    AddMessage(imsg);
                })
                , null);
        }

        //发送消息
        void SendGroupChatMSG(string str)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventGroupChat cle = new ServiceAccess.Vidyo32.VidyoClientInEventGroupChat();
            // StrToByteMSG fills the struct's byte buffer; the struct is then copied into
            // unmanaged memory of its marshalled size and passed with that size.
            cle.StrToByteMSG(str);
            int size = Marshal.SizeOf(cle);
            IntPtr cle_ptr = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(cle, cle_ptr, true);
            ServiceAccess.Vidyo32.VidyoClientSendEvent(
                ServiceAccess.Vidyo32.VidyoClientInEvent.CLIENT_IN_EVENT_GROUP_CHAT, cle_ptr, size);
        }

        #endregion

        void AddMessage(IMessage imsg)
        {
            // A separator comes before the very first message and whenever the gap exceeds 5
            // minutes: 10:00 then 10:06 adds one, 10:00 then 10:04 does not.
            if (previousMSG != null)
            {
                if (imsg.Time - previousMSG.Time > TimeSpan.FromMinutes(5))
                    stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
            }
            else
                stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
            previousMSG = imsg;
            stackPanelGroupChat.Children.Add(new UserControlGroupChatItem() { MSG = imsg });
            scrollViewer.ScrollToEnd();
        }

        //发送消息
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string cont = BLL.FlowDocToString(FlowDoc);
            // For empty content the input is cleared and a notice is shown for 2 seconds; a
            // background task sleeps, then closes the notice on the UI thread.
            if (string.IsNullOrEmpty(cont))
            {
                FlowDoc.Blocks.Clear();
                Pop_InputNotice.IsOpen = true;
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(2000);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Pop_InputNotice.IsOpen = false;
                    }));
                });
                return;
            }
            // Rendered locally first, then sent over the native channel, then stored in the chat
            // record.
            IMessage imsg = IApp.IResources.ChatFactory.CreateMessage();
            imsg.UserName = IApp.IResources.User.CurrentUserDisplay;
            imsg.Context = cont;
            AddMessage(imsg);
            SendGroupChatMSG(cont);
            ChatNote.Messages.Add(imsg);
            FlowDoc.Blocks.Clear();
        }

        //关闭聊天窗口
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no meeting instance exists.
            Model.Meeting.meeting?.IsShowGroupChat(false);
        }

        //保存聊天记录
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            BLL.ExportChatNote(ChatNote);
        }

        private void richTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            richTextBox.Focus();
        }

        private void richTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends instead of inserting a line break; Button_Click ignores its arguments,
            // so nulls are fine.
            if (e.Key == Key.Enter)
            {
                Button_Click(null, null);
                e.Handled = true;
            }
        }

        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            Pop_faceBoard.IsOpen = true;
        }

        private void UserControlFaceBoard_FaceClick(object sender, EventArgs e)
        {
            Image img = new Image();
            img.Source = (sender as Image).Source;
            img.Tag = (sender as Image).Tag;
            img.Height = img.Width = 20;
            if (!(FlowDoc.Blocks.FirstBlock is Paragraph))
            {
                FlowDoc.Blocks.Clear();
                FlowDoc.Blocks.Add(new Paragraph());
            }

            (FlowDoc.Blocks.FirstBlock as Paragraph).Inlines.Add(img);
            Pop_faceBoard.IsOpen = false;
        }
    }
}
