/*
 * Represents one remote participant's shared window as a list entry that can ask the native client
 * to switch to it. GetRemoteShareItemList turns the URI list of a window-shares struct into items
 * numbered from 1 in list order. SetRemoteShare sends that number back as newApp in an app-update
 * request.
 */
using static ServiceAccess.Vidyo32;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ServiceAccess;

namespace TELRELOR.Model
{
    public class RemoteShareItem
    {
        public static List<RemoteShareItem> GetRemoteShareItemList(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares remoteShareStruct)
        {
            List<RemoteShareItem> reList = new List<RemoteShareItem>();
            string[] urist = remoteShareStruct.shareList.GetShareUriList();
            for (int i = 0; i < urist.Length; i++)
            {
                // ItemIndex is the list position plus one, so the first URI is 1; SetRemoteShare
                // sends this number as newApp.
                RemoteShareItem item = new RemoteShareItem() { ItemFullText = urist[i], ItemIndex = i + 1 };
                reList.Add(item);
            }
            return reList;
        }


        public int ItemIndex { get; set; }
        public string ItemText { get; set; }
        private string itemFullText;
        public string ItemFullText
        {
            get { return itemFullText; }
            set
            {
                itemFullText = value;
                bool IsMore;
                // ItemText is limited to 36 by GetLimitString. TipText gets the full text only
                // when it was cut; otherwise it keeps its earlier value, which is null for a new
                // item.
                this.ItemText = Tools.TextHelper.GetLimitString(36, value, out IsMore);
                if (IsMore)
                {
                    TipText = value;
                }
            }
        }
        public string TipText { get; set; }
        public BitmapImage AppImage { get; set; } = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/conference/usericon.png"));

        /// <summary>
        /// 设置远程分享
        /// </summary>
        public void SetRemoteShare()
        {
            // The current shares are read again first, so the request sent back carries the
            // current struct with only newApp and the request type changed; nothing is sent if
            // that read fails.
            VidyoClientRequestWindowShares request = new VidyoClientRequestWindowShares();
            int SizeOfObj = 0;
            IntPtr Ptr = Tools.MarshalConvert.InstanceToPtr(request, out SizeOfObj);
            uint obj = Vidyo32.VidyoClientSendRequest(VidyoClientRequest.REQUEST_WINDOW_SHARES, Ptr, SizeOfObj);
            if (obj == 0)
            {
                request = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestWindowShares>(Ptr);
                request.shareList.newApp = this.ItemIndex;
                request.shareReqType = VidyoClientWindowShareRequestType.CLIENT_WINDOW_SHARE_REQUEST_TYPE_APP_UPDATE;  //远程请求类型
                Ptr = Tools.MarshalConvert.InstanceToPtr(request, out SizeOfObj);
                Vidyo32.VidyoClientSendRequest(VidyoClientRequest.CLIENT_WINDOW_SHARE_REQUEST, Ptr, SizeOfObj);
            }
        }
    }
}
