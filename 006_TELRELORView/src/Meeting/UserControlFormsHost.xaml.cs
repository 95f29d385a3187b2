/*
 * Hosts the shared WinForms Panel inside a WPF WindowsFormsHost and keeps the native video client
 * informed of its size. A background thread started on load polls the rectangle set through
 * RectFormsHost every 100 ms. When the rectangle changes, the thread scales it by
 * WinAPI.Proportion and sends a resize event through an unmanaged buffer allocated once per
 * instance.
 */
using static ServiceAccessSample.Vidyo32;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using TELRELOR.Interface;
using TELRELOR.Tool;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlFormsHost.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlFormsHost : BaseUserControl
    {
        /// <summary>
        /// Static, so every instance places the same Panel as its hosted child.
        /// </summary>
        public static Panel Panel = new Panel();
        private Rect rectFormsHost;
        private Thread threadResize;
        private VidyoClientInEventResize Resize;
        private int size;
        private IntPtr ptr;
        public UserControlFormsHost()
        {
            Resize = new VidyoClientInEventResize();
            size = System.Runtime.InteropServices.Marshal.SizeOf(Resize);
            // This buffer is reused by every resize event this instance sends; its size matches
            // the marshalled struct.
            ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
            InitializeComponent();
        }
        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FormsHost.Child = Panel;
            ResizeVideoStart();
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (threadResize != null)
                threadResize.Abort();
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }
        public Rect RectFormsHost
        {
            set
            {
                rectFormsHost = value;
            }
        }

        private void ResizeVideoStart()
        {
            threadResize = new Thread(() =>
            {
                // Starts as a zero rectangle, so nothing is sent until RectFormsHost is set to
                // something else; a change of position alone also counts.
                Rect rect = new Rect();
                while (true)
                {
                    // Any exception in an iteration is discarded, and the loop keeps polling.
                    try
                    {
                        if (rectFormsHost != rect)
                        {
                            rect = rectFormsHost;
                            double proportion = WinAPI.Proportion;
                            // Example: 800 by 600 with a proportion of 1.25 sends 1000 by 750; the
                            // cast drops any fraction.
                            Resize.height = (uint)((rect.Height) * proportion);
                            Resize.width = (uint)((rect.Width) * proportion);
                            Marshal.StructureToPtr(Resize, ptr, true);
                            byte res = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_RESIZE, ptr, size);
                        }
                        Thread.Sleep(100);
                    }
                    catch
                    {

                    }
                }
            });
            // A background thread does not keep the process alive at exit.
            threadResize.IsBackground = true;
            threadResize.Start();
        }
    }
}
