/*
 * Single view model behind the meeting window. It holds the panel, popup, mute, volume, share and
 * split-screen state the view binds to, and forwards changes to a Meeting model that the
 * constructor creates with this instance. Most setters return early when the value is unchanged,
 * push the new value to _meeting where there is one, then raise PropertyChanged. Commands are
 * built lazily and call the Show and Stop methods, which call into _meeting before opening or
 * closing a popup. CreateMeetingViewModel and Instance give access to the one instance, and
 * CreateMeetingViewModel refreshes it from the library when it already exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using TELRELOR.Model;
using TELRELOR.View.UserControls;
using TELRELOR.View;
using TELRELOR.View.Meeting;
using Tools;

namespace TELRELOR.ViewModel
{
    public class MeetingViewModel : ViewModelBase
    {
        #region 成员变量

        /// <summary>
        /// Model that makes the library calls; it is created once in the private constructor and,
        /// being readonly, is never replaced.
        /// </summary>
        private readonly Meeting _meeting;
        /// <summary>
        /// Single instance handed out by CreateMeetingViewModel and Instance.
        /// </summary>
        private static MeetingViewModel meetingViewModel;
        #endregion

        #region 绑定属性

        /// <summary>
        /// The control board and the participant list start visible; the group chat starts hidden.
        /// </summary>
        private bool isShowMeetingControlBoard = true;          /* 显示会议界面上的控制条 */
        public bool IsShowMeetingControlBoard
        {
            get
            {
                return isShowMeetingControlBoard;
            }
            set
            {
                // Unchanged values return early and raise no PropertyChanged; most setters below
                // follow the same rule.
                if (isShowMeetingControlBoard == value) return;
                isShowMeetingControlBoard = value;
                OnPropertyChanged("IsShowMeetingControlBoard");
            }
        }

        private bool isShowParticipant = true;                  /* 显示会议界面上的参会人员列表 */
        public bool IsShowParticipant
        {
            get
            {
                return isShowParticipant;
            }
            set
            {
                if (isShowParticipant == value) return;
                isShowParticipant = value;
                OnPropertyChanged("IsShowParticipant");
            }
        }

        private bool isShowGroupChat;                           /* 显示会议界面上的会议聊天 */
        public bool IsShowGroupChat
        {
            get
            {
                return isShowGroupChat;
            }
            set
            {
                if (isShowGroupChat == value) return;
                isShowGroupChat = value;
                // Each time the chat opens, the button image is set back to news.png, the same
                // image it starts with.
                if (value)
                {
                    GroupChatBackImage = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/conference/news.png"));
                }
                OnPropertyChanged("IsShowGroupChat");
            }
        }

        /// <summary>
        /// All Can* flags start true and serve as the CanExecute predicates of the matching
        /// commands further down.
        /// </summary>
        private bool CanCloseGroupChat { get; set; } = true;    /* 是否可以关闭聊天窗口 */

        private BitmapImage groupChatBackImage = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/conference/news.png"));
        public BitmapImage GroupChatBackImage
        {
            get
            {
                return groupChatBackImage;
            }
            set
            {
                if (groupChatBackImage == value) return;
                groupChatBackImage = value;
                OnPropertyChanged("GroupChatBackImage");
            }
        }

        private bool CanShowSpeakerVolume { get; set; } = true;      /* 是否可以显示扬声器音量灵敏度 */
        private bool CanShowMicrophoneVolume { get; set; } = true;   /* 是否可以显示麦克风音量灵敏度 */
        private bool CanShowParticipant { get; set; } = true;        /* 是否可以显示参会人员列表 */
        private bool CanShowGroupChat { get; set; } = true;          /* 是否可以显示会议聊天 */
        private bool isMuteCamera;
        private bool CanMuteCamera { get; set; } = true;             /* 是否可以静默本地视频 */
        public bool IsMuteCamera
        {
            get
            {
                return isMuteCamera;
            }
            set
            {
                if (isMuteCamera == value) return;
                isMuteCamera = value;
                // _meeting is called before PropertyChanged is raised, so bound views are notified
                // only after that call has returned.
                _meeting.MuteCamera(value);
                OnPropertyChanged("IsMuteCamera");
            }
        }

        private bool isMuteSpeaker;
        private bool CanMuteSpeaker { get; set; } = true;            /* 是否可以静音扬声器 */
        public bool IsMuteSpeaker
        {
            get
            {
                return isMuteSpeaker;
            }
            set
            {
                if (isMuteSpeaker == value) return;
                // Muting asks for confirmation. Unless the user picks Yes, the setter returns with
                // the state unchanged and raises no notification. Unmuting needs no confirmation.
                if (value && WindowMessage.ShowDialog("关闭喇叭，您将听不到其他人的声音，是否继续？", "提示") != ButtonType.Yes) return;
                isMuteSpeaker = value;
                _meeting.MuteSpeaker(value);
                OnPropertyChanged("IsMuteSpeaker");
            }
        }

        private bool isMuteMicrophone;
        private bool CanMuteMicrophone { get; set; } = true;         /* 是否可以静音麦克风 */
        public bool IsMuteMicrophone
        {
            get
            {
                return isMuteMicrophone;
            }
            set
            {
                if (isMuteMicrophone == value) return;
                isMuteMicrophone = value;
                _meeting.MuteMicrophone(value);
                OnPropertyChanged("IsMuteMicrophone");
            }
        }

        /// <summary>
        /// EnableCamera, EnableMicrophone and EnableSpeaker only store and notify; nothing in this
        /// class sends them to _meeting.
        /// </summary>
        private bool enableCamera = true;
        public bool EnableCamera
        {
            get
            {
                return enableCamera;
            }
            set
            {
                if (enableCamera == value) return;
                enableCamera = value;
                OnPropertyChanged("EnableCamera");
            }
        }

        private bool enableMicrophone = true;
        public bool EnableMicrophone
        {
            get
            {
                return enableMicrophone;
            }
            set
            {
                if (enableMicrophone == value) return;
                enableMicrophone = value;
                OnPropertyChanged("EnableMicrophone");
            }
        }

        private bool enableSpeaker = true;
        public bool EnableSpeaker
        {
            get
            {
                return enableSpeaker;
            }
            set
            {
                if (enableSpeaker == value) return;
                enableSpeaker = value;
                OnPropertyChanged("EnableSpeaker");
            }
        }

        /// <summary>
        /// URI of the participant whose message the meeting view shows.
        /// </summary>
        public string MsgContentTagUri { get; set; }

        private bool CanShowLocalShare { get; set; } = true;    /* 是否可以显示本地共享的窗口 */
        private bool CanShowRemoteShare { get; set; } = true;   /* 是否可以显示远程共享的窗口 */
        private bool splitScreenMode;
        private bool CanChangeSplitScreenMode { get; set; } = true;  /* 是否可以改变分割屏模式 */
        public bool SplitScreenMode
        {
            get
            {
                return splitScreenMode;
            }
            set
            {
                if (splitScreenMode == value) return;
                splitScreenMode = value;
                // Mode changes go straight to _meeting from this setter, which is why
                // ChangeSplitScreenMode has an empty body.
                _meeting.ChangeSplitScreen(value);
                OnPropertyChanged("SplitScreenMode");
            }
        }

        private bool CanShowSplitCount { get; set; } = true;         /* 是否可以显示分割屏数列表 */
        private bool CanChangePreviewMode { get; set; } = true;      /* 是否可以改变本地视频镜象 */
        private bool CanOpenConfig { get; set; } = true;             /* 是否可以打开系统设置对话框 */
        private bool CanLeaveConference { get; set; } = true;        /* 是否可以退出会议 */

        private bool CanStopLocalShare { get; set; } = true;         /* 是否可以停止共享本地内容 */
        private bool CanStopRemoteShare { get; set; } = true;        /* 是否可以停止共享远程内容 */

        private bool speakerPopupIsOpen;
        public bool SpeakerPopupIsOpen
        {
            get
            {
                return speakerPopupIsOpen;
            }
            // The popup flags notify on every assignment, even when the value does not change.
            set
            {
                speakerPopupIsOpen = value;
                OnPropertyChanged("SpeakerPopupIsOpen");
            }
        }

        private bool microphonePopupIsOpen;
        public bool MicrophonePopupIsOpen
        {
            get
            {
                return microphonePopupIsOpen;
            }
            set
            {
                microphonePopupIsOpen = value;
                OnPropertyChanged("MicrophonePopupIsOpen");
            }
        }

        private bool localSharePopupIsOpen;
        public bool LocalSharePopupIsOpen
        {
            get
            {
                return localSharePopupIsOpen;
            }
            set
            {
                localSharePopupIsOpen = value;
                OnPropertyChanged("LocalSharePopupIsOpen");
            }
        }

        private bool remoteSharePopupIsOpen;
        public bool RemoteSharePopupIsOpen
        {
            get
            {
                return remoteSharePopupIsOpen;
            }
            set
            {
                remoteSharePopupIsOpen = value;
                OnPropertyChanged("RemoteSharePopupIsOpen");
            }
        }

        private bool splitScreenModePopupIsOpen;
        public bool SplitScreenModePopupIsOpen
        {
            get
            {
                return splitScreenModePopupIsOpen;
            }
            set
            {
                splitScreenModePopupIsOpen = value;
                OnPropertyChanged("SplitScreenModePopupIsOpen");
            }
        }

        /// <summary>
        /// State of the participant list and the chat from just before full screen, kept so that
        /// leaving full screen can restore it.
        /// </summary>
        private bool beforeIsShowParticipant;
        private bool beforeIsShowGroupChat;
        private bool fullScreen;
        public bool FullScreen
        {
            get
            {
                return fullScreen;
            }
            set
            {
                if (fullScreen == value) return;
                // Entering full screen saves both side panels' state and then hides them; leaving
                // restores the saved state. Because of the early return, leaving always follows an
                // entry that wrote the saved values. For example, with the chat open, entering and
                // then leaving full screen gives an open chat again.
                if (value)
                {
                    beforeIsShowParticipant = isShowParticipant;
                    beforeIsShowGroupChat = isShowGroupChat;
                    IsShowParticipant = false;
                    IsShowGroupChat = false;
                }
                else
                {
                    IsShowParticipant = beforeIsShowParticipant;
                    IsShowGroupChat = beforeIsShowGroupChat;
                }
                fullScreen = value;
                OnPropertyChanged("FullScreen");
            }
        }

        /// <summary>
        /// Always -1, which a WPF selector treats as no selection. The list setters raise its
        /// change so that a bound selector is told to clear its selection whenever a list is
        /// replaced.
        /// </summary>
        public int ShareSelectedIndex
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Write-only. A non-null item starts sharing at once and closes the popup. Null, as a
        /// cleared selection sends, is ignored.
        /// </summary>
        public LocalShareItem SelectedLocalShareItem
        {
            set
            {
                if (value == null)
                {
                    return;
                }
                value.SetLocalShare();
                LocalSharePopupIsOpen = false;
                // Sharing one's own content shrinks the meeting into the small top-most video
                // window; WindowSuspension.ReduShareWindow puts it back.
                WindowMeetingVideo wmv = WindowMeetingVideo.Instance();
                // The view panel is removed from the meeting window before WindowSuspension adds
                // it. Both meeting windows are hidden before the suspension window is shown.
                wmv.fromhost.RemoveViewPanel();
                wmv.wmc.Hide();
                wmv.Hide();
                WindowSuspension.Instance().Show();
                WindowSuspension.Instance().AddVideoPanel();
            }
        }

        /// <summary>
        /// Write-only like SelectedLocalShareItem: a non-null selection is shared through the item
        /// and the popup closes.
        /// </summary>
        public RemoteShareItem SelectedRemoteShareItem
        {
            set
            {
                if (value == null)
                {
                    return;
                }
                value.SetRemoteShare();
                RemoteSharePopupIsOpen = false;
            }
        }

        private List<LocalShareItem> localShareList;
        public List<LocalShareItem> LocalShareList
        {
            get
            {
                return localShareList;
            }
            set
            {
                // A plain List raises no change events of its own, so bound views update only when
                // a new list is assigned here.
                localShareList = value;
                OnPropertyChanged("ShareSelectedIndex");
                OnPropertyChanged("LocalShareList");
            }
        }

        private List<RemoteShareItem> remoteShareList;
        public List<RemoteShareItem> RemoteShareList
        {
            get
            {
                return remoteShareList;
            }
            set
            {
                remoteShareList = value;
                OnPropertyChanged("ShareSelectedIndex");
                OnPropertyChanged("RemoteShareList");
            }
        }

        private double speakerVolumeValue;              /* 扬声器的音量 */
        public double SpeakerVolumeValue
        {
            get
            {
                return speakerVolumeValue;
            }
            set
            {
                // Every distinct value assigned is written to _meeting.AudioOut straight away;
                // MicrophoneVolumeValue does the same with AudioIn.
                if (speakerVolumeValue == value) return;
                speakerVolumeValue = value;
                _meeting.AudioOut = value;
                OnPropertyChanged("SpeakerVolumeValue");
            }
        }

        private double microphoneVolumeValue;           /* 麦克函的音量 */
        public double MicrophoneVolumeValue
        {
            get
            {
                return microphoneVolumeValue;
            }
            set
            {
                if (microphoneVolumeValue == value) return;
                microphoneVolumeValue = value;
                _meeting.AudioIn = value;
                OnPropertyChanged("MicrophoneVolumeValue");
            }
        }

        private bool enableMicrophoneVolume;
        public bool EnableMicrophoneVolume
        {
            get
            {
                return enableMicrophoneVolume;
            }
            set
            {
                if (enableMicrophoneVolume == value) return;
                enableMicrophoneVolume = value;
                OnPropertyChanged("EnableMicrophoneVolume");
            }
        }

        /// <summary>
        /// SpeakerEnergy and MicrophoneEnergy only store and notify; nothing in this class sends
        /// them to _meeting.
        /// </summary>
        private double speakerEnergy;
        public double SpeakerEnergy
        {
            get
            {
                return speakerEnergy;
            }
            set
            {
                if (speakerEnergy == value) return;
                speakerEnergy = value;
                OnPropertyChanged("SpeakerEnergy");
            }
        }

        private double microphoneEnergy;
        public double MicrophoneEnergy
        {
            get
            {
                return microphoneEnergy;
            }
            set
            {
                if (microphoneEnergy == value) return;
                microphoneEnergy = value;
                OnPropertyChanged("MicrophoneEnergy");
            }
        }

        /// <summary>
        /// Holds the index the getter last computed; the setter does not write it.
        /// </summary>
        public int participantLimitSelectedIndex = 0;
        public int ParticipantLimitSelectedIndex
        {
            get
            {
                //只存储0-8或16   且也只有9个选项分别是1-9画面16画面 缩影索引0-9
                int limit = _meeting.ParticipantLimitCount;
                // Turns the model's participant limit into a list index. Values 0 to 9 map to
                // themselves and 10 to 16 all map to 9, so 16 gives 9 and so does 12. Anything
                // outside 0 to 16 gives -1.
                if (limit < 0 || limit > 16)
                {
                    participantLimitSelectedIndex = -1;
                    return participantLimitSelectedIndex;
                }
                if (limit > 9)
                {
                    participantLimitSelectedIndex = 9;
                    return participantLimitSelectedIndex;
                }
                participantLimitSelectedIndex = limit;
                return limit;
            }
            set
            {
                int participantLimitIndex;
                // Index 0 to 8 sets the same count, index 9 sets 16, and any other index is
                // ignored. For example, index 9 stores 16, which reads back as index 9. No
                // PropertyChanged is raised, but the split-count popup closes.
                if (value >= 0 && value <= 8)
                {
                    participantLimitIndex = value ;
                }
                else if (value == 9)
                {
                    participantLimitIndex = 16;
                }
                else
                {
                    return;
                }
                _meeting.ParticipantLimitCount = participantLimitIndex;
                SplitScreenModePopupIsOpen = false;
            }
        }
        #endregion

        #region 静态方法

        /// <summary>
        /// The first call constructs the instance, which creates its Meeting. Later calls keep that
        /// instance and have _meeting reload the library state into the bound properties.
        /// </summary>
        public static MeetingViewModel CreateMeetingViewModel()
        {
            if (meetingViewModel == null)
            {
                meetingViewModel = new MeetingViewModel();
            }
            else
            {
                meetingViewModel._meeting.UpdateDateToUI(); // 从库中更新到UI界面
            }
            return meetingViewModel;
        }

        /// <summary>
        /// The single instance; with create false it is not built when missing.
        /// </summary>
        public static MeetingViewModel Instance(bool create = true)
        {
            return create ? CreateMeetingViewModel() : meetingViewModel;
        }

        #endregion

        #region 构造方法

        private MeetingViewModel()
        {
            // Meeting.CreateMeeting is given this instance, so the model holds a reference back to
            // this view model.
            _meeting = Meeting.CreateMeeting(this);
        }

        #endregion

        #region 成员方法

        /// <summary>
        /// The speaker's mute state as the library reports it: no confirmation and no resend.
        /// </summary>
        public void SetSpeakerMuted(bool mute)
        {
            // Writes the field instead of going through IsMuteSpeaker, which keeps both the dialog
            // and the MuteSpeaker call out of this path. An unchanged value raises nothing.
            if (isMuteSpeaker == mute) return;
            isMuteSpeaker = mute;
            OnPropertyChanged("IsMuteSpeaker");
        }

        public void ShowSpeakerVolume()
        {
            // The popup opens with the model's current volume. Assigning it through the setter
            // writes it back to _meeting.AudioOut only when it differs from the cached value.
            SpeakerVolumeValue = _meeting.AudioOut;
            SpeakerPopupIsOpen = true;
        }

        public void ShowMicrophoneVolume()
        {
            MicrophoneVolumeValue = _meeting.AudioIn;
            // The microphone volume control is enabled only while automatic gain control is off.
            EnableMicrophoneVolume = !_meeting.AudioAGC;
            MicrophonePopupIsOpen = true;
        }

        public void ShowLocalShare()
        {
            _meeting.UpdateLocalShareList();
            LocalSharePopupIsOpen = true;
        }

        public void ShowRemoteShare()
        {
            _meeting.UpdateRemoteShareList();
            RemoteSharePopupIsOpen = true;
        }

        public void ChangeSplitScreenMode()
        {
            // 界面是同步的，所有暂时不使用此方法，而是采用在属性的SET中直接全局变换
        }

        public void ShowSplitCount()
        {
            SplitScreenModePopupIsOpen = true;
        }

        public void ChangePreviewMode()
        {
            _meeting.ChangePreview();
        }

        public void OpenConfig()
        {
            WindowManager.ShowConfigWindow();
        }

        public void LeaveConference()
        {
            WindowMeetingVideo.GetMeeting().MeetingClose("");
        }

        public void CloseGroupChat()
        {
            // Goes through the property so that the view receives the change notification.
            IsShowGroupChat = false;
        }

        public void StopLocalShare()
        {
            // Stopping a share also closes its popup.
            _meeting.StopLocalShare();
            LocalSharePopupIsOpen = false;
        }

        public void StopRemoteShare()
        {
            _meeting.StopRemoteShare();
            RemoteSharePopupIsOpen = false;
        }

        #endregion

        #region 命令

        /// <summary>
        /// Each command is created on the first read of its property and cached in these fields, so
        /// every later read returns the same object.
        /// </summary>
        private RelayCommand _showSpeakerVolumeCommand;
        private RelayCommand _showMicrophoneVolumeCommand;
        private RelayCommand _showLocalShareCommand;
        private RelayCommand _showRemoteShareCommand;
        private RelayCommand _showSplitCountCommand;
        private RelayCommand _changePreviewModeCommand;
        private RelayCommand _openConfigCommand;
        private RelayCommand _leaveConferenceCommand;

        private RelayCommand _closeGroupChatCommand;
        private RelayCommand _stopLocalShareCommand;
        private RelayCommand _stopRemoteShareCommand;


        public ICommand CloseGroupChatCommand
        {
            get
            {
                if (_closeGroupChatCommand == null)
                {
                    _closeGroupChatCommand = new RelayCommand((object param) => CloseGroupChat(), (object param) => CanCloseGroupChat);
                }
                return _closeGroupChatCommand;
            }
        }

        public ICommand ShowSpeakerVolumeCommand
        {
            get
            {
                if (_showSpeakerVolumeCommand == null)
                {
                    _showSpeakerVolumeCommand = new RelayCommand((object param) => ShowSpeakerVolume(), (object param) => CanShowSpeakerVolume);
                }
                return _showSpeakerVolumeCommand;
            }
        }

        /// <summary>
        ///  设置麦克风灵敏度命令
        /// </summary>
        public ICommand ShowMicrophoneVolumeCommand
        {
            get
            {
                if (_showMicrophoneVolumeCommand == null)
                {
                    _showMicrophoneVolumeCommand = new RelayCommand((object param) => ShowMicrophoneVolume(), (object param) => CanShowMicrophoneVolume);
                }
                return _showMicrophoneVolumeCommand;
            }
        }

        public ICommand ShowLocalShareCommand
        {
            get
            {
                if (_showLocalShareCommand == null)
                {
                    _showLocalShareCommand = new RelayCommand((object param) => ShowLocalShare(), (object param) => CanShowLocalShare);
                }
                return _showLocalShareCommand;
            }
        }

        /// <summary>
        ///  显示远程共享的窗口的命令
        /// </summary>
        public ICommand ShowRemoteShareCommand
        {
            get
            {
                if (_showRemoteShareCommand == null)
                {
                    _showRemoteShareCommand = new RelayCommand((object param) => ShowRemoteShare(), (object param) => CanShowRemoteShare);
                }
                return _showRemoteShareCommand;
            }
        }

        public ICommand ShowSplitCountCommand
        {
            get
            {
                if (_showSplitCountCommand == null)
                {
                    _showSplitCountCommand = new RelayCommand((object param) => ShowSplitCount(), (object param) => CanShowSplitCount);
                }
                return _showSplitCountCommand;
            }
        }

        public ICommand ChangePreviewModeCommand
        {
            get
            {
                if (_changePreviewModeCommand == null)
                {
                    _changePreviewModeCommand = new RelayCommand((object param) => ChangePreviewMode(), (object param) => CanChangePreviewMode);
                }
                return _changePreviewModeCommand;
            }
        }

        public ICommand OpenConfigCommand
        {
            get
            {
                if (_openConfigCommand == null)
                {
                    _openConfigCommand = new RelayCommand((object param) => OpenConfig(), (object param) => CanOpenConfig);
                }
                return _openConfigCommand;
            }
        }

        public ICommand LeaveConferenceCommand
        {
            get
            {
                if (_leaveConferenceCommand == null)
                {
                    _leaveConferenceCommand = new RelayCommand((object param) => LeaveConference(), (object param) => CanLeaveConference);
                }
                return _leaveConferenceCommand;
            }
        }

        /// <summary>
        /// 停止共享内容命令
        /// </summary>
        public ICommand StopLocalShareCommand
        {
            get
            {
                if (_stopLocalShareCommand == null)
                {
                    _stopLocalShareCommand = new RelayCommand((object param) => StopLocalShare(), (object param) => CanStopLocalShare);
                }
                return _stopLocalShareCommand;
            }
        }

        /// <summary>
        /// 停止共享内容命令
        /// </summary>
        public ICommand StopRemoteShareCommand
        {
            get
            {
                if (_stopRemoteShareCommand == null)
                {
                    _stopRemoteShareCommand = new RelayCommand((object param) => StopRemoteShare(), (object param) => CanStopRemoteShare);
                }
                return _stopRemoteShareCommand;
            }
        }

        #endregion

    }
}
