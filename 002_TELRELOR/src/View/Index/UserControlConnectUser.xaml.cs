/*
 * Shows one portal entity as a call entry and checks, on a left click, whether a call may start.
 * The User setter must run before any click, since the handler reads the stored entity. The setter
 * shows the entity's display name and sets GridMyRoom's enabled state and background. The click
 * handler queries the portal service, first for the signed-in user's own entity ID and then for
 * the stored entity's ID. If either lookup returns a USER that is not AVAILABLE, it shows a dialog
 * before raising the "WindowSuspensionClose" interaction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.BO;
using TELRELOR.View.UserControls;
using TELRELOR.Interface;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlConnectUser.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlConnectUser : BaseUserControl
    {
        public UserControlConnectUser()
        {
            InitializeComponent();
        }
        private ServiceAccess.VidyoPortalUser.Entity user; 
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both flags start true, so an empty search result counts as available.
            bool isUsable = true;
            bool isUseable2 = true;

            //判断自己是否处于忙碌中
            string msg = string.Empty;
            ServiceAccess.VidyoPortalUserServiceWithAuthentication client = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS;
            SearchByEntityIDRequest request2 = new SearchByEntityIDRequest();
            request2.entityID = TELRELOR.BO.Resource.User.EntityId;
            SearchByEntityIDResponse response4 = new SearchByEntityIDResponse();
            foreach (var item in client.searchByEntityID(request2).Entity)
            {
                if (item.EntityType == ServiceAccess.VidyoPortalUser.EntityType.USER && item.MemberStatus != ServiceAccess.VidyoPortalUser.MemberStatus.AVAILABLE)
                {
                    isUsable = false;
                    msg = "呼叫前请确认自己空闲，请稍后重试！";
                }
            }

            // The other party is checked only while the signed-in user is free, so the dialog
            // carries one of the two messages, never both.
            if (isUsable)
            {
                request2.entityID = user.entityID;
                client.searchByEntityID(request2);
                foreach (var item in client.searchByEntityID(request2).Entity)
                {
                    if (item.EntityType == ServiceAccess.VidyoPortalUser.EntityType.USER && item.MemberStatus != ServiceAccess.VidyoPortalUser.MemberStatus.AVAILABLE)
                    {
                        isUseable2 = false;
                        msg = "呼叫前请确认对方是空闲状态，请稍后重试！";
                    }
                }
            }
            if (!(isUsable && isUseable2))
            {
                TELRELOR.View.UserControls.WindowMessage.ShowDialog(msg, Constant.GetResource(Constant.WinMessgae.LangWMTitleUnableCall));
            }

            // This runs whether or not a check failed, and the interaction is raised only while
            // the control is hosted in a window.
            if (Window.GetWindow(this)!=null)
            {
                Interaction("WindowSuspensionClose", sender);
            }
        }
        public ServiceAccess.VidyoPortalUser.Entity User
        { 
            set
            {
                user = value;
                // Button images load from Skin/YSPimage/login under the application's base folder.
                string basePath = AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/login/";
                string pice = "dlbtn.png";
                LabelUserName.Content = value.displayName;
                // A busy entity, or the signed-in user's own entry, disables GridMyRoom and gets
                // the grey image instead of dlbtn.png.
                if (user.MemberStatus != ServiceAccess.VidyoPortalUser.MemberStatus.AVAILABLE||user.entityID == TELRELOR.BO.Resource.User.EntityId)
                {
                    GridMyRoom.IsEnabled = false;
                    pice = "dlbtngray.png";
                }
                else
                {
                    GridMyRoom.IsEnabled = true;
                }
                GridMyRoom.Background = new ImageBrush(new BitmapImage(new Uri(basePath + pice)));
            }
        }
    }
}
