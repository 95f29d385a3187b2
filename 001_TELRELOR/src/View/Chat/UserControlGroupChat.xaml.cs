/*
 * Group chat panel for the current conference that shows, sends and stores chat messages. Incoming
 * messages arrive as unmanaged client events and are shown through AddMessage on the UI thread.
 * Outgoing text is read from the rich text box, shown locally, sent through the video client, and
 * appended to ChatNote. On load, it shows only the last 24 hours of stored messages and trims the
 * stored list to match. It saves the chat record on unload and can export it on request.
 * AddMessage keeps previousMSG so it can insert time separators between messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using ServiceAccess;
using TELRELOR.Interface;
using TELRELOR.Interface.IApp;
using Tools;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlGroupChat.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGroupChat : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance, so other code can reach this panel without
        /// a reference to it.
        /// </summary>
        public static UserControlGroupChat ucGroupChat;
        private bool isShowGroupChat;
        private IMessage previousMSG; //记录上一个消息，用于判断是否显示时间
        IChat chatNote;
        /// <summary>
        /// Lazily looks up the group chat record for the current conference ID, creating one with
        /// that ID and room type if none exists.
        /// </summary>
        public IChat ChatNote
        {
            get
            {
                if (chatNote == null)
                {
                    chatNote = IResources.ChatFactory.Select(IResources.Conference.CurrentConferenceID, ChatRoomType.GroupChat);
                    if (chatNote == null)
                    {
                        chatNote = IResources.ChatFactory.CreateChat();
                        chatNote.ChatId = IResources.Conference.CurrentConferenceID;
                        chatNote.RoomType = ChatRoomType.GroupChat;
                    }
                }
                return chatNote;
            }
        }
        private FlowDocument FlowDoc
        {
            get { return richTextBox.Document; }
        }
        public UserControlGroupChat()
        {
            ucGroupChat = this;
            InitializeComponent();
        }
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A blank conference ID falls back to a timestamp string, so the lookup finds no
            // record and nothing is loaded.
            string conferenceID = String.IsNullOrWhiteSpace(IResources.Conference.CurrentConferenceID) ? DateTime.Now.ToString("MMddHHmmssfff") : IResources.Conference.CurrentConferenceID;
            chatNote = IResources.ChatFactory.Select(conferenceID, ChatRoomType.GroupChat);
            //默认加载最近24小时的消息
            if (chatNote != null && chatNote.Messages != null)
            {
                List<IMessage> messages = new List<IMessage>();
                foreach (var message in chatNote.Messages)
                {
                    // Example: a message from 23 hours ago is shown and kept, while one from 25
                    // hours ago is dropped from both the view and the saved list.
                    if (DateTime.Now - message.Time < TimeSpan.FromHours(24))
                    {
                        this.AddMessage(message);
                        messages.Add(message);
                    }
                }
                // Replaces the stored list with only the recent messages, so older ones are gone
                // when the record is next saved.
                chatNote.Messages = messages;
            }
        }
        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (chatNote != null)
                chatNote.Save();
        }

        /// <summary>
        /// 接收聊天信息
        /// </summary>
        /// <param name="ptr"></param>
        public void VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT(IntPtr ptr)
        {
            // Copies the unmanaged event structure into a managed struct before reading the sender
            // name and text.
            Vidyo32.VidyoClientOutEventGroupChat msg = (Vidyo32.VidyoClientOutEventGroupChat)System.Runtime.InteropServices.Marshal
                        .PtrToStructure(ptr, typeof(Vidyo32.VidyoClientOutEventGroupChat));        
            IMessage imsg = IResources.ChatFactory.CreateMessage();
            this.ChatNote.Messages.Add(imsg);
            imsg.UserName = msg.GetDisplayName();
            imsg.Context = msg.GetMessage();
            // Invoke runs the display update on the control's dispatcher thread, because this
            // method may be called from the client's event thread.
            this.Dispatcher.Invoke(new Action(() =>{this.AddMessage(imsg);}));
        }
        /// <summary>
        /// 发送聊天信息
        /// </summary>
        private void SendGroupChatMSG(string str)
        {
            Vidyo32.VidyoClientInEventGroupChat myGroupMsg = new Vidyo32.VidyoClientInEventGroupChat();
            //构造用户消息
            myGroupMsg.StrToByteMSG(str);
            int eventSize = Marshal.SizeOf(myGroupMsg);
            IntPtr pevent = Marshal.AllocCoTaskMem(eventSize);
            Marshal.StructureToPtr(myGroupMsg, pevent, true);
            //发送事件
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_GROUP_CHAT, pevent, eventSize);
        }
        /// <summary>
        /// 增加显示的消息
        /// </summary>
        private void AddMessage(IMessage imsg)
        {
            //消息中添加时间线
            if (previousMSG != null)
            {
                // Example: the previous message at 10:00 and this one at 10:06 insert a time line;
                // 10:04 would not.
                if (imsg.Time - previousMSG.Time > TimeSpan.FromMinutes(5))
                {
                    this.stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
                }
            }
            else
            {
                // The very first message always gets a time line above it.
                this.stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
            }
            previousMSG = imsg;
            this.stackPanelGroupChat.Children.Add(new UserControlGroupChatItem() { MSG = imsg });
            this.scrollViewer.ScrollToEnd();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string message = TextHelper.FlowDocToString(FlowDoc);
            // For empty input, the leftover blocks are cleared, and a notice pops up for 2
            // seconds. The notice is closed through the dispatcher, because the timer runs on a
            // pool thread.
            if (string.IsNullOrEmpty(message))
            {
                FlowDoc.Blocks.Clear();
                Pop_InputNotice.IsOpen = true;
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(2000);
                    this.Dispatcher.Invoke(new Action(() => {Pop_InputNotice.IsOpen = false;}));
                });
                return;
            }
            IMessage imsg = IResources.ChatFactory.CreateMessage();
            imsg.UserName = IResources.User.CurrentUserDisplay;
            imsg.Context = message;
            // The message is shown locally first, then sent, then recorded, so it appears even
            // though the client does not echo it back here.
            this.AddMessage(imsg);
            SendGroupChatMSG(message);
            this.ChatNote.Messages.Add(imsg);
            FlowDoc.Blocks.Clear();
        }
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
            // Return sends instead of inserting a new line. Marking the event handled stops the
            // box from adding the line break. The null arguments are fine because Button_Click
            // does not read them.
            if (e.Key == Key.Return)
            {
                this.Button_Click(null, null);
                e.Handled = true;
            }
        }
        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            Pop_faceBoard.IsOpen = true;
        }
        private void UserControlFaceBoard_FaceClick(object sender, EventArgs e)
        {
            // A new Image is built because a WPF element can have only one parent, and the face
            // stays in the board. Tag is copied with Source and may identify the face when the
            // document is turned into text.
            Image image = new Image();
            image.Source=(sender as Image).Source;
            image.Tag=(sender as Image).Tag;
            image.Height=image.Width=20;
            // An empty document has no FirstBlock, which also fails this test, so a fresh
            // Paragraph is created to hold the face.
            if (!(FlowDoc.Blocks.FirstBlock is Paragraph))
            {
                FlowDoc.Blocks.Clear();
                FlowDoc.Blocks.Add(new Paragraph());
            }
            (this.FlowDoc.Blocks.FirstBlock as Paragraph).Inlines.Add(image);
            Pop_faceBoard.IsOpen = false;
        }
    }
}
