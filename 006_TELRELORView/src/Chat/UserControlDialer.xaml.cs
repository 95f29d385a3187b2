/*
 * A dial pad: clicking any of its buttons asks the Vidyo client to play a 100 ms DTMF tone for the
 * first character of that button's caption. A '#' press also raises InputFinish, after its tone
 * request has been sent.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using ServiceAccess;
namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlDialer.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlDialer :UserControl
    {
        public delegate void HanderFinish();

        public event HanderFinish InputFinish;

        public UserControlDialer()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {          
            // OriginalSource is the element that raised the click, so one handler serves every
            // key; anything that is not a Button is ignored.
            Button btn = e.OriginalSource as Button;
            if (btn != null && !string.IsNullOrEmpty(btn.Content.ToString()))
            {
                Vidyo32.VidyoClientInEventPlayDialTone senddata = new Vidyo32.VidyoClientInEventPlayDialTone();
                senddata.duration =100;  //单位：毫秒ms;
                char singleChar = btn.Content.ToString().First<char>();
                // Convert.ToByte on a char gives its character code: '5' becomes 53 and '#'
                // becomes 35.
                senddata.tone =Convert.ToByte(singleChar)  ;                   
                int nSizeofRequest = Marshal.SizeOf(senddata);
                IntPtr pBuffer = Marshal.AllocCoTaskMem(nSizeofRequest);
                Marshal.StructureToPtr(senddata, pBuffer, true);
                Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VC_CONSOLE_REQUEST_PLAY_DTMFTONE, pBuffer, nSizeofRequest);
                if (singleChar == '#')
                    if (InputFinish != null)
                        InputFinish();
            }
        }
    }
}
