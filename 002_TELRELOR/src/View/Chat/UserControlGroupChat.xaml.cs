/*
 * Shows the group chat panel for the current conference. On load it reads the stored chat record,
 * drops messages older than 24 hours, and renders the rest. Incoming native chat events and
 * locally sent text both become Message objects that are added to the record and rendered through
 * AddMessage. AddMessage uses previousMSG to decide where time separators go. The record is saved
 * when the control unloads and can be exported on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static ServiceAccess.Vidyo32;
using TELRELOR.BO;
using TELRELOR.BO.Resource;
using TELRELOR.Handler;
using TELRELOR.Model;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlGroupChat.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGroupChat : BaseUserControl
    {
        /// <summary>
        /// Set in the constructor, so it always points at the most recently constructed instance; a
        /// later instance replaces it.
        /// </summary>
        public static UserControlGroupChat ucGroupChat;
        public UserControlGroupChat()
        {
            ucGroupChat = this;
            InitializeComponent();
        }

        private bool isShowGroupChat;
        /// <summary>
        /// Last rendered message, compared by AddMessage to decide whether a new time separator is
        /// needed.
        /// </summary>
        private Message previousMSG = null;

        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigns the field directly and can leave it null when no record exists; the ChatNote
            // getter then creates one on first use.
            chatNote =TELRELOR.BO.Resource.ChatFactory.Select(TELRELOR.BO.Resource.Conference.CurrentConferenceID, ChatRoomType.GroupChat);

            if (chatNote != null &&chatNote.Messages != null)
            {
                List<Message> messages = new List<Message>();
                foreach (Message item in chatNote.Messages)
                {
                    // A message stamped 25 hours ago is neither rendered nor kept, because the
                    // list is replaced at the end of the loop, so the next Save no longer contains
                    // it.
                    if (DateTime.Now - item.Time < TimeSpan.FromHours(24))
                    {
                        this.AddMessage(item);
                        messages.Add(item);
                    }
                    
                }
                chatNote.Messages = messages;
            }
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when no record was ever loaded or created.
            if (chatNote != null )
            {
                chatNote.Save();
            }
          
        }

        /// <summary>
        /// The parameter is ignored; each call flips visibility.
        /// </summary>
        public void ShowGroupChat(object param)
        {
            this.IsShowGroupChat = !IsShowGroupChat;
        }

        private TELRELOR.BO.Chat chatNote;

        public TELRELOR.BO.Chat ChatNote
        {
            get
            {
                // Lazily resolves the record: it looks up the stored chat for the current
                // conference, or creates a new one tagged with that conference ID and the
                // GroupChat type.
                if (chatNote == null)
                {
                chatNote = ChatFactory.Select(Conference.CurrentConferenceID, ChatRoomType.GroupChat);
                if(chatNote==null)
                  {
                   chatNote = ChatFactory.CreateChat();
                   chatNote.ChatId = Conference.CurrentConferenceID;
                   chatNote.RoomType = ChatRoomType.GroupChat;
                   }
                }
                return chatNote;
            }
        }


        public bool IsShowGroupChat
        {
            get { return isShowGroupChat; }
            set
            {
                // Publishes the state to Conference before changing visibility; Collapsed also
                // removes the panel from layout.
                Conference.ShownGroupChat = value;
                isShowGroupChat = value;
                if (value)
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Collapsed;
            }
        }

        public void VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT1(IntPtr ptr)
        {
            // Copies the native event into a managed struct; the same pointer is still passed to
            // the meeting view below.
            VidyoClientOutEventGroupChat msg = (VidyoClientOutEventGroupChat)Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventGroupChat));

            Message imsg = ChatFactory.CreateMessage();
            this.ChatNote.Messages.Add(imsg);
            imsg.UserName = msg.GetDisplayName();
            imsg.Context = msg.GetMessage();

            // Rendering is sent to the UI thread with Dispatcher.Invoke because the panel's
            // children may only be changed there.
            this.Dispatcher.Invoke(new Action(() =>
            {
                AddMessage(imsg);
            }));

            // Both meeting notifications are skipped when no meeting instance exists.
            Meeting.meeting?.RecivedGroupChatMSG(ptr);
            Meeting.meeting?.DisplayMsgContent(imsg.UserName, imsg.Context, null, 0);
        }

        private void AddMessage(Message imsg)
        {
            // The first message always gets a separator. Later ones get one only when more than 5
            // minutes passed since the previous message: 10:00 gets one, 10:03 does not, and 10:09
            // does.
            if (previousMSG != null)
            {
                if (imsg.Time - previousMSG.Time > TimeSpan.FromMinutes(5))
                {
                    this.stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
                }
            }
            else
            {
                this.stackPanelGroupChat.Children.Add(new UserControlGroupChatTimeLine() { Time = imsg.Time });
            }
            previousMSG = imsg;
            this.stackPanelGroupChat.Children.Add(new UserControlGroupChatItem() { MSG = imsg });
            this.scrollViewer.ScrollToEnd();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string msg = TELRELOR.Handler.BLLHandler.FlowDocToString(FlowDoc);
            // Empty input clears the editor and shows a notice for 2 seconds; a background task
            // waits, then closes the popup on the UI thread.
            if (string.IsNullOrEmpty(msg))
            {
                FlowDoc.Blocks.Clear();
                Pop_InputNotice.IsOpen = true;
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(2000);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Pop_InputNotice.IsOpen = false;
                    }));
                });
                return;
            }

            // Renders locally first, then sends, then records the message, so the sender sees it
            // without waiting for an echo.
            Message imsg = ChatFactory.CreateMessage();
            imsg.UserName = User.CurrentUserDisplay;
            imsg.Context = msg;
            AddMessage(imsg);

            ClientApiHandler.SendGroupChatMSG(msg);

            this.ChatNote.Messages.Add(imsg);
            FlowDoc.Blocks.Clear();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            @IsShowGroupChat = false;
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            TELRELOR.Handler.BLLHandler.ExportChatNote(ChatNote);
        }

        private void richTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            richTextBox.Focus();
        }

        private void richTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Button_Click does not read its arguments, so nulls are acceptable; Handled stops
                // Return from inserting a line break.
                Button_Click(null, null);
                e.Handled = true;
            }
        }

        private FlowDocument FlowDoc
        {
            get { return this.richTextBox.Document; }
        }

        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            Pop_faceBoard.IsOpen = true;
        }

        private void UserControlFaceBoard_FaceClick(object sender, EventArgs e)
        {
            // Builds a new 20-by-20 Image that copies the clicked face's source and tag, instead
            // of moving the board's own element into the editor.
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = (sender as System.Windows.Controls.Image).Source;
            image.Tag = (sender as System.Windows.Controls.Image).Tag;
            image.Height = image.Width = 20;
            // An empty document has no first block, so this also creates the paragraph the face is
            // appended to.
            if (!(this.FlowDoc.Blocks.FirstBlock is Paragraph))
            {
                this.FlowDoc.Blocks.Clear();
                this.FlowDoc.Blocks.Add(new Paragraph());
            }
            (this.FlowDoc.Blocks.FirstBlock as Paragraph).Inlines.Add(image);
            Pop_faceBoard.IsOpen = false;
        }
    }
}
