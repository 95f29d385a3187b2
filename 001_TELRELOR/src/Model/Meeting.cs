/*
 * Wraps the native video client for the in-meeting screen. Each call packs a request or event
 * struct into unmanaged memory with MarshalConvert and hands it to VidyoClientSendRequest or
 * VidyoClientSendEvent. For requests it then reads the filled struct back. Results go to the
 * caller or into the shared MeetingViewModel. One instance is made through CreateMeeting, and its
 * constructor starts a 50 ms timer that polls audio energy while a microphone or speaker popup is
 * open. The preview field remembers the last self-view mode so ChangePreview can cycle it, and
 * SetStatusToDefault resets it along with the view model flags.
 */
using System;
using ServiceAccess;
using TELRELOR.ViewModel;
using static ServiceAccess.Vidyo32;
using TELRELOR.View.Meeting;
using Tools;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Threading;

using System.Timers;
using TELRELOR.View;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;

namespace TELRELOR.Model
{
    public class Meeting
    {
        /// <summary>
        /// Static singleton; CreateMeeting builds it once, and later calls ignore their view model
        /// argument.
        /// </summary>
        public static Meeting meeting { get; set; }
        public static Meeting CreateMeeting(MeetingViewModel meetingVM)
        {
            if (meeting == null)
            {
                meeting = new Meeting(meetingVM);
            }
            return meeting;
        }


        /// <summary>
        /// Last preview mode chosen, starting at split. The native side is not queried for it, so
        /// only ChangePreview and SetStatusToDefault keep it current.
        /// </summary>
        ServiceAccess.Vidyo32.VidyoClientPreviewMode preview = ServiceAccess.Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_SPLIT;
        readonly MeetingViewModel meetingViewModel;
        private Meeting(MeetingViewModel meetingVM)
        {
            this.meetingViewModel = meetingVM;
            // Ticks every 50 ms from construction on; T_Elapsed returns at once unless one of the
            // audio popups is open.
            System.Timers.Timer t = new System.Timers.Timer(50);
            t.Elapsed += T_Elapsed;
            t.Start();
        }

        private void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!meetingViewModel.MicrophonePopupIsOpen && !meetingViewModel.SpeakerPopupIsOpen)
                return;
            VidyoClientRequestAudioEnergyInfo request = new VidyoClientRequestAudioEnergyInfo();
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            // A non-zero return is taken as failure here and in the requests below, and then the
            // struct is not read back.
            uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_AUDIO_ENERGY_INFO, Ptr, SizeOfObj);
            if (obj != 0)
                return;
            request = MarshalConvert.PtrToInstance<VidyoClientRequestAudioEnergyInfo>(Ptr);
            // Maps energy linearly onto 0..65535: -96 gives 0, 1 gives 65535, and 0 gives
            // 65535*96/97, about 64859.
            meetingViewModel.MicrophoneEnergy = 65535 * (request.capturerEnergy + 96) / 97;
            meetingViewModel.SpeakerEnergy = 65535 * (request.rendererEnergy + 96) / 97;
        }

        public void UpdateDateToUI()
        {

        }
        /// <summary>
        /// 设置界面基础数据
        /// </summary>
        public void SetStatusToDefault()
        {
            meetingViewModel.IsMuteCamera = false;
            meetingViewModel.IsMuteMicrophone = false;
            meetingViewModel.IsMuteSpeaker = false;
            meetingViewModel.FullScreen = false;
            meetingViewModel.SplitScreenMode = false;
            // Only local state is reset; no SET_PREVIEW event is sent, so the next ChangePreview
            // starts from split.
            preview = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_SPLIT;
        }
        /// <summary>
        /// 是否显示群聊
        /// </summary>
        /// <param name="show"></param>
        public void IsShowGroupChat(bool show)
        {
            meetingViewModel.IsShowGroupChat = show;
        }

        /// <summary>
        /// The Api* methods change only view model state. ApiMute* set the mute flags, while the
        /// ...ByServer variants set the Enable* flags to the inverse, so true disables the control.
        /// </summary>
        public void ApiMuteCamera(bool mute)
        {
            meetingViewModel.IsMuteCamera = mute;
        }
        public void ApiMuteSpeaker(bool mute)
        {
            meetingViewModel.SetSpeakerMuted(mute);
        }
        public void ApiMuteMicrophone(bool mute)
        {
            meetingViewModel.IsMuteMicrophone = mute;
        }
        public void ApiMuteCameraByServer(bool mute)
        {
            meetingViewModel.EnableCamera = !mute;
        }
        public void ApiMuteMicrophoneByServer(bool mute)
        {
            meetingViewModel.EnableMicrophone = !mute;
        }
        /// <summary>
        /// 麦克风音量
        /// </summary>
        public double AudioIn
        {
            get
            {
                // Reads the selected microphone's volume; a failed request returns 0, which looks
                // the same as a real volume of zero.
                VidyoClientRequestVolume request = new VidyoClientRequestVolume();
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_SELECTED_MICROPHONE_VOLUME, Ptr, SizeOfObj);
                if (obj != 0)
                    return 0;
                request = MarshalConvert.PtrToInstance<VidyoClientRequestVolume>(Ptr);
                return request.volume;
            }
            set
            {
                VidyoClientRequestVolume request = new VidyoClientRequestVolume();
                // The double is cast to uint and the fraction is dropped, so 37.8 sets 37; the
                // send result is not read.
                request.volume = (uint)value;
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                Vidyo32.VidyoClientSendRequest(VidyoClientRequest.SET_SELECTED_MICROPHONE_VOLUME, Ptr, SizeOfObj);
            }
        }
        /// <summary>
        /// 扬声器音量
        /// </summary>
        public double AudioOut
        {
            // Same read and write pattern as AudioIn, applied to the selected speaker.
            get
            {
                VidyoClientRequestVolume request = new VidyoClientRequestVolume();
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_SELECTED_SPEAKER_VOLUME, Ptr, SizeOfObj);
                if (obj != 0)
                    return 0;
                request = MarshalConvert.PtrToInstance<VidyoClientRequestVolume>(Ptr);
                return request.volume;
            }
            set
            {
                VidyoClientRequestVolume request = new VidyoClientRequestVolume();
                request.volume = (uint)value;
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                Vidyo32.VidyoClientSendRequest(VidyoClientRequest.SET_SELECTED_SPEAKER_VOLUME, Ptr, SizeOfObj);
            }
        }

        /// <summary>
        /// 自动调节麦克风大小（AGC）
        /// </summary>
        public bool AudioAGC
        {
            get
            {
                // Reads the whole configuration struct only to test one flag; this is true only
                // when the request succeeds and enableAudioAGC is TRUE, and a failed request reads
                // as off.
                VidyoClientRequestConfiguration request = new VidyoClientRequestConfiguration();
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_CONFIGURATION, Ptr, SizeOfObj);
                if (obj != 0)
                    return false;
                request = MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(Ptr);
                if (request.enableAudioAGC != VidyoBool.TRUE)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// 更新本地分享列表
        /// </summary>
        public void UpdateLocalShareList()
        {
            // A failed request leaves LocalShareList as it was; on success the list is rebuilt
            // from the returned struct.
            VidyoClientRequestGetWindowsAndDesktops request = new VidyoClientRequestGetWindowsAndDesktops();
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_GET_WINDOWS_AND_DESKTOPS, Ptr, SizeOfObj);
            if (obj != 0)
                return;
            request = MarshalConvert.PtrToInstance<VidyoClientRequestGetWindowsAndDesktops>(Ptr);
            meetingViewModel.LocalShareList = LocalShareItem.GetLocalShareItemList(request);
        }
        /// <summary>
        /// 更新远程分享列表
        /// </summary>
        public void UpdateRemoteShareList()
        {
            // Same pattern for remote shares: on success RemoteShareList is replaced by items
            // numbered from 1; on failure the old list stays.
            VidyoClientRequestWindowShares request = new VidyoClientRequestWindowShares();
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_WINDOW_SHARES, Ptr, SizeOfObj);
            if (obj != 0)
                return;
            request = MarshalConvert.PtrToInstance<VidyoClientRequestWindowShares>(Ptr);
            meetingViewModel.RemoteShareList = RemoteShareItem.GetRemoteShareItemList(request);
        }
        /// <summary>
        /// 点击视图显示隐藏工具栏
        /// </summary>
        public void VideoMouseDown()
        {
            // Each call flips the toolbar between shown and hidden.
            meetingViewModel.IsShowMeetingControlBoard = !meetingViewModel.IsShowMeetingControlBoard;
        }

        /// <summary>
        /// 关闭摄像头
        /// </summary>
        /// <param name="mute"></param>
        public void MuteCamera(bool mute)
        {
            // The mute methods send a one-flag event and do not touch the view model; the Api*
            // methods and BlockSpeaker keep the UI flags in step.
            ServiceAccess.Vidyo32.VidyoClientInEventMute iVEM;
            iVEM.isMuted = mute ? VidyoBool.TRUE : VidyoBool.FALSE;
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(iVEM, out SizeOfObj);
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_CAMERA_PRIVACY, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 关闭扬声器
        /// </summary>
        /// <param name="mute"></param>
        public void MuteSpeaker(bool mute)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventMute iVEM;
            iVEM.isMuted = mute ? VidyoBool.TRUE : VidyoBool.FALSE;
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(iVEM, out SizeOfObj);
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_MUTE_SPEAKER, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 关闭麦克风
        /// </summary>
        /// <param name="mute"></param>
        public void MuteMicrophone(bool mute)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventMute iVEM;
            iVEM.isMuted = mute ? VidyoBool.TRUE : VidyoBool.FALSE;
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(iVEM, out SizeOfObj);
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_MUTE_MICROPHONE, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 改变预览模式
        /// </summary>
        public void ChangePreview()
        {
            ServiceAccess.Vidyo32.VidyoClientInEventPreview iVEP = new VidyoClientInEventPreview();

            // Cycles OFF to SPLIT to FULL and back to OFF. The default branch takes FULL and any
            // other value to OFF, so after SetStatusToDefault the first call selects FULL.
            switch (preview)
            {
                case VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_OFF:
                    preview = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_SPLIT;
                    break;
                case VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_SPLIT:
                    preview = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_FULL;
                    break;
                default:
                    preview = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_OFF;
                    break;
            }

            iVEP.PreviewMode = preview;
            iVEP.primaryDisplay = VidyoBool.FALSE;
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(iVEP, out SizeOfObj);
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_PREVIEW, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 停止本地分享
        /// </summary>
        public void StopLocalShare()
        {
            // Sent with a null pointer and zero size, so the event carries no payload.
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.STOP_WINDOW_SHARE, IntPtr.Zero, 0);
        }
        /// <summary>
        /// 停止远程分享
        /// </summary>
        public void StopRemoteShare()
        {
            // Reads the current share state first so the request sent back carries the same list,
            // changing only the request type and newApp.
            VidyoClientRequestWindowShares request = new VidyoClientRequestWindowShares();
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_WINDOW_SHARES, Ptr, SizeOfObj);
            if (obj != 0)
                return;
            request = MarshalConvert.PtrToInstance<VidyoClientRequestWindowShares>(Ptr);
            request.shareReqType = VidyoClientWindowShareRequestType.CLIENT_WINDOW_SHARE_REQUEST_TYPE_APP_UPDATE; //远程请求类型
            // 0 never equals an item's ItemIndex, because RemoteShareItem numbers items from 1.
            request.shareList.newApp = 0;
            Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            Vidyo32.VidyoClientSendRequest(VidyoClientRequest.CLIENT_WINDOW_SHARE_REQUEST, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 设置界面显示属性 0：平均分配（2*2），1：一大三小
        /// </summary>
        public void ChangeSplitScreen(bool oneBig)
        {
            VidyoClientInEventLayout layout = new VidyoClientInEventLayout();
            // true sends numPreferred 1 and false sends 0.
            layout.numPreferred = (uint)(oneBig ? 1 : 0);
            int SizeOfObj = 0;
            IntPtr Ptr = MarshalConvert.InstanceToPtr(layout, out SizeOfObj);
            Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_LAYOUT, Ptr, SizeOfObj);
        }
        /// <summary>
        /// 会议限制人数
        /// </summary>
        public int ParticipantLimitCount
        {
            get
            {
                VidyoClientRequestParticipantsLimit request = new VidyoClientRequestParticipantsLimit();
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                // Returns ManualLimit from the reply, cast to int.
                Vidyo32.VidyoClientSendRequest(VidyoClientRequest.GET_PARTICIPANTS_LIMIT, Ptr, SizeOfObj);
                request = MarshalConvert.PtrToInstance<VidyoClientRequestParticipantsLimit>(Ptr);
                return (int)request.ManualLimit;
            }
            set
            {
                VidyoClientInEventParticipantsLimit iVEPL = new VidyoClientInEventParticipantsLimit();
                // The value is cast to uint and sent as maxNumParticipants through an event, not a
                // request.
                iVEPL.maxNumParticipants = (uint)value;
                int SizeOfObj = 0;
                IntPtr Ptr = MarshalConvert.InstanceToPtr(iVEPL, out SizeOfObj);
                Vidyo32.VidyoClientSendEvent(VidyoClientInEvent.SET_PARTICIPANT_LIMIT, Ptr, SizeOfObj);
            }
        }
        /// <summary>
        /// 主持人禁言（或解除）本机喇叭：禁言时喇叭静音且不可操作
        /// </summary>
        public void BlockSpeaker(bool block)
        {
            // Sends the native speaker mute, then mirrors it in the view model, then sets
            // EnableSpeaker to false while blocked so the control cannot be used; unblocking
            // reverses all three.
            MuteSpeaker(block);
            ApiMuteSpeaker(block);
            meetingViewModel.EnableSpeaker = !block;
        }
        /// <summary>
        /// 隐藏消息提示时，忘记它显示的是谁的消息
        /// </summary>
        public void IsShowMsgContent(bool show)
        {
            // Showing leaves the tag unchanged; only hiding clears it.
            if (!show) meetingViewModel.MsgContentTagUri = string.Empty;
        }
        /// <summary>
        /// 收到群聊消息时
        /// </summary>
        public void RecivedGroupChatMSG(IntPtr ptr)
        {
            // The badge image changes only while the group chat panel is hidden; Invoke waits for
            // the UI thread, so the caller blocks until the image is set.
            if (!meetingViewModel.IsShowGroupChat)
            {
                 System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            meetingViewModel.GroupChatBackImage = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/conference/news3.png"));
                        }));
            }  
        }
    }
}
