/*
 * Volume popup for the speaker or the microphone, chosen by the ContainerType passed to the
 * constructor. On load it reads the device volume from the native client into both the slider and
 * the progress bar. Later slider moves, by drag or mouse wheel, send the new volume to the client,
 * and the progress bar shows the value the client reports back. When the microphone has automatic
 * gain enabled in the client configuration, the slider is hidden and the wheel does nothing.
 */
using static ServiceAccessSample.Vidyo32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlGetValue.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlGetValue : BaseUserControl
    {
        /// <summary>
        /// Speaker selects output-device requests; every other type, including the default, selects
        /// input-device requests.
        /// </summary>
        private ContainerType _Type;
        public UserControlGetValue()
        {
            InitializeComponent();
        }
        public UserControlGetValue(ContainerType ContainerType)
        {
            _Type = ContainerType;
            InitializeComponent();
        }
        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_Type == ContainerType.Microphone && EnableAudioAGC())
                sliderTimes.Visibility = Visibility.Collapsed;
            ProgressBarValue.Value = sliderTimes.Value = GetVolume();
            // The handlers are attached only after the initial value is assigned, so loading does
            // not send a set request.
            this.sliderTimes.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderTimes_ValueChanged);
            this.MouseWheel += new MouseWheelEventHandler(UserControlGetValue_MouseWheel);
        }
        /// <summary>
        /// 返回是否打开自动增益
        /// </summary>
        private Boolean EnableAudioAGC()
        {
            // Stays false when the configuration request fails.
            Boolean res = false;
            VidyoClientRequestConfiguration vcrc = new VidyoClientRequestConfiguration();
            int vcrcSize = System.Runtime.InteropServices.Marshal.SizeOf(vcrc);
            IntPtr vcrcPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(vcrcSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(vcrc, vcrcPtr, false);
            // A return of 0 means success, and only then is the buffer read back as the filled
            // configuration.
            UInt32 i = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, vcrcPtr, vcrcSize);
            if (i == 0)
            {
                VidyoClientRequestConfiguration configuration = (VidyoClientRequestConfiguration)System.Runtime.InteropServices.Marshal.PtrToStructure(vcrcPtr, typeof(VidyoClientRequestConfiguration));
                res = configuration.enableAudioAGC == 0 ? false : true;
            }
            return res;
        }
        void UserControlGetValue_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-queries the configuration on every wheel event, so a gain change takes effect
            // without reopening the popup.
            if (_Type == ContainerType.Microphone && EnableAudioAGC())
                return;
            // One wheel notch usually has a Delta of 120, which moves the slider by 6000. Slider
            // keeps the value within its own range, and any change raises ValueChanged.
            sliderTimes.Value += e.Delta * 50;
        }
        private void sliderTimes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast drops the slider's fraction, so 512.7 is sent as 512. The progress bar
            // shows what the client returned, which is 0 when the set request fails.
            this.ProgressBarValue.Value = SetVolume((UInt32)this.sliderTimes.Value);
        }
        /// <summary>
        /// 获取值
        /// </summary>
        private UInt32 GetVolume()
        {
            VidyoClientRequestVolume vcrv = new VidyoClientRequestVolume();
            int vcrvSize = System.Runtime.InteropServices.Marshal.SizeOf(vcrv);
            IntPtr vcrvPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(vcrvSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(vcrv, vcrvPtr, true);
            // Stays nonzero until a request returns, so only a successful call yields the volume
            // read back; a failure gives 0.
            UInt32 i = 1;
            if (_Type == ContainerType.Speaker)
                i = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_AUDIO_OUTPUT_DELIVERY_DEVICE_VOLUME, vcrvPtr, vcrvSize);
            else
                i = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_AUDIO_INPUT_DELIVERY_DEVICE_VOLUME, vcrvPtr, vcrvSize);
            VidyoClientRequestVolume volumeResult = (VidyoClientRequestVolume)System.Runtime.InteropServices.Marshal.PtrToStructure(vcrvPtr, typeof(VidyoClientRequestVolume));
            if (i == 0)
                return volumeResult.volume;
            else
                return 0;
        }
        /// <summary>
        /// 设置值
        /// </summary>
        private UInt32 SetVolume(UInt32 uintVol)
        {
            UInt32 i = 0;
            VidyoClientRequestVolume vcrvSet = new VidyoClientRequestVolume();
            vcrvSet.volume = uintVol;
            int vcrvSetSize = System.Runtime.InteropServices.Marshal.SizeOf(vcrvSet);
            IntPtr vcrvSetPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(vcrvSetSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(vcrvSet, vcrvSetPtr, true);
            if (_Type == ContainerType.Speaker)
                i = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_AUDIO_OUTPUT_DELIVERY_DEVICE_VOLUME, vcrvSetPtr, vcrvSetSize);
            else
                i = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_AUDIO_INPUT_DELIVERY_DEVICE_VOLUME, vcrvSetPtr, vcrvSetSize);
            // The log line records the type, the requested volume and the request's return code.
            string str = "set:" + _Type.ToString() + ": " + vcrvSet.volume.ToString() + "error:" + i.ToString();
            Interaction("PrintLog", new Object[] { str });
            UInt32 result = 0;
            if (i == 0)
            {
                // On success the volume is read back from the same buffer the request used.
                result = ((VidyoClientRequestVolume)System.Runtime.InteropServices.Marshal.PtrToStructure(vcrvSetPtr, typeof(VidyoClientRequestVolume))).volume;

            }
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(vcrvSetPtr);
            return result;
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }
    }
}
