/*
 * A WPF dialer keypad where each button click plays a 100 ms Vidyo dial tone for the first
 * character of the button's label, and a '#' key then raises InputFinish.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using static ServiceAccess.Vidyo32;
using Tools;


namespace TELRELOR.View.Chat
{
    /// <summary>
    /// 拨号键盘功能
    /// </summary>
    public partial class UserControlDialer : UserControl
    {
        public delegate void HanderFinish();
        /// <summary>
        /// Raised only after '#' has played its tone.
        /// </summary>
        public event HanderFinish InputFinish;
        public UserControlDialer()
        {
            InitializeComponent();
        }
        #region 点击确认
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used, so clicks from any keypad button land here; non-button
            // sources are skipped.
            Button btn = e.OriginalSource as Button;
            string touch = btn?.Content.ToString();
            if(btn != null && !string.IsNullOrEmpty(touch))
            {
                VidyoClientInEventPlayDialTone event1 = new VidyoClientInEventPlayDialTone();
                event1.duration = 100;
                char charCode = touch.First();

                // Convert.ToByte gives the character's code, e.g. '5' becomes 53; characters above
                // 255 throw OverflowException.
                event1.tone = Convert.ToByte(charCode);
                int size;
                IntPtr ptr = MarshalConvert.InstanceToPtr(event1, out size, true);
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_PLAY_DIAL_TONE, ptr, size);
                // The unmanaged buffer from InstanceToPtr is released once the send call returns.
                Marshal.FreeCoTaskMem(ptr);
                if(charCode == '#')
                    InputFinish?.Invoke();
            }
        }
        #endregion
    }
}
