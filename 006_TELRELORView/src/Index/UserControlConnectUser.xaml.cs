/*
 * Shows one portal user as a call target and checks, on click, whether a call can start. Setting
 * User stores the entity, shows its name, and enables or greys out the call grid. Clicking the
 * grid asks the portal service for the signed-in user's status first and the target's second, and
 * shows a dialog naming whichever is not available. The handler reads the stored entity, so User
 * must be set before the grid can be clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TELRELOR.AppScreen;
using TELRELOR.Tool;
using TELRELOR.Config;
using TELRELOR.Interface;
using TELRELOR.LogView;
using ServiceAccessSample;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlConnectUser.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlConnectUser : BaseUserControl
    {
        /// <summary>
        /// Set only through the User setter; the click handler uses its entityID for the second
        /// lookup.
        /// </summary>
        VidyoPortalUser.Entity user;

        public UserControlConnectUser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty override: this control fills no language text.
        /// </summary>
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        { }
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Both flags start true and are only cleared by a USER entity whose status is not
            // AVAILABLE, so a response with no USER entity counts as available.
            bool myFlag = true;
            bool userFlag = true;
            string diaMessage = string.Empty;
            VidyoPortalUserServiceWithAuthentication bs = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();

            VidyoPortalUser.SearchByEntityIDRequest searcheReq = new VidyoPortalUser.SearchByEntityIDRequest();
            searcheReq.entityID = IApp.IResources.User.EntityId;
            VidyoPortalUser.SearchByEntityIDResponse userRes = new VidyoPortalUser.SearchByEntityIDResponse();
            userRes = bs.searchByEntityID(searcheReq);
            foreach (VidyoPortalUser.Entity me in userRes.Entity)
            {
                if (me.EntityType == VidyoPortalUser.EntityType.USER)
                {
                    if (me.MemberStatus != VidyoPortalUser.MemberStatus.AVAILABLE)
                    {
                        myFlag = false;
                        diaMessage = "呼叫前请确认自己空闲，请稍后重试！";
                    }
                }
            }
            // The target is looked up only when the signed-in user is available, so diaMessage
            // holds at most one reason.
            if (myFlag)
            {
                searcheReq.entityID = user.entityID;
                userRes = bs.searchByEntityID(searcheReq);
                userRes = bs.searchByEntityID(searcheReq);
                foreach (VidyoPortalUser.Entity other in userRes.Entity)
                {
                    if (other.EntityType == VidyoPortalUser.EntityType.USER)
                    {
                        if (other.MemberStatus != VidyoPortalUser.MemberStatus.AVAILABLE)
                        {
                            userFlag = false;
                            diaMessage = "呼叫前请确认对方是空闲状态，请稍后重试！";
                        }
                    }
                }
            }
            // The dialog is informational only; execution continues past it either way.
            if (!(myFlag && userFlag))
            {
                WindowMessage.ShowDialog(diaMessage, "无法呼叫");

            }
            // The close request is sent only when the control sits inside a window, whether or not
            // a check failed.
            Window parentWin = Window.GetWindow(this);
            if (parentWin != null)
                this.Interaction("WindowSuspensionClose", new object[] { sender });
        }

        public VidyoPortalUser.Entity User
        {
            set
            {
                user = value;
                string imageUrl = AppDomain.CurrentDomain.BaseDirectory + "/Skin/YSPimage/login/";
                string b = "dlbtn.png";
                this.LabelUserName.Content = value.displayName;
                // Greyed out when the target is busy or is the signed-in user, so a user's own
                // entry can never be clicked.
                if (user.MemberStatus != VidyoPortalUser.MemberStatus.AVAILABLE || user.entityID == IApp.IResources.User.EntityId)
                {
                    this.GridMyRoom.IsEnabled = false;
                    b = "dlbtngray.png";
                }
                else
                {
                    this.GridMyRoom.IsEnabled = true;
                }
                // The background is rebuilt on every assignment, so it always matches the last
                // entity set.
                this.GridMyRoom.Background = new ImageBrush(new BitmapImage(new Uri(imageUrl + b)));
            }
        }
    }
}
