/*
 * Keeps one shared settings object that copies the video client's configuration to and from a
 * ConfigViewModel. GetConfiguration marshals an empty request to native memory, sends a
 * get-configuration request and keeps the result in storeConfig. UpdateConfigToUI and
 * DevicesChangedHandle then copy that snapshot into the view model. SetConfiguration reads a fresh
 * copy, overlays the view model's values and sends it back. A one-second timer started by
 * DynamicUpdateStatus polls the user, the conference name and the received video bandwidth, and
 * WebChangePassword sends a password update to the portal service.
 */
using System;
using System.Timers;
using static TELRELOR.Interface.IApp;
using TELRELOR.ViewModel;

using ServiceAccess;
using static ServiceAccess.Vidyo32;
using ServiceAccess.VidyoPortalUser;

namespace TELRELOR.Model
{
    public class Config
    {
        /// <summary>
        /// Single instance, created on the first CreateConfig call and reused afterwards.
        /// </summary>
        public static Config config;

        #region 成员变量

        private readonly ConfigViewModel configViewModel;
        /// <summary>
        /// Last configuration read from the library. Only GetConfiguration writes it; the UI
        /// refresh methods and the timer handler read from it.
        /// </summary>
        private VidyoClientRequestConfiguration storeConfig;
        /// <summary>
        /// Status-polling timer; it is null while polling is stopped.
        /// </summary>
        private Timer t = null;
        #endregion

        /// <summary>
        /// The view model only matters on the first call. Later calls keep the original one and
        /// re-read the library settings into it.
        /// </summary>
        public static Config CreateConfig(ConfigViewModel configVM)
        {
            if (config == null)
            {
                config = new Config(configVM);
            }
            config.UpdateConfigToUI();
            return config;
        }

        private Config(ConfigViewModel configVM)
        {
            this.configViewModel = configVM;
        }

        public void GetConfiguration()
        {
            int len;
            VidyoClientRequestConfiguration req = new VidyoClientRequestConfiguration();
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(req, out len);
            // A nonzero return means the request failed, and storeConfig then keeps its previous
            // contents.
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, ptr, len) == 0)
            {
                storeConfig = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(ptr);
            }
        }

        public void SetConfiguration()
        {
            //设置配置信息是会读取内存,所以要现读取
            VidyoClientRequestConfiguration req = new VidyoClientRequestConfiguration();
            int len;
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(req, out len);
            // If the read fails the method returns before anything is sent.
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, ptr, len) != 0)
            {
                return;
            }
            req = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(ptr);

            // Only the fields below come from the view model; every other field keeps the value
            // just read from the library.
            req.mediaLowPort = configViewModel.MediaLowPort;
            req.mediaHighPort = configViewModel.MediaHighPort;
            req.enableForceProxy = configViewModel.EnableForceProxy ? VidyoBool.VIDYO_TRUE : VidyoBool.VIDYO_FALSE;

            req.currentMicrophone = configViewModel.CurrentMicrophone;
            req.currentSpeaker = configViewModel.CurrentSpeaker;
            req.currentCamera = configViewModel.CurrentCamera;
            req.enableEchoCancellation = configViewModel.EchoCancellation ? VidyoBool.VIDYO_TRUE : VidyoBool.VIDYO_FALSE;
            req.enableAudioAGC = configViewModel.AudioAGC ? VidyoBool.VIDYO_TRUE : VidyoBool.VIDYO_FALSE;

            // If the string does not name a value of the enum, TryParse stores the enum's default
            // value in videoPreferences.
            System.Enum.TryParse(configViewModel.VideoPreference, out req.videoPreferences);
            req.enableShowConfParticipantName = configViewModel.ShowParticipantName ? VidyoBool.VIDYO_TRUE : VidyoBool.VIDYO_FALSE;

            IntPtr ptr1 = Tools.MarshalConvert.InstanceToPtr(req, out len);
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_CONFIGURATION, ptr1, len);
        }

        public void UpdateConfigToUI()
        {
            // Refreshes storeConfig first, so the copy below reflects the library at call time
            // unless the read failed.
            GetConfiguration();

            configViewModel.MediaLowPort = storeConfig.mediaLowPort;
            configViewModel.MediaHighPort = storeConfig.mediaHighPort;
            // Force-proxy counts as on only for VIDYO_TRUE, while the flags further down count as
            // on for any value other than VIDYO_FALSE.
            configViewModel.EnableForceProxy = (storeConfig.enableForceProxy == VidyoBool.VIDYO_TRUE) ? true : false;

            // Each device list is assigned before its current index, so the index is applied to
            // the new list.
            configViewModel.MicrophoneArray = storeConfig.GetMicrophones();
            configViewModel.CurrentMicrophone = storeConfig.currentMicrophone;
            configViewModel.SpeakerArray = storeConfig.GetSpeakers();
            configViewModel.CurrentSpeaker = storeConfig.currentSpeaker;
            configViewModel.CameraArray = storeConfig.GetCameras();
            configViewModel.CurrentCamera = storeConfig.currentCamera;

            configViewModel.EchoCancellation = (storeConfig.enableEchoCancellation != VidyoBool.VIDYO_FALSE) ? true : false;
            configViewModel.AudioAGC = (storeConfig.enableAudioAGC != VidyoBool.VIDYO_FALSE) ? true : false;

            configViewModel.VideoPreference = storeConfig.videoPreferences.ToString();

            configViewModel.ShowParticipantName = (storeConfig.enableShowConfParticipantName != VidyoBool.VIDYO_FALSE) ? true : false;
        }

        /// <summary>
        /// 刷新设备缓存中的列表和当前设备
        /// </summary>
        /// <param name="ptr">值为零表示麦克风和耳机和摄像头全变了，如果值为1表示麦克风变了，值为2表示耳机变了，值为3表示摄像头变了</param>
        public void DevicesChangedHandle(IntPtr ptr)
        {
            GetConfiguration();

            // The current selections drop to 0 before the lists are replaced. They take the
            // library's current indices only after each new list is in place.
            configViewModel.CurrentMicrophone = 0;
            configViewModel.CurrentSpeaker = 0;
            configViewModel.CurrentCamera = 0;

            configViewModel.MicrophoneArray = storeConfig.GetMicrophones();
            configViewModel.CurrentMicrophone = storeConfig.currentMicrophone;
            configViewModel.SpeakerArray = storeConfig.GetSpeakers();
            configViewModel.CurrentSpeaker = storeConfig.currentSpeaker;
            configViewModel.CameraArray = storeConfig.GetCameras();
            configViewModel.CurrentCamera = storeConfig.currentCamera;
        }

        public void DynamicUpdateStatus(bool start)
        {
            if (start)
            {
                // Starting again stops and drops any existing timer before creating a new one.
                if (t != null)
                {
                    t.Stop();
                    t = null;
                }

                // The interval is 1000 ms. A System.Timers.Timer with no synchronizing object
                // raises Elapsed on a thread-pool thread, not the UI thread.
                t = new Timer(1000);
                t.Elapsed += new ElapsedEventHandler(T_Elapsed);
                t.Start();
            }
            else
            {
                if (t != null)
                {
                    t.Stop();
                    t = null;
                }
            }
        }

        private void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The user name comes from the cached storeConfig rather than a new read, so it is
            // only as current as the last GetConfiguration.
            configViewModel.CurrretUserName = storeConfig.GetUserID();
            configViewModel.CurrentConference = IResources.Conference.CurrentConferenceName;

            VidyoClientRequestBandwidthInfo request =new VidyoClientRequestBandwidthInfo();
            IntPtr ptr1 = Tools.MarshalConvert.InstanceToPtr(request, out int len1);
            // The same native buffer is sent and read back, so the bandwidth fields come from what
            // the library wrote into it. ActualRecvBwVideo is shown with a kbps suffix, so 512
            // becomes "512 kbps".
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_BANDWIDTH_INFO, ptr1, len1);
            request = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestBandwidthInfo>(ptr1);
            configViewModel.CurrentReciveRate = request.ActualRecvBwVideo.ToString() + " kbps";
        }

        public bool WebChangePassword(string oldStr, string newstr)
        {
            bool ok = false;

            // The user state is set before the call. It is switched to lsLoginServerError when the
            // update does not report OK.YES.
            IResources.User.State = UserState.lsOnlineing;

            UpdatePasswordRequest request = new UpdatePasswordRequest
            {
                password = newstr
            };
            try
            {
                // Any exception from the service call is swallowed and leaves ok false, which is
                // handled as a failure.
                ok = (((VidyoPortalUserService)VidyoPortalUserServiceWithAuthentication.VPUS).updatePassword(request).OK == OK.YES) ? true : false;
            }
            catch
            {
            }
            if (ok == false)
            {
                IResources.User.State = UserState.lsLoginServerError;
            }

            return ok;
        }
    }
}
