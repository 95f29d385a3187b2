/*
 * Builds the list of content the user can share, or stop sharing, in a meeting. When IsServerShare
 * is set, the list holds the window shares the native client reports for the conference; otherwise
 * it holds this machine's application windows and desktops. Each entry is a UserControlShareItem
 * that handles its own click. Unshare stops sharing and asks the host to close the surrounding
 * window. Every native call follows the same pattern: marshal a struct into an unmanaged buffer,
 * send it, and on status 0 read the struct back from that buffer.
 */
using ServiceAccess;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TELRELOR.Interface;
using TELRELOR.Tool;
using TELRELOR.View.Meeting;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlShare.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlShare : BaseUserControl
    {
        /// <summary>
        /// Chooses server-share mode. The Loaded handler reads it once, so it must be set before
        /// the control is loaded.
        /// </summary>
        private bool isServerShare = false;
        public UserControlShare()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserControlShare_Loaded);
        }

        void UserControlShare_Loaded(object sender, RoutedEventArgs e)
        {
            if (isServerShare)
            {
                GetServerShare();
                // In server mode the stop label's text depends on whether any share item was
                // added.
                labelStopShare.Content = StackPanelShare.Children.Count == 0 ? "暂无共享" : "不再接收共享";
            }
            else
            {
                GetLocalShare();
                labelStopShare.Content = "停止我的共享";
            }
        }

        /// <summary>
        /// 获取服务器开启的共享
        /// </summary>
        private void GetServerShare()
        {
            // An empty request struct is sent, and the client fills in the share list in the same
            // buffer.
            ServiceAccess.Vidyo32.VidyoClientRequestWindowShares request = new ServiceAccess.Vidyo32.VidyoClientRequestWindowShares();
            int nSize = System.Runtime.InteropServices.Marshal.SizeOf(request);
            IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf, true);
            uint status = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestGetWindowShares, pBuf, nSize);
            // A nonzero status adds no items, leaving the panel empty.
            if (status == 0)
            {
                request = (ServiceAccess.Vidyo32.VidyoClientRequestWindowShares)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuf, typeof(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares));

                uint numberOfApps = request.shareList.numApp;
                string[] appNames = request.shareList.GetShareUriList();
                for (int i = 0; i < appNames.Length; i++)
                {
                    UserControlShareItem item = new UserControlShareItem();
                    item.IsServerShare = true;
                    item.ExeName = appNames[i];
                    // Tag carries the 1-based position of the share, which the item sends back as
                    // the share index when clicked. With three names, the tags are 1, 2 and 3.
                    item.Tag = (i + 1);
                    this.StackPanelShare.Children.Add(item);
                }
            }
        }

        private void GetLocalShare()
        {
            // Requests the application windows and system desktops available for local sharing.
            ServiceAccess.Vidyo32.VidyoClientRequestGetWindowsAndDesktops request = new ServiceAccess.Vidyo32.VidyoClientRequestGetWindowsAndDesktops();
            int nSize = System.Runtime.InteropServices.Marshal.SizeOf(request);
            IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf, true);
            uint status = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestGetWindowsAndDesktops, pBuf, nSize);
            if (status == 0)
            {
                request = (ServiceAccess.Vidyo32.VidyoClientRequestGetWindowsAndDesktops)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuf, typeof(ServiceAccess.Vidyo32.VidyoClientRequestGetWindowsAndDesktops));
                foreach (ServiceAccess.Vidyo32.MAX_URI_LENAsString name in request.appWindowAppName)
                {
                    string s = name.ToString();
                }
                uint numberOfApps = request.numApplicationWindows;
                // Handles of windows owned by this application; matching entries are left out so
                // the application does not offer itself.
                uint[] ids = BLL.GetWindowsHandleByThisApp();
                #region windows app

                // Walks the whole name array. Slots with an empty name are skipped, so unused
                // entries produce no item.
                for (int i = 0; i < request.appWindowAppName.Length; i++)
                {
                    // The name is converted to bytes with the system default code page and decoded
                    // as UTF-8 before the emptiness check.
                    byte[] buf = Encoding.Default.GetBytes(request.appWindowAppName[i].ToString());
                    string s = Encoding.UTF8.GetString(buf);
                    //2.获取共享窗口
                    if (s != "" && !ids.Contains(request.appWindowId[i]))
                    {
                        // This RECT reuses Right and Bottom for the width and height reported by
                        // the client, not for edge coordinates.
                        ServiceAccess.Vidyo32.RECT rect = new ServiceAccess.Vidyo32.RECT();
                        rect.Left = (int)request.appWindowRect[i].xPos;
                        rect.Top = (int)request.appWindowRect[i].yPos;
                        rect.Right = (int)request.appWindowRect[i].width;
                        rect.Bottom = (int)request.appWindowRect[i].height;
                        UserControlShareItem item = new UserControlShareItem();
                        // Setting ExeId stores the window id in Tag and loads the window's icon.
                        item.ExeId = request.appWindowId[i];
                        item.ExeName = request.appWindowAppName[i].ToString();
                        item.WindowSize = rect;
                        this.StackPanelShare.Children.Add(item);
                    }
                }

                #endregion

                #region desktop
                // Only the first numSystemDesktops entries are read, and each desktop entry is
                // sized to the primary screen.
                for (int j = 0; j < request.numSystemDesktops; j++)
                {
                    string name = request.sysDesktopName[j].ToString();
                    if (name != "")
                    {
                        ServiceAccess.Vidyo32.RECT rect = new ServiceAccess.Vidyo32.RECT();
                        rect.Left = (int)request.sysDesktopRect[j].xPos;
                        rect.Top = (int)request.sysDesktopRect[j].yPos;
                        rect.Right = (int)SystemParameters.PrimaryScreenWidth;
                        rect.Bottom = (int)SystemParameters.PrimaryScreenHeight;
                        UserControlShareItem item = new UserControlShareItem();
                        // Desktops get ids 1, 2 and so on by position. DesktopId is set after
                        // ExeId, so its monitor icon replaces whatever icon the ExeId setter
                        // loaded. Its non-empty value also makes a click share the desktop instead
                        // of a window.
                        item.ExeId = (uint)j + 1;
                        item.WindowSize = rect;
                        item.ExeName = "共享我的桌面" + (j + 1);
                        item.DesktopId = request.sysDesktopId[j].ToString();
                        this.StackPanelShare.Children.Add(item);
                    }
                }
                #endregion
            }
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
            
        }

        /// <summary>
        /// In server mode, reads the current share list and sends it back as an UnShare request
        /// with newApp set to 0. In local mode, sends a default UnShare event. Both paths end by
        /// asking the host to close the container window.
        /// </summary>
        private void Unshare(object sender, EventArgs e)
        {
            if (isServerShare)
            {
                ServiceAccess.Vidyo32.VidyoClientRequestWindowShares request = new ServiceAccess.Vidyo32.VidyoClientRequestWindowShares();
                int nSize = System.Runtime.InteropServices.Marshal.SizeOf(request);
                IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf, true);
                uint status = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestGetWindowShares, pBuf, nSize);
                if (status == 0)
                {
                    request = (ServiceAccess.Vidyo32.VidyoClientRequestWindowShares)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuf, typeof(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares));
                    request.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.VidyoClientWindowShareRequestTypeUnShare;
                    request.shareList.newApp = 0;
                    IntPtr pBuf1 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                    System.Runtime.InteropServices.Marshal.StructureToPtr(request, pBuf1, true);
                    uint status1 = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VidyoClientRequestSetWindowShares, pBuf1, nSize);
                }
            }
            else
            {
                ServiceAccess.Vidyo32.VidyoClientInEventUnShare item = new ServiceAccess.Vidyo32.VidyoClientInEventUnShare();
                int nSize = System.Runtime.InteropServices.Marshal.SizeOf(item);
                IntPtr pBuf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                System.Runtime.InteropServices.Marshal.StructureToPtr(item, pBuf, true);
                ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VidyoClientInEventUnShare, pBuf, nSize);
            }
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
            }
        }

        /// <summary>
        /// Hover highlight of the stop row, reset to white on leave.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            GridMyExe.Background = new SolidColorBrush(Color.FromRgb(0xDB, 0xE8, 0xff));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            GridMyExe.Background = Brushes.White;
        }
    }
}
