/*
 * Steers one participant's camera: the window's data context is the participant, and each repeat
 * button sends the camera command stored in its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using TELRELOR.Handler;
using static ServiceAccess.Vidyo32;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 与会者设备（摄像头）控制窗口
    /// </summary>
    public partial class WindowConferenceControl : Window
    {
        public WindowConferenceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the participant whose camera the buttons steer
        /// </summary>
        public ConferenceParticipant DeviceInfo
        {
            get { return DataContext as ConferenceParticipant; }
            set { DataContext = value; }
        }

        private void Camera_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is converted to an int and cast to the engine's command enum, so each
            // button's Tag must hold that command's number; a repeat button keeps sending it while
            // held.
            ClientApiHandler.ControlCamera(new VidyoClientInEventControlCamera()
            {
                uri = DeviceInfo.Url,
                cameraCommand = (VidyoClientCameraControlCommand)Convert.ToInt32(((RepeatButton)sender).Tag)
            });
        }
    }
}
