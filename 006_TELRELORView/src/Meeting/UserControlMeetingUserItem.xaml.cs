/*
 * Represents one participant row in a meeting list. It shows the name and picture, lets the
 * conference owner mute or unmute that participant through the portal user service, and routes
 * private chat. Private chat windows live in the shared Conference.PrivateChatWinList dictionary,
 * which is keyed by the user name, so UserName should be set before URI or Message, because both
 * look that key up. An incoming message goes straight to an open chat window when one matches.
 * Otherwise it is stored in the chat history, and the receive icon stays visible until the user
 * opens the chat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TELRELOR.Interface;
using ServiceAccess.VidyoPortalUser;
using ServiceAccess;
using TELRELOR.Tool;
using System.Windows.Interop;
using TELRELOR.View.Chat;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlUserItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlUserItem : BaseUserControl
    {
        /// <summary>
        /// Portal participant identifier sent with every mute and unmute request; it must be set
        /// before either audio handler runs.
        /// </summary>
        public string participantID
        {
            get;
            set;
        }
        private UserControlMeetingUser.UserItemState userState;

        /// <summary>
        /// When meeting control is disabled, both audio icons are collapsed so they take no space.
        /// Otherwise the unmute icon starts visible and the mute icon starts Hidden, which keeps
        /// its layout slot for later swapping.
        /// </summary>
        public UserControlUserItem(bool enableMeetingControl = true)
        {
            this.InitializeComponent();
            this.imageUnMuteAudio.Visibility = enableMeetingControl ? Visibility.Visible : Visibility.Collapsed;
            this.imageMuteAudio.Visibility = enableMeetingControl ? Visibility.Hidden : Visibility.Collapsed;
        }

        private bool muteAudio = false;
        /// <summary>
        /// Setting true calls the unmute icon's handler, which sends a mute request; false calls
        /// the mute icon's handler, which sends unmute. The stored flag changes even when the
        /// service is missing or the request fails, while the icons change only on success.
        /// </summary>
        public bool MuteAudio
        {
            get { return muteAudio; }
            set
            {
                muteAudio = value;
                if (value)
                    imageUnMuteAudio_MouseLeftButtonUp(null, null);
                else
                    imageMuteAudio_MouseLeftButtonUp(null, null);
            }
        }
        /// <summary>
        /// Only swaps the two icons, without calling the service, and only when the current user
        /// owns the conference.
        /// </summary>
        public bool MuteAudioImage
        {
            set
            {

                if (IApp.IResources.Conference.IsMyConference)
                {
                    imageUnMuteAudio.Visibility = value ? Visibility.Hidden : Visibility.Visible;
                    imageMuteAudio.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }
        private string user = string.Empty;
        /// <summary>
        /// The row for the signed-in user collapses both chat icons, since there is no private chat
        /// with oneself. Other rows show the open-chat icon and keep the receive indicator Hidden
        /// until a message arrives.
        /// </summary>
        public string UserName
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
                LabelMyFriendName.Content = value;
                if (user == IApp.IResources.User.CurrentUserDisplay)
                {
                    imageReceveChat.Visibility = Visibility.Collapsed;
                    imageOpenChat.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imageReceveChat.Visibility = Visibility.Hidden;
                    imageOpenChat.Visibility = Visibility.Visible;
                }
            }
        }

        private string uri = string.Empty;
        /// <summary>
        /// Also pushes the new address into an already open chat window for this user.
        /// </summary>
        public string URI
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
                if (IApp.IResources.Conference.PrivateChatWinList.ContainsKey(user))
                {
                    ((WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[user]).Uri = value;
                }
            }
        }
        private string message = string.Empty;
        /// <summary>
        /// Write-only entry point for a private message from this participant.
        /// </summary>
        public string Message
        {
            set
            {
                message = value;
                // Matching is done on the windows' display names, but the window is then fetched
                // by the user key, so a window whose display name matches must be stored under
                // that same key.
                List<string> openPrivateChatNames = new List<string>();
                foreach (KeyValuePair<string, Window> item in IApp.IResources.Conference.PrivateChatWinList)
                {
                    WindowPrivateChat WindowPrivateChat = item.Value as WindowPrivateChat;
                    if (WindowPrivateChat != null)
                        openPrivateChatNames.Add(WindowPrivateChat.DispalyName);
                }
                if (openPrivateChatNames.Contains(user))
                {
                    WindowPrivateChat window = (WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[user];
                    window.Uri = uri;
                    window.StrMessage = value;
                }
                else
                {
                    // With no open window, the receive indicator is lit and the message is
                    // appended to the stored private chat for this user. If no such chat exists
                    // yet, one is created with ChatId set to the user name.
                    imageReceveChat.Visibility = Visibility.Visible;
                    IChat chat = IApp.IResources.ChatFactory.Select(user, ChatRoomType.Private);
                    if (chat == null)
                    {
                        chat = IApp.IResources.ChatFactory.CreateChat();
                        chat.ChatId = user;
                        chat.RoomType = ChatRoomType.Private;
                    }
                    chat.Add(user, value);
                    // Saving after each message keeps the history available when the chat window
                    // is opened later.
                    chat.Save();
                }
            }
        }

        public ImageSource ImageSource
        {
            set
            {
                ImageFriendimg.Source = value;
            }
        }

        /// <summary>
        /// 设置当前的用户状态
        /// </summary>
        public UserControlMeetingUser.UserItemState UserState
        {
            get { return userState; }
            set { userState = value; }
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        /// <summary>
        /// Hover highlight; MouseLeave restores the white background.
        /// </summary>
        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
            border.Background = new SolidColorBrush(Color.FromRgb(0xdc, 0xe8, 0xff));
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            border.Background = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
        }

        /// <summary>
        /// Hiding the indicator marks the message as seen. A new chat window is created and
        /// registered only if none exists for this user, so an existing one is left as it is.
        /// </summary>
        private void imageReceveChat_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imageReceveChat.Visibility = Visibility.Hidden;
            if (!IApp.IResources.Conference.PrivateChatWinList.ContainsKey(user))
                IApp.IResources.Conference.PrivateChatWinList.Add(user, WindowPrivateChat.ShowNewWinPrivateChat(uri, user));
        }

        /// <summary>
        /// Reuses an existing window for this user rather than opening a second one: it is set back
        /// to Normal and then re-shown through its native handle with two ShowWindow calls.
        /// </summary>
        private void imageOpenChat_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IApp.IResources.Conference.PrivateChatWinList.ContainsKey(user))
            {
                 WindowPrivateChat myPrivateChat=(WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[user];
                 ((Window)myPrivateChat).WindowState = WindowState.Normal;
                 IntPtr WinHandle4 = new WindowInteropHelper(myPrivateChat).Handle;
                 WinAPI.ShowWindow(WinHandle4, 2);
                 WinAPI.ShowWindow(WinHandle4, 1);
            }
            else
                IApp.IResources.Conference.PrivateChatWinList.Add(user, WindowPrivateChat.ShowNewWinPrivateChat(uri, user));
        }
        
        /// <summary>
        /// Clicked while the participant shows as muted; asks the portal to unmute them in the
        /// current conference. A missing service or any exception returns early and leaves the
        /// icons unchanged, so the display flips only after the call returns normally.
        /// </summary>
        private void imageMuteAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vidyoPortalUserService = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (vidyoPortalUserService == null) return;
            try
            {
                vidyoPortalUserService.unmuteAudio(new UnmuteAudioRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    participantID = participantID
                });
            }
            catch
            {
                return;
            }
            imageMuteAudio.Visibility = Visibility.Hidden;
            imageUnMuteAudio.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Mirror of the handler above: sends a mute request and shows the mute icon only when the
        /// call succeeds.
        /// </summary>
        private void imageUnMuteAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vidyoPortalUserService = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (vidyoPortalUserService == null) return;
            try
            {
                vidyoPortalUserService.muteAudio(new MuteAudioRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    participantID = participantID
                });
            }
            catch
            {
                return;
            }
            imageUnMuteAudio.Visibility = Visibility.Hidden;
            imageMuteAudio.Visibility = Visibility.Visible;
        }
    }
}
