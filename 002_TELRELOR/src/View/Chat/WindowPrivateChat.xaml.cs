/*
 * Runs a one-to-one chat window with a single peer, identified by an account (Uri) and a display
 * name. ShowNewWinPrivateChat sets both before showing the window, and this order matters because
 * the display name is the key for the stored chat, for the open-window registry and for deciding
 * how each message is drawn. Incoming text arrives through the StrMessage setter, and outgoing
 * text comes from the send button or the Enter key. Both paths go through AddMessage and append to
 * ChatNote. Loaded replays recent history, Unloaded saves it, and Closed unregisters the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TELRELOR.BO;
using TELRELOR.Handler;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// WindowPrivateChat.xaml 的交互逻辑
    /// </summary>
    public partial class WindowPrivateChat : BaseWindow
    {
        #region  字段属性

        private string uri;
        /// <summary>
        /// 登录名
        /// </summary>
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
        private string displayName;
        /// <summary>
        /// 名称
        /// </summary>
        public string DispalyName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        private string strMessage;
        /// <summary>
        /// 字符串消息设置
        /// </summary>
        public string StrMessage
        {
            set
            {
                // The taskbar flash below runs on every assignment, including null or empty
                // values, because it comes before the emptiness check.
                strMessage = value;

                //任务栏图标闪烁
                Tools.WinAPI.flashTaskBar(new System.Windows.Interop.WindowInteropHelper(this).Handle, Tools.WinAPI.falshType.BothForegroundAndTray);
                if (!string.IsNullOrEmpty(value))
                {
                   var msg =  Resource.ChatFactory.CreateMessage();
                   // The peer's display name is used as the author, so AddMessage takes its first
                   // branch for incoming messages.
                   msg.UserName = displayName ;
                   msg.Context = value;
                    AddMessage(msg);

                   // Going through the ChatNote property rather than the field ensures a note
                   // exists even if a message arrives before Loaded has run.
                   ChatNote.Messages.Add(msg);
                }
              

            }
        }

        private Message previousMSG;
        private TELRELOR.BO.Chat chatNote;
        /// <summary>
        /// 为当前人保存的聊天记录
        /// </summary>
        public TELRELOR.BO.Chat ChatNote
        {
            get
            {
                if (chatNote == null)
                {
                    // The stored chat is looked up by the peer's display name. If none exists, a
                    // fresh one is created here but is only persisted later by Save in the
                    // Unloaded handler.
                    chatNote = Resource.ChatFactory.Select(displayName, ChatRoomType.PrivateChat);
                    if (chatNote == null)
                    {
                        chatNote = Resource.ChatFactory.CreateChat();
                        chatNote.ChatId = displayName;
                        chatNote.RoomType = ChatRoomType.PrivateChat;
                    }
                }
                return chatNote;
            }
        }

        private bool userOnLine = true;
        /// <summary>
        /// 在线状态
        /// </summary>
        public bool UserOnLine
        {
            set
            {
                // The field changes at once so the Enter-key handler sees the new state
                // immediately. The control updates are queued on the Dispatcher, so the setter can
                // be called from a non-UI thread.
                userOnLine = value;
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (value)
                        {
                            buttonSend.IsEnabled = true;
                            labelUserState.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            buttonSend.IsEnabled = false;
                            labelUserState.Visibility = Visibility.Visible;
                        }
                    }));
            }
        }

        #endregion

        #region 构造

        /// <summary>
        /// 创建并显示聊天窗口
        /// </summary>
        /// <param name="uri">账号</param>
        /// <param name="disname">显示名</param>
        /// <returns>聊天窗口</returns>
        public static WindowPrivateChat ShowNewWinPrivateChat(string uri, string disname)
        {
            WindowPrivateChat win = new WindowPrivateChat();
            win.Uri = uri;
            win.DispalyName = disname;
            // The title and header come from the display name, which must already be set above.
            win.Title = win.displayName;
            win.labelTitleDisplay.Content = win.displayName;
            win.Show();
            return win;
        }

        public WindowPrivateChat()
        {
            InitializeComponent();
            // Closed is used to drop this window from the conference's private-chat registry.
            this.Closed += new EventHandler(WindowPrivateChat_Closed);
        }

        /// <summary>
        /// 窗口关闭时清除在用窗口中的记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowPrivateChat_Closed(object sender, EventArgs e)
        {
            // The registry is keyed by display name, so removal only works if the window was
            // registered under that same name.
            if (Resource.Conference.PrivateChatWinList.ContainsKey(displayName))
            {
                Resource.Conference.PrivateChatWinList.Remove(displayName);
            }
        }

        #endregion

        #region 发送功能

        /// <summary>
        /// 点击发送按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The rich-text document is flattened to a string. An empty result means there is
            // nothing to send.
            string content = BLLHandler.FlowDocToString(richTextBox.Document);
            if (!string.IsNullOrEmpty(content))
            {
                //界面（自己发送）
                var msg =  Resource.ChatFactory.CreateMessage();
                // The local user's display name is stored as the author. AddMessage therefore
                // draws this message with the second item type, unless that name happens to equal
                // the peer's.
                msg.UserName = Resource.User.CurrentUserDisplay;
                msg.Context = content;
                AddMessage(msg);

                //发送数据
                ClientApiHandler.SendPrivateChatMSG(uri, content);
               
                           // The message is shown and sent before it is recorded in the chat note.
                           ChatNote.Messages.Add(msg);
            }
            else
            {
                Pop_InputNotice.IsOpen = true;
                // A background task waits 2 seconds and then closes the notice on the UI thread,
                // so the UI thread is never blocked by the wait.
                System.Threading.Tasks.Task.Factory.StartNew(() => {
                    System.Threading.Thread.Sleep(2000);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Pop_InputNotice.IsOpen = false;
                    }));
                });
            }
            //清除消息发送框内容
            richTextBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMIN_Click(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// 点击添加表情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            Pop_faceBoard.IsOpen = true;
        }

        /// <summary>
        /// 表情板里的表情被点击时发生（可以有多个）
        /// </summary>
        /// <param name="sender">被点击的表情</param>
        /// <param name="e"></param>
        private void UserControlFaceBoard_FaceClick(object sender, EventArgs e)
        {
            //把表情板选中的表情复制出来
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            // A new Image is built rather than reusing the board's, because a WPF element can have
            // only one parent. Copying Source and Tag keeps the emoji identity that
            // FlowDocToString can later read.
            img.Source = (sender as System.Windows.Controls.Image).Source;
            img.Tag = (sender as System.Windows.Controls.Image).Tag;
            img.Height = 20;
            img.Width = 20;
            //如果第一行不是段落，先变成段落
            if (!(richTextBox.Document.Blocks.FirstBlock is System.Windows.Documents.Paragraph))
            {
                string str = BLLHandler.FlowDocToString(richTextBox.Document);
                richTextBox.Document.Blocks.Clear();
                richTextBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(str)));
            }
            (richTextBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph).Inlines.Add(img);
            //把表情板关闭
            Pop_faceBoard.IsOpen = false;
            richTextBox.AppendText("");
            richTextBox.Focus();
        }

        /// <summary>
        /// 拦截回车键发送消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the RichTextBox handles the key, which lets Enter be
            // taken over before it inserts a line break.
            if (e.Key == Key.Return)
            {
                //此处是使用回车发送信息的代码
                if (userOnLine)
                {
                    // The sender and event arguments are passed as null, which is harmless because
                    // Button_Click does not read them.
                    Button_Click(null, null);
                }
                // Enter is swallowed even while the peer is offline, so it never inserts a new
                // line and sends nothing in that case.
                e.Handled = true;
            }
        }

        #endregion

        #region 历史消息

        /// <summary>
        /// 窗口启动后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded reads the note from the factory unless the ChatNote getter already built it
            // before the window loaded; then the messages shown so far are redrawn from that note.
            if (chatNote == null)
            {
                chatNote = Resource.ChatFactory.Select(displayName, ChatRoomType.PrivateChat);
            }
            else
            {
                this.stackPanelPrivateChat.Children.Clear();
                previousMSG = null;
            }
            // If Select found no stored chat, nothing is replayed. The ChatNote getter creates a
            // note later, when it is first needed.
            if (chatNote != null && chatNote.Messages != null)
            {
                List<Message> holder = new List<Message>();
                foreach (var item in chatNote.Messages)
                {
                    //只显示24小时内的消息
                    if (DateTime.Now - item.Time < System.TimeSpan.FromHours(24))
                    {
                        AddMessage(item);
                        holder.Add(item);
                    }
                }
                // The note's list is replaced with only the recent messages, so the next Save
                // discards everything older than 24 hours.
                chatNote.Messages = holder;
            }
        }

        #endregion

        /// <summary>
        /// 消息的显示控制
        /// </summary>
        /// <param name="imsg"></param>
        private void AddMessage(BO.Message imsg)
        {
            //距上一条超过5分钟（或第一条）时显示时间线
            bool showTimeLine = previousMSG == null || imsg.Time - previousMSG.Time > System.TimeSpan.FromMinutes(5);
            //同一人连续发送时隐藏名称
            bool hideName = !showTimeLine && imsg.UserName == previousMSG.UserName;

            UIElement item;
            if (imsg.UserName == displayName)
            {
                var yourItem = new UserControlPrivateChatYourItem() { Message = imsg };
                if (hideName)
                {
                    yourItem.HideDisplayName = true;
                }
                item = yourItem;
            }
            else
            {
                var myItem = new UserControlPrivateChatMyItem() { Message = imsg };
                if (hideName)
                {
                    myItem.HideDisplayName = true;
                }
                item = myItem;
            }

            if (showTimeLine)
            {
                // The time line is added before the message item so it appears above that message.
                this.stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine() { Time = imsg.Time });
            }
            // previousMSG is updated only after the comparisons above, so each message is compared
            // with the one drawn before it.
            previousMSG = imsg;
            this.stackPanelPrivateChat.Children.Add(item);
            this.scrollViewer.ScrollToEnd();
        }

        /// <summary>
        /// 窗口卸载时保存历史消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // This uses the field, not the property, so a chat that was never loaded or created is
            // not saved.
            if (chatNote != null)
            {
                chatNote.Save();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Reading the property creates an empty note if none exists yet, so the export always
            // has a chat to work with.
            BLLHandler.ExportChatNote(this.ChatNote);
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is not held down, so the button state is checked
            // first.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

    }
}
