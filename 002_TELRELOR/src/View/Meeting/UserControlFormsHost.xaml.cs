/*
 * Hosts one shared WinForms panel inside a WPF FormsHost so that video can be drawn into it, and
 * keeps the video client's render size in step with the control's size. SizeChanged only stores
 * the new size in a field. A background thread started on Loaded polls that field every 100 ms.
 * When the size differs from the last size it applied and the host has a child, the thread passes
 * the size, scaled by WinAPI.Proportion, to ClientApiHandler.SetVideoSize. Unloaded aborts that
 * thread, and AddVideoPanel reattaches the panel and pushes the current size at once.
 */
using Vlc.DotNet.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Vlc.DotNet.Forms;
using Vlc.DotNet.Core;
using Tools;
using CustomControl;
using System.Threading;
using ServiceAccess;
using Newtonsoft.Json;
using TELRELOR.Handler;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 显示视频窗口类
    /// </summary>
    public partial class UserControlFormsHost : UserControl
    {
        /// <summary>
        /// video宿主panel
        /// </summary>
        public static System.Windows.Forms.Panel Panel = new System.Windows.Forms.Panel();

        /// <summary>
        /// Latest size written from SizeChanged and read by the polling thread; it stays 0x0 until
        /// the first size change.
        /// </summary>
        private Size sizeFormsHost;
        /// <summary>
        /// Held so that Unloaded can stop the polling loop.
        /// </summary>
        private Thread threadResize;

        public UserControlFormsHost()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Loaded时，paner和formsHost绑定
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The panel is static, so every instance of this control hosts the same panel object.
            FormsHost.Child = Panel;

            ResizeVideoStart();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (threadResize != null)
                    threadResize.Abort();
            }
            catch (Exception ex)
            {
                Log4Net.Warn("退会时Resize线程操作", ex);
            }
        }
        public System.Windows.Size SizeFormsHost { set { sizeFormsHost = value; } }
        /// <summary>
        /// resize视频框
        /// </summary>
        private void ResizeVideoStart()
        {
            // The loop starts from a 0x0 size, so the first real size always triggers a call. For
            // example, 800x600 with a Proportion of 1.25 gives SetVideoSize(1000, 750), and the
            // uint cast drops any fraction.
            threadResize = new Thread(new ThreadStart(() =>
            {
                System.Windows.Size sizeCurrent = new System.Windows.Size();

                while (true)
                {
                    try
                    {
                        if (sizeFormsHost != sizeCurrent && (FormsHost.Child != null))
                        {
                            sizeCurrent = sizeFormsHost;
                            var proportion = WinAPI.Proportion;

                            ClientApiHandler.SetVideoSize((uint)(sizeCurrent.Width * proportion), (uint)(sizeCurrent.Height * proportion));
                        }
                        // A resize reaches the client at most about 100 ms after the size changes;
                        // any exception is swallowed and polling continues.
                        Thread.Sleep(100);
                    }
                    catch
                    { }
                }
            }));
            // As a background thread, it does not keep the process alive on exit.
            threadResize.IsBackground = true;
            threadResize.Start();
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!ReferenceEquals(e, null))
                this.SizeFormsHost = e.NewSize;

        }

        public void RemoveViewPanel()
        {
            // While Child is null, the polling thread skips resizing.
            this.FormsHost.Child = null;
        }
        public void AddVideoPanel()
        {
            try
            {
                this.FormsHost.Child = Panel;
                // Sends the stored size straight away instead of waiting for the poll, which would
                // not fire if the size was unchanged.
                var sizeCurrent = this.sizeFormsHost;
                var proportion = WinAPI.Proportion;

                ClientApiHandler.SetVideoSize((uint)(sizeCurrent.Width * proportion), (uint)(sizeCurrent.Height * proportion));
            }
            catch (Exception ex)
            {
                Log4Net.Error("formshost add video panel:" + ex.Message);
            }
        }

    }
}
