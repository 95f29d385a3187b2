/*
 * Debug window that shows timestamped log lines in a list box and has buttons that send events
 * straight to the native Vidyo client, raise interactions through the base window, or invite to a
 * conference through the portal user service. Log lines arrive through LogString, which runs its
 * list updates on the window's dispatcher, so callers on any thread can use it. SetLogWindowString
 * creates and shows one shared instance on first use. Log writes to a text file instead of the
 * window.
 */
namespace TELRELOR
{
    using ServiceAccess;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using TELRELOR.Interface;
    using VidyoPortalUser = ServiceAccess.VidyoPortalUser;

    public partial class LogWindow : BaseWindow
    {
        /// <summary>
        /// Shared instance used by SetLogWindowString; it is created on the first call and reused
        /// afterwards.
        /// </summary>
        private static LogWindow logwindow;

        public LogWindow()
        {
            this.InitializeComponent();
        }

        private void alarms_Click(object sender, RoutedEventArgs e)
        {
            // Passes a zero pointer as the only argument of the interaction.
            base.Interaction("VIDYO_CLIENT_OUT_EVENT_ALARMS_RAISED", new object[] { IntPtr.Zero });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_CAMERA_START, IntPtr.Zero, 0);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            base.Interaction("ShowGroupChat", new object[] { "" });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Dial_Click(object sender, RoutedEventArgs e)
        {
            Vidyo32.VidyoClientInEventPlayDialTone eventPlayDialTone = new Vidyo32.VidyoClientInEventPlayDialTone();
            eventPlayDialTone.duration = 100;
            // The tone is the byte value of the character '1', which is 49.
            eventPlayDialTone.tone = Convert.ToByte('1');

            // The struct is copied into memory from AllocCoTaskMem so the native call receives a
            // pointer together with its size in bytes.
            int size = Marshal.SizeOf(eventPlayDialTone);
            IntPtr pnt = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(eventPlayDialTone, pnt, true);

            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_DIAL_TONE_START, pnt, size);
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        private void left_Click(object sender, RoutedEventArgs e)
        {
            base.Interaction("OpenLiveStoryboard", new object[] { true });
        }

        private void liveFull_Click(object sender, RoutedEventArgs e)
        {
        }

        public static void Log(string logstring)
        {
            // Appends to err.txt, a path relative to the current working directory, and creates
            // the file if it is absent; each entry ends with CRLF, a space and another CRLF, which
            // leaves a blank separator line.
            File.AppendAllText("err.txt", logstring + "\r\n \r\n");
        }

        public void PrintLog(string s)
        {
            this.LogString = s;
        }

        public static void SetLogWindowString(string log)
        {
            // Only the first call creates and shows the window.
            if (logwindow == null)
            {
                logwindow = new LogWindow();
                logwindow.Show();
            }
            logwindow.LogString = log;
        }

        private void right_Click(object sender, RoutedEventArgs e)
        {
            base.Interaction("OpenLiveStoryboard", new object[] { false });
        }

        private void roomlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VidyoPortalUserServiceWithAuthentication myVidyoPortalUserService = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
                // The text box content is sent as the conference id choice, and the current user's
                // entity id is sent as conferenceID.
                VidyoPortalUser.InviteToConferenceRequest request = new VidyoPortalUser.InviteToConferenceRequest
                {
                    ItemElementName = VidyoPortalUser.ItemChoiceType.conferenceId,
                    Item = this.textBox1.Text,
                    conferenceID = IApp.IResources.User.EntityId
                };
                // A message is printed only when the reply's OK field equals OK.Item; any other
                // reply logs nothing.
                if (myVidyoPortalUserService.inviteToConference(request).OK == VidyoPortalUser.OK.Item)
                {
                    this.PrintLog("发送成功");
                }
            }
            catch (Exception exception)
            {
                // Any exception, including one raised while getting the service, is written to the
                // window and does not propagate.
                this.PrintLog(exception.ToString());
            }
        }

        private void start_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TO_Click(object sender, RoutedEventArgs e)
        {
            Vidyo32.VidyoClientStop();
        }

        public string LogString
        {
            set
            {
                // The timestamp is taken before dispatching, so it shows the call time, for
                // example "14:03:07:512:".
                string str = DateTime.Now.ToString("HH:mm:ss:fff") + ":";
                // Invoke runs synchronously on the UI thread, so the item is added before the
                // scroll step reads the last index.
                base.Dispatcher.Invoke(new Action(() => {
                    this.loglistbox.Items.Add(str + "  " + value);
                }), new object[0]);
                base.Dispatcher.Invoke(new Action(() => {
                    // Scrolls to the newest entry, which is always the last item.
                    this.loglistbox.ScrollIntoView(this.loglistbox.Items[this.loglistbox.Items.Count - 1]);
                }), new object[0]);
            }
        }
    }
}
