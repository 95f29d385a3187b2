/*
 * Detail panel for one portal entity, shown either for the user's own entry or for a contact.
 * Setting User fills the labels, shrinks the name font to fit, and chooses the state text, the
 * visible buttons and the large status image from userType and the entity's room mode. That setter
 * reads userType and isadd, so both must be assigned before User. The delete button removes the
 * contact on the portal, then asks the host to close the panel and reload the contact list, while
 * the PIN and invite buttons open modal dialogs for the same entity.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;
using ServiceAccess;
using VidyoPortalUserService = ServiceAccess.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlMyState.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMyState : BaseUserControl
    {
        /// <summary>
        /// True for entries shown from a search; it hides the delete button for entries that are
        /// not the user's own.
        /// </summary>
        private bool isadd;
        VidyoPortalUserService.Entity user;
        public UserControlUserItem.ItemTypeStatus userType;
        /// <summary>
        /// Re-entry guard for delete, cleared after the service call whether it succeeded, failed
        /// or threw.
        /// </summary>
        private  bool isdeleting = false;

        public UserControlMyState()
        {
            InitializeComponent();
        }

        public bool IsAdd
        {
            set
            {
                isadd = value;
            }
        }

        public VidyoPortalUserService.Entity User
        {
            get { return user; }
            set
            {
                user = value;
                LabelMyFriendName.Content = user.displayName;
                // Starts at 20 and shrinks in a background task by one point every 15 ms while the
                // label is wider than 220. The loop tests the size read before each decrement, so
                // it stops after the step from 5 to 4. The do-while always takes one step, so even
                // a short name ends at 19.
                double MyFriendFontSize=LabelMyFriendName.FontSize = 20;
                Task.Factory.StartNew(()=>
                {
                    Thread.Sleep(15);
                    do
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MyFriendFontSize=LabelMyFriendName.FontSize--;
                        }));
                        Thread.Sleep(15);
                    }while(((bool)Dispatcher.Invoke(new Func<bool>(() => LabelMyFriendName.ActualWidth > 220))) && (MyFriendFontSize > 5));
                });
                LabelExtensionValue.Content = user.extension;
                LabelTenantValue.Content = user.tenant;
                Uri u = null;
                // Own entry: the state text checks locked first, then PIN, then empty or occupied.
                if (userType == UserControlUserItem.ItemTypeStatus.MyselfUser)
                {
                    ButtonDelete.Visibility = Visibility.Hidden;
                    ButtonSetPin.Visibility = Visibility.Visible;
                    ButtonInvite.Visibility = IApp.IResources.User.IsShareQRCode? Visibility.Visible : Visibility.Collapsed;
                    if (User.RoomMode.isLocked)
                        LabelStateValue.Content = "锁定";
                    else
                    {
                        if (User.RoomMode.hasPIN)
                            LabelStateValue.Content = "加密";
                        else
                        {
                            if (User.RoomStatus == VidyoPortalUserService.RoomStatus.EMPTY)
                                LabelStateValue.Content = "无人";
                            else
                                LabelStateValue.Content = "有人";
                        }
                    }
                    // The image ignores isLocked: PIN comes first, then occupied, then empty.
                    if (value.RoomMode.hasPIN)
                        u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomBigPin.png");
                    else
                    {
                        if (value.RoomStatus != VidyoPortalUserService.RoomStatus.EMPTY)
                            u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomBigUsing.png");
                        else
                            u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomBig.png");
                    }
                }
                else
                {
                    ButtonInvite.Visibility = Visibility.Hidden;
                    // Entries shown from a search cannot be deleted.
                    if (isadd)
                         ButtonDelete.Visibility =  Visibility.Hidden;
                    else
                        ButtonDelete.Visibility = Visibility.Visible;
                    ButtonSetPin.Visibility = Visibility.Hidden;
                    switch (userType)
                    {
                        case UserControlUserItem.ItemTypeStatus.MemberOnLine:
                            u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/OnlineBig.png");
                            LabelStateValue.Content = "在线";
                            break;
                        case UserControlUserItem.ItemTypeStatus.MemberBusy:
                            u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/Busybig.png");
                            LabelStateValue.Content = "忙碌";
                            break;
                        case UserControlUserItem.ItemTypeStatus.MemberOffline:
                            u = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/OfflineBig.png");
                            LabelStateValue.Content = "离线";
                            break;
                        // Any other status leaves the state label unchanged and the image as
                        // before, since u stays null.
                        default: break;
                    }
                }
                // USER entities show their e-mail. Other types recompute the room state with the
                // same order of checks and show the current user's display name as owner.
                if (User.EntityType == VidyoPortalUserService.EntityType.USER)
                {
                    LabelEmail.Content = "邮箱：";
                    LabelEmailValue.Content = value.emailAddress;
                }
                else
                {
                    if (User.RoomMode.isLocked)
                        LabelStateValue.Content = "锁定";
                    else
                    {
                        if (User.RoomMode.hasPIN)
                            LabelStateValue.Content = "加密";
                        else
                        {
                            if (User.RoomStatus == VidyoPortalUserService.RoomStatus.EMPTY)
                                LabelStateValue.Content = "无人";
                            else
                                LabelStateValue.Content = "有人";
                        }
                    }
                    LabelEmail.Content = "会议室所有人：";
                    LabelEmailValue.Content = TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay;
                }
                if (u != null)
                    imageBigStatus.Source = new BitmapImage(u);
            }
        }

        public override void FillLanguageToObject(ILanguage Language)
        {

        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (isdeleting)
                return;
            else
                isdeleting = true;

            VidyoPortalUserServiceWithAuthentication client = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            VidyoPortalUserService.RemoveFromMyContactsRequest req = new VidyoPortalUserService.RemoveFromMyContactsRequest();
            req.entityID = user.entityID;
            try
            {
                VidyoPortalUserService.RemoveFromMyContactsResponse resp = client.removeFromMyContacts(req);
                // Only an OK response closes the panel and reloads contacts; any other response
                // changes nothing on screen.
                if (resp.OK == VidyoPortalUserService.OK.OK)
                {
                    Interaction("WindowSuspensionClose", sender);
                    Interaction("LoadContactsList", "");
                }
            }
            catch
            {
                isdeleting = false;
            }
            
            isdeleting = false;
        }

        private void ButtonSetPin_Click(object sender, RoutedEventArgs e)
        {
            // Both dialogs are modal and receive the same entity object this panel shows.
            WindowSetMyPin win = new WindowSetMyPin();
            win.User = User;
            win.ShowDialog();
        }

        private void ButtonInvite_Click(object sender, RoutedEventArgs e)
        {
            WindowShareLink win = new WindowShareLink();
            win.User = User;
            win.ShowDialog();
        }
    }
}
