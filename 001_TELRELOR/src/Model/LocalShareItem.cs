/*
 * Builds the entries of the local share list and starts sharing the chosen one.
 * GetLocalShareItemList turns the library's window-and-desktop structure into items. Application
 * windows come first, skipping this application's own windows and any window without an icon,
 * followed by one item per desktop with a fixed monitor image. Each item's text passes through
 * ItemFullText, which fills the short display text and the tooltip. SetLocalShare then sends a
 * share event for the item, using either its window handle or its desktop id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Tools;

namespace TELRELOR.Model
{
    public class LocalShareItem
    {
        #region 绑定属性

        public BitmapImage AppImage { get; set; }

        public string ItemText { get; set; }

        private string itemFullText;
        public string ItemFullText
        {
            get
            {
                return this.itemFullText;
            }
            set
            {
                this.itemFullText = value;
                // ItemText gets the text as limited to 32 by TextHelper. TipText is set to the
                // full text only when that limit was exceeded; otherwise it keeps its earlier
                // value.
                ItemText = TextHelper.GetLimitString(32, value, out bool over);
                if (over == true)
                {
                    TipText = value;
                }
            }
        }

        public string TipText { get; set; }

        public bool IsWindow { get; set; }

        public uint WindowId { get; set; }
        #endregion

        /// <summary>
        /// Looks up a window's icon in three steps and takes the first nonzero result: the class
        /// small icon, then the class icon, then a WM_GETICON request for ICON_SMALL2. The icon is
        /// saved as a .bmp under TEMP_PATH with a new GUID name and loaded from that file. Null
        /// means no step found an icon.
        /// </summary>
        static private System.Windows.Media.Imaging.BitmapImage GetbmpByIntptr(IntPtr ptr)
        {
            int i = Tools.WinAPI.GetClassLong(ptr, (int)WinAPI.WINLONG.GCL_HICONSM);
            int isuccess = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            if (i == 0)
            {
                i = Tools.WinAPI.GetClassLong(ptr, (int)WinAPI.WINLONG.GCL_HICON);
            }
            isuccess = System.Runtime.InteropServices.Marshal.GetLastWin32Error();

            if (i == 0)
            {
                i = Tools.WinAPI.SendMessage(ptr, (int)WinAPI.WINMSG.WM_GETICON, (int)WinAPI.Winicon.ICON_SMALL2, 0);
            }
            isuccess = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            // Only a positive value is treated as an icon handle.
            if (i > 0)
            {
                System.Drawing.Bitmap bmp = System.Drawing.Bitmap.FromHicon(new IntPtr(i));
                var str = TELRELOR.Interface.Constant.TEMP_PATH + Guid.NewGuid() + ".bmp";
                bmp.Save(str);
                return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(str));
            }
            return null;
        }

        /// <summary>
        /// Handles of every window this WPF application currently has open, cast to uint to match
        /// the library's window ids. Application.Current.Windows has to be read on the UI thread.
        /// </summary>
        public static uint[] GetWindowsHandleByThisApp()
        {
            List<uint> ids = new List<uint>();

            foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
            {
                ids.Add((uint)new System.Windows.Interop.WindowInteropHelper(window).Handle);
            }

            return ids.ToArray();
        }

        public static List<LocalShareItem> GetLocalShareItemList(ServiceAccess.Vidyo32.VidyoClientRequestGetWindowsAndDesktops localShareStruct)
        {
            var curAppids = GetWindowsHandleByThisApp();
            var localShareList = new List<LocalShareItem>();
            for (int n = 0; n < localShareStruct.numApplicationWindows; n++)
            {
                // This application's own windows are left out of the list.
                if (curAppids.Contains(localShareStruct.appWindowId[n]))
                {
                    continue;
                }
                var bmp = GetbmpByIntptr((IntPtr)localShareStruct.appWindowId[n]);
                // Windows for which no icon was found are dropped from the list.
                if (bmp != null)
                {
                    LocalShareItem item = new LocalShareItem
                    {
                        IsWindow = true,
                        ItemFullText = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(localShareStruct.appWindowAppName[n].ToString())),
                        WindowId = localShareStruct.appWindowId[n],
                        AppImage = bmp
                    };
                    localShareList.Add(item);
                }
            }

            for (int m = 0; m < localShareStruct.numSystemDesktops; m++)
            {
                // Desktop labels show 主 for the primary desktop and 次 otherwise, followed by a
                // 1-based number and the size. The second desktop, non-primary at 1920 by 1080,
                // becomes "(次)我的桌面2 (1920*1080)".
                var text = string.Format("({0})我的桌面{1} ({2}*{3})", localShareStruct.sysDesktopInfo[m].isPrimary == ServiceAccess.Vidyo32.VidyoBool.VIDYO_TRUE ? "主" : "次", m + 1,
                    localShareStruct.sysDesktopRect[m].width, localShareStruct.sysDesktopRect[m].height);
                LocalShareItem item = new LocalShareItem
                {
                    IsWindow = false,
                    ItemFullText = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(text)),
                    DesktopId = localShareStruct.sysDesktopId[m].ToString(),
                    AppImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/conference/monitor.png"))
                };
                localShareList.Add(item);
            }
            return localShareList;
        }

        /// <summary>
        /// Set only for desktop items, from sysDesktopId; SetLocalShare passes it on when IsWindow
        /// is false.
        /// </summary>
        public string DesktopId { get; set; }

        /// <summary>
        /// Window items are brought to the foreground with SwitchToThisWindow before the share
        /// event is sent. Desktop items pass their desktop id instead of a real window handle.
        /// </summary>
        public void SetLocalShare()
        {
            ServiceAccess.Vidyo32.VidyoClientInEventShare request = new ServiceAccess.Vidyo32.VidyoClientInEventShare();
            if (IsWindow)
            {
                request.shareType = ServiceAccess.Vidyo32.VidyoClientContentsShareType.VidyoClientContentsShareTypeApplicationWindow;
                System.IntPtr tmp = new System.IntPtr(this.WindowId);
                request.window = tmp;
                //激活焦点
                Tools.WinAPI.SwitchToThisWindow(tmp, true);
            }
            else
            {
                request.shareType = ServiceAccess.Vidyo32.VidyoClientContentsShareType.VidyoClientContentsShareTypeSystemDesktop;
                request.SetDesktopId(this.DesktopId);
                request.window = new System.IntPtr(1);
            }

            ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_SET_SHARE, Tools.MarshalConvert.InstanceToPtr(request, out int len), len);
        }

    }
}
