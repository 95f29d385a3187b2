/*
 * One-to-one chat window for a peer identified by displayName and addressed by uri. On load it
 * replays the stored chat note's messages from the last 24 hours. Incoming text arrives through
 * StrMessage and outgoing text through the send button or Enter; both pass through AddMessage for
 * display and are added to ChatNote.Messages. Outgoing text is also marshalled to the client
 * library as a message event. The note is saved when the window unloads, and on close the window
 * removes its entry from the conference's PrivateChatWinList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TELRELOR.Interface;
using Microsoft.Win32;
using System.Threading.Tasks;
using Tools;

namespace TELRELOR.View.Chat
{
    public partial class WindowPrivateChat : Window
    {
        private string uri;
        private string displayName;
        private string strMessage;
        /// <summary>
        /// Last message shown; AddMessage compares against it to decide on time lines and hidden
        /// names.
        /// </summary>
        private IMessage previousMSG;
        private IChat chatNote;
        /// <summary>
        /// Set through UserOnLine; Enter sends only while this is true.
        /// </summary>
        private bool userOnLine = true;

        public bool UserOnLine
        {
            set
            {
                userOnLine = value;
                // Dispatcher.Invoke lets the presence update come from any thread while the
                // controls change on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    buttonSend.IsEnabled = value;
                    labelUserState.Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }));
            }
        }

        public IChat ChatNote
        {
            get
            {
                // Lazily finds the stored PI chat for displayName, or creates a new one keyed by
                // it, so export has a note even when there is no history.
                if (chatNote == null)
                {
                    chatNote = TELRELOR.Interface.IApp.IResources.ChatFactory.Select(displayName, ChatRoomType.PI);
                    if (chatNote == null)
                    {
                        chatNote = TELRELOR.Interface.IApp.IResources.ChatFactory.CreateChat();
                        chatNote.ChatId = displayName;
                        chatNote.RoomType = ChatRoomType.PI;
                    }
                }
                return chatNote;
            }
        }

        #region Properties
        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        public string DispalyName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public string StrMessage
        {
            set
            {
                strMessage = value;
                //窗体任务栏闪烁，属于通知类型的非活动状态情况
                Tools.WinAPI.flashTaskBar(new System.Windows.Interop.WindowInteropHelper(this).Handle, WinAPI.falshType.闪动标题 | WinAPI.falshType.灯泡闪动);

                // The taskbar flashes for any value, but only non-empty text becomes a message
                // from the peer.
                if (!string.IsNullOrEmpty(value))
                {
                    IMessage msg = TELRELOR.Interface.IApp.IResources.ChatFactory.CreateMessage();
                    msg.UserName = displayName;
                    msg.Context = value;
                    AddMessage(msg);
                    ChatNote.Messages.Add(msg);
                }
            }
        }
        #endregion Properties

        public WindowPrivateChat()
        {
            InitializeComponent();
            this.Closed += WindowPrivateChat_Closed;
        }

        public static WindowPrivateChat ShowNewWinPrivateChat(string uri, string disname)
        {
            // Uri and display name are set before Show, because the title, the history lookup and
            // message sorting all key on displayName.
            WindowPrivateChat p = new WindowPrivateChat();
            p.Uri = uri;
            p.DispalyName = disname;
            p.Title = p.displayName;
            p.labelTitle.Content = "正在聊天-" + p.displayName;
            p.Show();
            return p;
        }

        private void WindowPrivateChat_Closed(object sender, EventArgs e)
        {
            // Removes this window's entry, keyed by displayName, only when it is present.
            if (TELRELOR.Interface.IApp.IResources.Conference.PrivateChatWinList.ContainsKey(displayName))
            {
                TELRELOR.Interface.IApp.IResources.Conference.PrivateChatWinList.Remove(displayName);
            }
        }

        private void SendPrivateChatMSG(string uri, string str)
        {
            // Fills the struct with the peer uri and the text, copies it into unmanaged memory of
            // its marshalled size, and sends it as a message event.
            TELRELOR.ServiceAccess.Vidyo32.VidyoClientInEventPrivateChat par = new TELRELOR.ServiceAccess.Vidyo32.VidyoClientInEventPrivateChat();
            par.StrToByteUri(uri);
            par.StrToByteMSG(str);

            int size = Marshal.SizeOf(par);
            IntPtr buffer = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(par, buffer, true);
            TELRELOR.ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_MESSAGE, buffer, size);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Flattens the input document to a string; an empty result shows a notice for two
            // seconds instead of sending.
            string str = Tools.TextHelper.FlowDocToString(richTextBox.Document);
            if (!string.IsNullOrEmpty(str))
            {
                IMessage msg = TELRELOR.Interface.IApp.IResources.ChatFactory.CreateMessage();
                msg.UserName = TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay;
                msg.Context = str;
                AddMessage(msg);
                // The message is shown locally first, then sent and recorded in the note.
                SendPrivateChatMSG(uri, str);
                ChatNote.Messages.Add(msg);
            }
            else
            {
                Pop_InputNotice.IsOpen = true;
                // The sleep runs on a pool thread so the UI stays responsive; closing the popup
                // goes back through the Dispatcher.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(2000);
                    this.Dispatcher.Invoke(new Action(() => { Pop_InputNotice.IsOpen = false; }));
                });
            }
            // Input is cleared whether or not anything was sent.
            richTextBox.Document.Blocks.Clear();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnMIN_Click(object sender, EventArgs e)
        {
            this.WindowState = WindowState.Minimized;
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

            // A document with no blocks, or whose first block is not a Paragraph, is rebuilt as
            // one paragraph holding its flattened text, so the face image can be appended to it.
            if (!(richTextBox.Document.Blocks.FirstBlock is Paragraph))
            {
                var text = Tools.TextHelper.FlowDocToString(richTextBox.Document);
                richTextBox.Document.Blocks.Clear();
                richTextBox.Document.Blocks.Add(new Paragraph(new System.Windows.Documents.Run(text)));
            }
            (richTextBox.Document.Blocks.FirstBlock as Paragraph).Inlines.Add(img);
            Pop_faceBoard.IsOpen = false;
        }

        private void richTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (userOnLine)
                    Button_Click(null, null);
                // Enter is always marked handled, so it never inserts a line break, even while the
                // peer is offline.
                e.Handled = true;
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigns the field directly, so with no stored note chatNote stays null until
            // ChatNote is read.
            chatNote = TELRELOR.Interface.IApp.IResources.ChatFactory.Select(displayName, ChatRoomType.PI);
            if ((chatNote != null) && (chatNote.Messages != null))
            {
                List<IMessage> MsgCache = new List<IMessage>();
                foreach (IMessage im in chatNote.Messages)
                {
                    // Only messages under 24 hours old are shown, and the list is replaced with
                    // just those; a message from 25 hours ago is neither displayed nor kept in the
                    // note.
                    if ((DateTime.Now - im.Time) < TimeSpan.FromHours(24))
                    {
                        AddMessage(im);
                        MsgCache.Add(im);
                    }
                }
                chatNote.Messages = MsgCache;
            }
        }

        private void AddMessage(IMessage imsg)
        {
            // Messages whose UserName equals displayName come from the peer; any other name is
            // shown as the local user's.
            if (imsg.UserName == displayName) //收到消息是别人发的
            {
                UserControlPrivateChatYourItem items = new UserControlPrivateChatYourItem();
                items.Message = imsg;
                if (previousMSG != null)
                {
                    // The first message, or one more than 5 minutes after the previous, gets a
                    // time line above it; within 5 minutes a repeated sender's name is hidden.
                    // Peer messages at 10:00 and 10:03 show one time line and one name, while
                    // 10:00 and 10:06 show two time lines and the name twice.
                    if (imsg.Time - previousMSG.Time > TimeSpan.FromMinutes(5))            //发送间隔超过5分钟       
                    {
                        stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine { Time = imsg.Time });    // 加入时间线
                    }
                    else if (imsg.UserName == previousMSG.UserName)                         //消息来自同一用户 
                    {
                        items.HideDisplayName = true;
                    }
                }
                else
                {
                    stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine { Time = imsg.Time });
                }

                previousMSG = imsg;
                stackPanelPrivateChat.Children.Add(items);
            }
            else
            {
                // Same time line and name rules as the peer branch, using the local-user item.
                UserControlPrivateChatMyItem items = new UserControlPrivateChatMyItem();
                items.Message = imsg;
                if (previousMSG != null)
                {
                    if (imsg.Time - previousMSG.Time > TimeSpan.FromMinutes(5))            //发送间隔超过5分钟       
                    {
                        stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine { Time = imsg.Time });    // 加入时间线
                    }
                    else if (imsg.UserName == previousMSG.UserName)                         //消息来自同一用户 
                    {
                        items.HideDisplayName = true;
                    }
                }
                else
                {
                    stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine { Time = imsg.Time });
                }

                previousMSG = imsg;
                stackPanelPrivateChat.Children.Add(items);
            }
            // Keeps the newest message in view.
            scrollViewer.ScrollToEnd();
        }

        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves only a note that was loaded or created; a window with no history whose
            // ChatNote was never read saves nothing.
            if (chatNote != null)
            {
                chatNote.Save();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Goes through ChatNote so a note is created if none exists yet.
            BLL.ExportChatNote(ChatNote);
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, so the drag starts only in that state.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
