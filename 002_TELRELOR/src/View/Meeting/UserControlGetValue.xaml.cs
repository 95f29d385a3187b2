/*
 * A volume control for either the microphone or the speaker, chosen by ContainerType. On load it
 * reads the current volume into both the slider and the progress bar, then hooks slider changes
 * and the mouse wheel. Each slider change sends a set-volume request to the Vidyo client, and the
 * progress bar shows the volume the client reports back. For the microphone, when the client
 * configuration has automatic gain control enabled, the slider is hidden and the wheel is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tools;
using static ServiceAccess.Vidyo32;
using System.Runtime.InteropServices;
using TELRELOR.Handler;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlGetValue.xaml 的交互逻辑

    /// </summary>
    public partial class UserControlGetValue : BaseUserControl
    {
        /// <summary>
        /// The parameterless constructor leaves this at the enum's default value.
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
            {
                sliderTimes.Visibility = Visibility.Hidden;
            }
            // This is assigned before ValueChanged is subscribed, so showing the initial value
            // sends no set request.
            ProgressBarValue.Value = sliderTimes.Value = GetVolume();

            sliderTimes.ValueChanged += sliderTimes_ValueChanged;
            this.MouseWheel += UserControlGetValue_MouseWheel;
        }

        /// <summary>
        /// 判断是否能设置音频自动增益
        /// </summary>
        /// <returns></returns>
        private bool EnableAudioAGC()
        {
            bool result = false;
            int size = 0;
            // Copies a blank configuration struct into unmanaged memory and returns its byte size.
            // The buffer is freed whether or not the request succeeds.
            var pConfig = MarshalConvert.InstanceToPtr(new VidyoClientRequestConfiguration(), out size);
            if (VidyoClientSendRequest(VidyoClientRequest.VidyoClientRequestGetConfiguration, pConfig, size) == 0)
            {
                var vidyoClientRequestConfiguration = MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(pConfig);
                // Any nonzero flag counts as enabled.
                result = vidyoClientRequestConfiguration.enableAudioAGC == 0 ? false : true;
            }
            Marshal.FreeCoTaskMem(pConfig);
            return result;
        }
        private void UserControlGetValue_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The client configuration is queried again on every wheel event.
            if (_Type == ContainerType.Microphone && EnableAudioAGC()) return;

            // A wheel notch of 120 moves the slider by 6000, and WPF coerces the value into the
            // slider's Minimum and Maximum.
            sliderTimes.Value += e.Delta * 50;
        }
        void sliderTimes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Shows 0 if the request failed.
            ProgressBarValue.Value = SetVolume((uint)sliderTimes.Value);
        }

        private uint GetVolume()
        {
            uint uiVal;
            // Every type other than Speaker reads the input (microphone) volume.
            if (_Type != ContainerType.Speaker)
            {
                ClientApiHandler.GetAudioInVolume(out uiVal);
            }
            else
            {
                ClientApiHandler.GetAudioOutVolume(out uiVal);
            }
            return uiVal;
        }

        /// <summary>
        /// 设置音频音量
        /// </summary>
        /// <returns></returns>
        private uint SetVolume(uint uintVol)
        {
            uint result = 0;

            int size;
            IntPtr pVol = MarshalConvert.InstanceToPtr(new VidyoClientRequestVolume { volume = uintVol }, out size, true);
            if (_Type == ContainerType.Speaker)
            {
                result = VidyoClientSendRequest(VidyoClientRequest.VidyoClientRequestSetAudioOutVolume, pVol, size); //设置扬声器音量
            }
            else
            {
                result = VidyoClientSendRequest(VidyoClientRequest.VidyoClientRequestSetAudioInVolume, pVol, size); //设置麦克音量
            }

            // A result of 0 means success, so the struct is read back from the same buffer before
            // it is freed.
            if (result == 0)
            {
                VidyoClientRequestVolume _uintVolume = (VidyoClientRequestVolume)Marshal.PtrToStructure(pVol, typeof(VidyoClientRequestVolume));
                Marshal.FreeCoTaskMem(pVol);
                return _uintVolume.volume;
            }
            Marshal.FreeCoTaskMem(pVol);
            // Failure reports 0 rather than the value that was requested.
            return 0;
        }


    }
}
