/*
 * Represents one share entry and performs the share action when it is clicked. Tag holds either a
 * window id, set through ExeId for local entries, or a 1-based list position for server entries.
 * On a click, Tag becomes either the window handle of a share event or the newApp index of a
 * set-window-shares request. A non-empty DesktopId switches a local entry from window sharing to
 * desktop sharing. After either path, the host is asked to close the container window.
 */
using ServiceAccess;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;
using TELRELOR.Tool;
using TELRELOR.View.Meeting;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlShareItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlShareItem : BaseUserControl
    {
        private ServiceAccess.Vidyo32.RECT windowSize;

        public ServiceAccess.Vidyo32.RECT WindowSize
        {
            set
            {
            }
        }

        private string exeName;

        
        /// <summary>
        /// A non-empty value marks the entry as a desktop, and the setter also replaces the icon
        /// with the monitor image.
        /// </summary>
        private string desktopId;

        public string DesktopId
        {
            get { return desktopId; }
            set
            {
                desktopId = value;
                ImageExeIcon.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/conference/Monitor.png"));
            }
        }
        public UserControlShareItem()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Selects the click path; set through IsServerShare.
        /// </summary>
        private bool isServerShare = false;
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isServerShare)
            {
                ServiceAccess.Vidyo32.VidyoClientInEventShare request = new ServiceAccess.Vidyo32.VidyoClientInEventShare();
                // Tag must hold a number, normally the window id or desktop position from ExeId;
                // it becomes the window handle of the share event.
                request.window = new IntPtr(Convert.ToUInt32(this.Tag));
                if (!string.IsNullOrEmpty(desktopId))
                {
                    request.shareType = ServiceAccess.Vidyo32.VidyoClientContentsShareType.VidyoClientContentsShareTypeDesktop;
                    request.SetDesktopId(desktopId);
                }
                else
                    request.shareType = ServiceAccess.Vidyo32.VidyoClientContentsShareType.VidyoClientContentsShareTypeLocalProc;
                request.windowSize = windowSize;
                int nSize = System.Runtime.InteropServices.Marshal.SizeOf(request);
                IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf, true);
                ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VidyoClientInEventShare, pBuf, nSize);
                // The host is told which kind of share started, along with the same handle that
                // was sent.
                if (!string.IsNullOrEmpty(desktopId))
                    this.Interaction("ShareDeskTop", new object[] { request.window });
                else
                    this.Interaction("ShareLocalExe", new object[] { request.window});
            }
            else
            {
                // Server mode re-reads the current share list, then sends it back with newApp set
                // to this entry's position taken from Tag.
                ServiceAccess.Vidyo32.VidyoClientRequestWindowShares request = new ServiceAccess.Vidyo32.VidyoClientRequestWindowShares();
                int nSize = System.Runtime.InteropServices.Marshal.SizeOf(request);
                IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf, true);
                uint status = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestGetWindowShares, pBuf, nSize);
                if (status == 0)
                {
                    request = (ServiceAccess.Vidyo32.VidyoClientRequestWindowShares)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuf, typeof(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares));
                    request.shareList.newApp = Convert.ToInt32(this.Tag);
                    request.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.VidyoClientWindowShareRequestTypeUnShare;
                    IntPtr pBuf1 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                    System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf1, true);
                    uint status1 = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestSetWindowShares, pBuf1, nSize);
                }
            }
            // Runs for both paths, even when the request status was nonzero.
            this.Interaction("CloseWindowContainer", new object[] { sender });
        }
        public bool IsServerShare
        {
            get
            {
                return isServerShare;
            }
            set
            {
                isServerShare = value;
                if (value)
                {
                    // Dispatcher.Invoke runs the icon change on the UI thread even if the setter
                    // is called from another thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ImageExeIcon.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/conference/UserIcon.png"));
                    }), new object[0]);
                }
            }
        }
        public string ExeName
        {
            set
            {
                exeName = value;
                // The label text is set through the dispatcher for the same reason.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    LabelExeName.Content = value;
                }), new object[0]);
            }
        }
        public uint ExeId
        {
            get
            {
                // Unboxing requires Tag to hold a uint, which is true after the setter below has
                // run.
                return (uint)this.Tag;
            }
            set
            {
                this.Tag = value;
                // The id is treated as a native window handle for the icon lookup.
                IntPtr wndint =(IntPtr)Convert.ToInt32(this.Tag);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    string userFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + IApp.IResources.Language["ProductName"] + " Files\\";
                    int t = 0;
                    // Icon lookup falls back in order: small class icon, then large class icon,
                    // then the icon the window returns for WM_GETICON. A zero result moves on to
                    // the next source.
                    int i = WinAPI.GetClassLong(wndint, WinAPI.GCL_HICONSM);
                    t = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    if (i == 0)
                        i = WinAPI.GetClassLong(wndint, WinAPI.GCL_HICON);
                    t = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    if (i == 0)
                        i = WinAPI.SendMessage(wndint, WinAPI.WM_GETICON, 2, 0);
                    t = System.Runtime.InteropServices.Marshal.GetLastWin32Error();

                    // When any source yields a handle, it is converted to a bitmap, saved with a
                    // fresh GUID name in the temp folder of the product files directory under
                    // Documents, and loaded from that file. Bitmap.Save needs that folder to
                    // exist. Otherwise, the icon from the markup stays.
                    if (i > 0)
                    {
                        System.Drawing.Bitmap bitmap = System.Drawing.Bitmap.FromHicon(new IntPtr(i));
                        string fileName = userFileDirectory + "/temp/" + Guid.NewGuid() + ".bmp";
                        bitmap.Save(fileName);
                        BitmapImage image1 = new BitmapImage(new Uri(fileName));
                        ImageExeIcon.Source = image1;
                    }
                    else
                    {
                        t = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    }
                }
            }
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            GridMyExe.Background = new SolidColorBrush(Color.FromRgb(0xDB, 0xE8, 0xff));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            GridMyExe.Background = Brushes.White;
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }
    }
}
