/*
 * A contact-list row for a portal user entity. Assigning User decides whether the entry is the
 * current user's own room or a member, picks a status icon, and shows the display name on the UI
 * thread. Isadd shows an add panel and blanks the add image when the user is already in the cached
 * contacts list. Clicking that image calls the portal's addToMyContacts, switches the image to
 * ok.png and appends the user to the shared cache. Clicking the row opens a suspension window for
 * the user.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlUserItem.xaml 的交互逻辑
    /// 个人信息控件
    /// </summary>
    public partial class UserControlUserItem : TELRELOR.Interface.BaseUserControl
    {
        /// <summary>
        /// A dependency property, so the XAML add image can bind to it. It defaults to add.png. The
        /// code sets it to an empty string for existing contacts and to ok.png after a successful
        /// add, and the click handler reads that last value as "already added".
        /// </summary>
        public static readonly DependencyProperty ImageAddSourceProperty = DependencyProperty.Register("ImageAddSource", typeof(string), typeof(UserControlUserItem), new UIPropertyMetadata("pack://Siteoforigin:,,,/Skin/YSPimage/Index/add.png"));

        public string ImageAddSource
        {
            get
            {
                return (string)GetValue(ImageAddSourceProperty);
            }
            set
            {
                SetValue(ImageAddSourceProperty, value);

            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public enum ItemTypeStatus
        {
            /// <summary>
            /// The User setter only ever assigns MyselfUser, MemberOnLine, MemberBusy or
            /// MemberOffline.
            /// </summary>
            MyselfUser = 0,//自己
            RoomHasPIN = 1,//有PIN的虚拟会议室
            RoomNoPIN,//无PIN的虚拟会议室
            MemberOnLine,//好友在线
            MemberBusy,//忙碌中
            MemberOffline,//离线
            Anonymous,//匿名用户
        }

        private ServiceAccess.VidyoPortalUser.Entity user;
        private ItemTypeStatus itemtype_status;
        bool isAdd = false;

        public ItemTypeStatus ItemType_Status
        {
            get { return itemtype_status; }
            set { itemtype_status = value; }
        }
        public ServiceAccess.VidyoPortalUser.Entity User
        {
            get { return user; }
            set
            {
                // value must not be null, because its members are read right away.
                user = value;
                Uri uri = null;
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                //自己
                if (value.ownerID == Interface.IApp.IResources.User.EntityId)
                {
                    // An entry whose ownerID equals the logged-in user's EntityId is treated as
                    // the user's own room. A PIN room always gets the PIN icon, whatever its
                    // status.
                    ItemType_Status = ItemTypeStatus.MyselfUser;
                    if (value.RoomMode.hasPIN)
                        uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomSmallPin.png");
                    else
                    {
                        // For a room without a PIN, any status other than NOT_IN_USE shows the
                        // in-use icon.
                        if (value.RoomStatus != ServiceAccess.VidyoPortalUser.RoomStatus.NOT_IN_USE)
                            uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomSmallUsing.png");
                        else
                            uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/RoomSmall.png");
                    }
                }
                else
                {
                    // Any member status other than Online or Offline is shown as busy.
                    switch (value.MemberStatus)
                    {
                        case ServiceAccess.VidyoPortalUser.MemberStatus.Online:
                            uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/OnlineSmall.png");
                            ItemType_Status = ItemTypeStatus.MemberOnLine;
                            break;
                        case ServiceAccess.VidyoPortalUser.MemberStatus.Offline:
                            uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/OfflineSmall.png");
                            ItemType_Status = ItemTypeStatus.MemberOffline;
                            break;
                        default:
                            uri = new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/Index/BusySmall.png");
                            ItemType_Status = ItemTypeStatus.MemberBusy;
                            break;
                    }
                }
                // The UI update goes through the Dispatcher so User can be assigned from a worker
                // thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    LabelMyFriendName.Content = value.displayName;
                    if (uri != null)
                        ImageFriendimg.Source = new BitmapImage(uri);
                }));
            }
        }
        public bool Isadd
        {
            get { return isAdd; }
            set
            {
                isAdd = value;
                // Setting this to true requires User to be set first, or it throws. Setting it to
                // false only collapses the panel.
                if (!value)
                    StackPanelAdd.Visibility = Visibility.Collapsed;
                else
                {
                    StackPanelAdd.Visibility = Visibility.Visible;
                    //已经在好友列表中则隐藏添加按钮
                    if (user == null) throw new System.Exception("请为UserControlUserItem控件指定一个用户");
                    // A linear search by entityID over the cached contacts-and-rooms array. A
                    // match blanks the add image.
                    ServiceAccess.VidyoPortalUser.Entity[] MyContactsAndMyRooms = (ServiceAccess.VidyoPortalUser.Entity[])Interface.IApp.IResources.User.MyContactsAndMyRooms;
                    if (MyContactsAndMyRooms != null && MyContactsAndMyRooms.Length > 0)
                    {
                        foreach (var myUser in MyContactsAndMyRooms)
                        {
                            if (user.entityID == myUser.entityID)
                            {
                                ImageAddSource = "";
                                break;
                            }
                        }
                    }
                }
            }
        }

        //构造函数
        public UserControlUserItem()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            GridBG.Background = Brushes.White;
        }

        private void GridBG_MouseEnter(object sender, MouseEventArgs e)
        {
            GridBG.Background = new SolidColorBrush(Color.FromArgb(80, 220, 232, 255));
        }
        private void GridBG_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {   
            // Hands both this control and its user to the suspension window.
            WindowSuspension.GetWindowSuspension(this, user);
        }

        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {

        }

        private void ImageAdd_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the row's own left-button-up handler from
            // also opening the suspension window.
            e.Handled = true;
            // ok.png means this row already added the user, so no second request is sent.
            if (ImageAddSource == "pack://Siteoforigin:,,,/Skin/YSPimage/Index/ok.png") return;
            ServiceAccess.VidyoPortalUser.Entity[] currentContacts = (ServiceAccess.VidyoPortalUser.Entity[])Interface.IApp.IResources.User.MyContactsAndMyRooms;
            // The 200 limit counts the whole contacts-and-rooms array. For example, 200 cached
            // entries show the limit dialog and send no request.
            if (currentContacts != null && currentContacts.Length >= 200)
            {
                WindowMessage.ShowDialogOnlyYes("您的好友数量上限为200。", "提示");
                return;
            }
            // If no service is returned, the click does nothing and shows no message.
            ServiceAccess.VidyoPortalUserServiceWithAuthentication service = ServiceAccess.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (service != null)
            {
                ServiceAccess.VidyoPortalUser.AddToMyContactsRequest request = new ServiceAccess.VidyoPortalUser.AddToMyContactsRequest();
                request.entityID = user.entityID;
                ServiceAccess.VidyoPortalUser.AddToMyContactsResponse result;
                try
                {
                    result = service.addToMyContacts(request);
                }
                catch
                {
                    // Any exception from the service call becomes a single generic failure dialog.
                    WindowMessage.ShowDialogOnlyYes("未能成功添加好友。", "提示");
                    return;
                }
                // Success is checked by comparing the result's text to "OK". Any other result
                // leaves the image unchanged and shows nothing.
                if (result.OK.ToString() == "OK")
                {
                    ImageAddSource = "pack://Siteoforigin:,,,/Skin/YSPimage/Index/ok.png";
                    ServiceAccess.VidyoPortalUser.Entity[] MyContactsAndMyRooms = (ServiceAccess.VidyoPortalUser.Entity[])Interface.IApp.IResources.User.MyContactsAndMyRooms;
                    // The array is rebuilt with the new user appended and stored back to the
                    // cache, so later Isadd checks and the 200 limit include this user.
                    List<ServiceAccess.VidyoPortalUser.Entity> userList = MyContactsAndMyRooms == null ? new List<ServiceAccess.VidyoPortalUser.Entity>() : MyContactsAndMyRooms.ToList();
                    userList.Add(user);
                    Interface.IApp.IResources.User.MyContactsAndMyRooms = userList.ToArray();
                }
            }
        }
    }
}
