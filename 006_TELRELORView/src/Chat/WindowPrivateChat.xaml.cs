/*
 * A private chat window with one remote user, who is addressed by Uri when sending and keyed by
 * display name for the stored chat record and the conference's window list. Text typed locally is
 * drawn through AddMessage, sent to the Vidyo client as a chat event and added to ChatNote.
 * Incoming text arrives through the StrMessage setter, which flashes the taskbar and follows the
 * same draw-and-store path. AddMessage keeps previousMSG across calls, so messages must arrive in
 * time order for separators and name hiding to come out right. Loading redraws the last 24 hours
 * of the record, and unloading saves it.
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
using ServiceAccess;
using TELRELOR.Interface;
using TELRELOR.Tool;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// WindowPrivateChat.xaml 的交互逻辑
    /// </summary>
    public partial class WindowPrivateChat : BaseWindow
    {

        /// <summary>
        /// Uri and the display name are set before Show because the Loaded handler looks up the
        /// chat record by display name. Title reads the backing field, which DispalyName's setter
        /// has just filled.
        /// </summary>
        public static WindowPrivateChat ShowNewWinPrivateChat(string uri,string disname)
         {
             WindowPrivateChat win=new WindowPrivateChat();
           
             win.Uri = uri;
             win.DispalyName = disname;
             win.Title = win.displayName;
             win.labelTitle.Content = "正在聊天-" + win.displayName;
             win.Show();
             return win;
        }

        private bool userOnLine = true;
        /// <summary>
        /// False disables the Send button and shows the offline label. It also stops Enter from
        /// sending, because richTextBox_PreviewKeyDown checks userOnLine.
        /// </summary>
        public bool UserOnLine 
        {
            set 
            {
                userOnLine = value;
                if (value == true)
                {
                    this.buttonSend.IsEnabled = true;
                    this.labelUserState.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.buttonSend.IsEnabled = false;
                    this.labelUserState.Visibility = Visibility.Visible;
                }
            }
        }
        private string uri;

        /// <summary>
        /// This address is what SendPrivateChatMSG targets. The display name, not the address, is
        /// the key for the chat record and the window list.
        /// </summary>
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
        private string displayName;   
        
        public string DispalyName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        private string strMessage;

        /// <summary>
        /// The taskbar flashes before the empty check, so even an empty value flashes it. The
        /// message is attributed to the partner's display name, which makes AddMessage draw it with
        /// UserControlPrivateChatYourItem.
        /// </summary>
        public string StrMessage
        {
            set
            {
                this.strMessage = value;

                WinAPI.flashTaskBar(new System.Windows.Interop.WindowInteropHelper(this).Handle, WinAPI.falshType.WindowAndTray);
                
                if (!string.IsNullOrEmpty(value))
                {
                    IMessage imsg=IApp.IResources.ChatFactory.CreateMessage();
                    imsg.UserName =this.displayName;
                    imsg.Context = value;
                    AddMessage(imsg);

                    this.ChatNote.Messages.Add(imsg);
                }				
                
            }
        }

        private IMessage previousMSG;//储存之前发送和接收的信息　以判断是否插入时间轴
        private IChat chatNote;
        /// <summary>
        /// On first read this reuses the stored private chat for the display name or creates a new
        /// one keyed by it, so the display name must already be set.
        /// </summary>
        public  IChat ChatNote 
        {
            get
            {
                if (this.chatNote == null)
                {
                    this.chatNote = IApp.IResources.ChatFactory.Select(this.displayName, ChatRoomType.Private);
                    if (this.chatNote == null)
                    {
                        this.chatNote = IApp.IResources.ChatFactory.CreateChat();
                        this.chatNote.ChatId = this.displayName;
                        this.chatNote.RoomType = ChatRoomType.Private;

                    }
                }
                return this.chatNote;
            }
        }
    
        

        public WindowPrivateChat()
        {
            InitializeComponent();
            this.Closed += new EventHandler(WindowPrivateChat_Closed);
            
        }

        /// <summary>
        /// This removes the window's entry, keyed by display name, from the conference's private
        /// chat window list once the window closes.
        /// </summary>
        void WindowPrivateChat_Closed(object sender, EventArgs e)
        {
            if (IApp.IResources.Conference.PrivateChatWinList.ContainsKey(displayName))
                IApp.IResources.Conference.PrivateChatWinList.Remove(displayName);
        }

        public override void FillLanguageToObject(Interface.ILanguage Language)
        {

        }
  

        /// <summary>
        /// 发送私聊信息
        /// </summary>
        private void SendPrivateChatMSG(string uri,string str)
        {
            // The private chat request is built with the struct's own helpers converting the
            // address and text to bytes. It is then copied into unmanaged memory and sent with its
            // size as VC_CONSOLE_REQUEST_SEND_CHAT.
            Vidyo32.VidyoClientInEventPrivateChat senddata = new Vidyo32.VidyoClientInEventPrivateChat();
            senddata.StrToByteUri(uri);
            senddata.StrToByteMSG(str);
            int nSizeofRequest = Marshal.SizeOf(senddata);
            IntPtr pBuffer = Marshal.AllocCoTaskMem(nSizeofRequest);
            Marshal.StructureToPtr(senddata, pBuffer, true);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VC_CONSOLE_REQUEST_SEND_CHAT, pBuffer, nSizeofRequest);
        }

        /// <summary>
        /// The Enter key also calls this handler, with null arguments, which is harmless because
        /// neither argument is read. A message is drawn first, then sent, then stored in the
        /// record.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string str = BLL.FlowDocToString(this.richTextBox.Document);
            if (!string.IsNullOrEmpty(str))
            {
                IMessage imsg = IApp.IResources.ChatFactory.CreateMessage();
                imsg.UserName = IApp.IResources.User.CurrentUserDisplay;
                imsg.Context = str;
                AddMessage(imsg);

                this.SendPrivateChatMSG(uri, str);

                this.ChatNote.Messages.Add(imsg);
            }
            else
            {
                Pop_InputNotice.IsOpen = true;
                // The wait runs on a background task so the UI thread is not blocked for 2000 ms.
                // The popup is closed through the Dispatcher because it belongs to the UI thread.
                Task.Factory.StartNew(new Action(() => 
                {
                    Thread.Sleep(2000);
                    this.Dispatcher.Invoke(new Action(()=> { 
                          Pop_InputNotice.IsOpen = false; 
                    }));
                 }));
            }
            // The input box is cleared in both branches, including after an empty attempt.
            this.richTextBox.Document.Blocks.Clear();

        }
        //关闭
        private void btnClose_Click(object sender,EventArgs e) {
            this.Close();
        }
        //最小化
        private void btnMIN_Click(object sender, EventArgs e) 
        {
            this.WindowState = System.Windows.WindowState.Minimized; 
        }
        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            Pop_faceBoard.IsOpen = true;
        }

        private void UserControlFaceBoard_FaceClick(object sender, EventArgs e)
        {
            // The new image copies the clicked face's Source and Tag at 20x20. The clicked control
            // is never moved, so it stays on the face board.
            Image img = new Image();
            img.Source = (sender as Image).Source;
            img.Tag = (sender as Image).Tag;
            img.Height = img.Width = 20;
            // An empty document has a null FirstBlock, so it also takes this branch. Its contents
            // are flattened to plain text in one Run, which lets the image be appended inline but
            // drops any other formatting.
            if (!(this.richTextBox.Document.Blocks.FirstBlock is Paragraph))
            {
                string str = BLL.FlowDocToString(richTextBox.Document);
                this.richTextBox.Document.Blocks.Clear();
                this.richTextBox.Document.Blocks.Add(new Paragraph(new Run(str)));               
            }
           (this.richTextBox.Document.Blocks.FirstBlock as Paragraph).Inlines.Add(img);
           
            Pop_faceBoard.IsOpen = false;
        }




        private void richTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return is always marked handled, so Enter never inserts a new line, and it sends
            // only while the user is online.
            if (e.Key == Key.Return) 
            {
                if(userOnLine)
                    Button_Click(null, null);
                e.Handled = true; 
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A note the ChatNote getter built before the window loaded is kept, and the messages
            // shown so far are redrawn from it.
            if (this.chatNote == null)
                this.chatNote = IApp.IResources.ChatFactory.Select(this.displayName, ChatRoomType.Private);
            else
            {
                // Clearing the panel and previousMSG makes the redraw start fresh, so the first
                // redrawn message gets a time separator.
                this.stackPanelPrivateChat.Children.Clear();
                this.previousMSG = null;
            }
            if (this.chatNote != null&&this.chatNote.Messages!=null)
            {
                List<IMessage> imgList = new List<IMessage>();
                foreach (IMessage imsg in this.chatNote.Messages)
                {
                    // Only messages less than 24 hours old are drawn. The record's list is then
                    // replaced by these, so a message 25 hours old is dropped from the record as
                    // well as from the view, and from the save on unload.
                    if ((DateTime.Now - imsg.Time) < TimeSpan.FromHours(24))
                    {
                        AddMessage(imsg);
                        imgList.Add(imsg);
                    }
                }
                this.chatNote.Messages = imgList;
            }
        }

        /// <summary>
        /// Messages from the partner (UserName equals the display name) become
        /// UserControlPrivateChatYourItem, and all others become UserControlPrivateChatMyItem. Both
        /// branches add a time separator before the first message or after a gap of more than five
        /// minutes; otherwise a repeat sender has the name hidden. For example, if the previous
        /// message was at 10:00, one at 10:06 gets a separator, while one from the same sender at
        /// 10:03 or at exactly 10:05 gets none and hides its name.
        /// </summary>
        private void AddMessage(IMessage imsg)
        {
            if (imsg.UserName == this.displayName)
            {
                UserControlPrivateChatYourItem userControlItem = new UserControlPrivateChatYourItem() { Message = imsg };
                if (this.previousMSG != null)
                {
                    if ((imsg.Time - this.previousMSG.Time) > TimeSpan.FromMinutes(5))
                        this.stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine() { Time = imsg.Time });
                    else
                    {
                        if (imsg.UserName == this.previousMSG.UserName)
                            userControlItem.HideDisplayName = true;
                    }
                }
                else
                    this.stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine() { Time = imsg.Time });
                this.previousMSG = imsg;
                this.stackPanelPrivateChat.Children.Add(userControlItem);

				
            }
            else
            {
                UserControlPrivateChatMyItem userControlItem = new UserControlPrivateChatMyItem() { Message = imsg };

                if (this.previousMSG != null)
                {
                    if ((imsg.Time - this.previousMSG.Time) > TimeSpan.FromMinutes(5))
                        this.stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine() { Time = imsg.Time });
                    else
                    {
                        if (imsg.UserName == this.previousMSG.UserName)
                            userControlItem.HideDisplayName = true;
                    }

                }
                else
                    this.stackPanelPrivateChat.Children.Add(new UserControlPrivateChatTimeLine() { Time = imsg.Time });
                this.previousMSG = imsg;
                this.stackPanelPrivateChat.Children.Add(userControlItem);

				
            }
            // The view scrolls to the end after every added message, including each one redrawn on
            // load.
            this.scrollViewer.ScrollToEnd();
        }

        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saving happens only when a record was loaded or created; the ChatNote getter is not
            // used here, so no empty record is made.
            if (this.chatNote != null)
                this.chatNote.Save();          
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // This goes through the ChatNote getter, so exporting with no stored record creates an
            // empty one first.
            BLL.ExportChatNote(this.ChatNote);          
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton== MouseButtonState.Pressed)
                this.DragMove();
        }

     
    }
}
