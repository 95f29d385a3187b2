/*
 * Keypad control that sends a play-dial-tone event to the client library for each clicked key, and
 * raises InputFinish when that key is '#'.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace TELRELOR.View.Chat
{
    public partial class UserControlDialer : UserControl
    {
        public UserControlDialer()
        {
            InitializeComponent();
        }

        public delegate void HanderFinish();
        public event HanderFinish InputFinish;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves every key through e.OriginalSource; a source that is not a
            // Button, or a button with empty content, is ignored.
            Button Btn = e.OriginalSource as Button;
            if ((Btn != null) && (!string.IsNullOrEmpty(Btn.Content.ToString())))
            {
                TELRELOR.ServiceAccess.Vidyo32.VidyoClientInEventPlayDialTone Dial = new TELRELOR.ServiceAccess.Vidyo32.VidyoClientInEventPlayDialTone();
                Dial.duration = 100;
                char code = Btn.Content.ToString().First();
                // The tone byte is the first character of the button text, so '5' sends 53 and '#'
                // sends 35.
                Dial.tone = Convert.ToByte(code);
                int nSize = Marshal.SizeOf(Dial);
                IntPtr pData = Marshal.AllocCoTaskMem(nSize);
                Marshal.StructureToPtr(Dial, pData, true);
                TELRELOR.ServiceAccess.Vidyo32.VidyoClientSendEvent(TELRELOR.ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_PLAY_DIAL_TONE, pData, nSize);

                // '#' still plays its tone before subscribers are told that input is done.
                if (code == '#')
                {
                    if (InputFinish != null)
                        InputFinish();
                }
            }
        }
    }
}
