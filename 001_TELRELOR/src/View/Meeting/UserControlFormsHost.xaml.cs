/*
 * Hosts one shared WinForms panel inside this WPF control and keeps an external video client told
 * of the control's size. SizeChanged stores the new size. A background thread started on Loaded
 * checks it every 100 ms, scales it and sends a resize event through an unmanaged buffer set up in
 * the constructor. Unloaded stops that thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ServiceAccess;
using System.Runtime.InteropServices;
using TELRELOR.Interface.IApp;
using TELRELOR.View.UserControls;
using TELRELOR.Interface;
using TELRELOR.View.Chat;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlFormsHost.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlFormsHost : UserControl
    {
        /// <summary>
        /// Static, so every instance of this control hosts the same panel object.
        /// </summary>
        public static System.Windows.Forms.Panel Panel = new System.Windows.Forms.Panel();

        private Size sizeFormsHost;
        private Thread threadResize;
        Vidyo32.VidyoClientInEventResize Resize;
        int size;
        IntPtr ptr;

        public UserControlFormsHost()
        {
            // Allocates the unmanaged buffer and gets its byte size once; the polling thread
            // reuses both for each resize event.
            ptr = Tools.MarshalConvert.InstanceToPtr(Resize, out size);
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            formsHost.Child = Panel;
            ResizeVideoStart();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                threadResize?.Abort();
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("退会时Resize线程操作", ex);
            }
        }

        public Size SizeFormsHost { set => sizeFormsHost = value; }
        private void ResizeVideoStart()
        {
            threadResize = new Thread(() =>
            {
                Size oldValue = new Size();
                while (true)
                {
                    try
                    {
                        if (sizeFormsHost != oldValue)
                        {
                            oldValue = sizeFormsHost;
                            // Scales WPF units by the shared factor, e.g. 800x600 with a factor of
                            // 1.25 becomes 1000x750.
                            double proportion = Tools.WinAPI.Proportion;
                            Resize.height = (uint)(oldValue.Height * proportion);
                            Resize.width = (uint)(oldValue.Width * proportion);
                            // Copies the struct into the buffer before sending; passing true frees
                            // what the buffer held before.
                            Marshal.StructureToPtr(Resize, ptr, true);
                            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.WMT_RESIZE, ptr, size);
                        }
                        Thread.Sleep(100);
                    }
                    catch
                    {
                    }
                }
            });
            threadResize.IsBackground = true;
            threadResize.Start();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SizeFormsHost = e.NewSize;
        }
    }
}
