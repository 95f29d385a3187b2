/*
 * Holds the signed-in user's entity fields (IDs, display name, extension, e-mail, tenant,
 * description, and member and room status and mode from ServiceAccess.VidyoPortalUser) as bindable
 * properties, along with state for three actions: linking a conference, sharing a link and setting
 * a password. CreateMainViewModel lazily builds one shared instance whose constructor creates a
 * Main with this view model, and every call asks Main to fetch the user entity and start
 * refreshing. The three commands forward directly to Main, while the Can* properties compute
 * availability from IApp user and conference state plus the IsInstance flag and write a tooltip
 * explaining each refusal.
 */
using System.Windows;
using System.Windows.Input;
using TELRELOR.Interface;
using TELRELOR.Model;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.View.Index;

namespace TELRELOR.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance for CreateMainViewModel; the constructor is public, so an instance made
        /// with new is separate from this one and has its own Main.
        /// </summary>
        private static MainViewModel mainViewModel;
        /// <summary>
        /// Set once in the constructor; every refresh and command call goes through this Main.
        /// </summary>
        private readonly Main _main;
        private string entityIDField;
        private string participantIDField;
        private EntityType entityTypeField;
        private string ownerIDField;
        private string displayNameField;
        private string extensionField;
        private string emailAddressField;
        private string tenantField;
        private string descriptionField;
        private MemberStatus memberStatusField;
        private MemberMode memberModeField;
        private RoomStatus roomStatusField;
        private RoomMode roomModeField;
        private string userRoomStateField;
        private string userOnlineStateImg;
        private string linkConferenceToolTip;
        private string shareLinkToolTip;
        private string settingPasswordToolTip;

        /// <summary>
        /// 获取 或设置 设置密码命令
        /// </summary>
        private RelayCommand _settingPasswordCommand;

        /// <summary>
        /// 获取 或设置 分享链接命令
        /// </summary>
        private RelayCommand _shareLinkCommand;

        /// <summary>
        /// 获取 或设置 链接会议室命令
        /// </summary>
        private RelayCommand _linkConferenceCommand;

        /// <summary>
        /// 是否能够链接会议
        /// </summary>
        private bool canLinkConference;

        /// <summary>
        /// 是否能够设置密码
        /// </summary>
        private bool canSettingPassword;

        /// <summary>
        /// 是否能够分享链接
        /// </summary>
        private bool canShareLink;

        /// <summary>
        /// entityID
        /// </summary>
        public string entityID
        {
            get
            {
                return this.entityIDField;
            }
            set
            {
                // These entity setters, like userRoomState and UserOnlineStateImg below, have no
                // equality check, so every assignment raises a notification even with an unchanged
                // value.
                this.entityIDField = value;
                this.OnPropertyChanged("entityID");
            }
        }

        /// <summary>
        /// participantID
        /// </summary>
        public string participantID
        {
            get
            {
                return this.participantIDField;
            }
            set
            {
                this.participantIDField = value;
                this.OnPropertyChanged("participantID");
            }
        }

        /// <summary>
        /// EntityType
        /// </summary>
        public EntityType EntityType
        {
            get
            {
                return this.entityTypeField;
            }
            set
            {
                this.entityTypeField = value;
                this.OnPropertyChanged("EntityType");
            }
        }

        /// <summary>
        /// ownerID
        /// </summary>
        public string ownerID
        {
            get
            {
                return this.ownerIDField;
            }
            set
            {
                this.ownerIDField = value;
                this.OnPropertyChanged("ownerID");
            }
        }

        /// <summary>
        /// displayName
        /// </summary>
        public string displayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
                this.OnPropertyChanged("displayName");
            }
        }

        /// <summary>
        /// extension
        /// </summary>
        public string extension
        {
            get
            {
                return this.extensionField;
            }
            set
            {
                this.extensionField = value;
                this.OnPropertyChanged("extension");
            }
        }

        /// <summary>
        /// emailAddress
        /// </summary>
        public string emailAddress
        {
            get
            {
                return this.emailAddressField;
            }
            set
            {
                this.emailAddressField = value;
                this.OnPropertyChanged("emailAddress");
            }
        }

        /// <summary>
        /// tenant
        /// </summary>
        public string tenant
        {
            get
            {
                return this.tenantField;
            }
            set
            {
                this.tenantField = value;
                this.OnPropertyChanged("tenant");
            }
        }

        /// <summary>
        /// description
        /// </summary>
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
                this.OnPropertyChanged("description");
            }
        }

        /// <summary>
        /// MemberStatus
        /// </summary>
        public MemberStatus MemberStatus
        {
            get
            {
                return this.memberStatusField;
            }
            set
            {
                this.memberStatusField = value;
                this.OnPropertyChanged("MemberStatus");
            }
        }

        /// <summary>
        /// MemberMode
        /// </summary>
        public MemberMode MemberMode
        {
            get
            {
                return this.memberModeField;
            }
            set
            {
                this.memberModeField = value;
                this.OnPropertyChanged("MemberMode");
            }
        }

        /// <summary>
        /// RoomStatus
        /// </summary>
        public RoomStatus RoomStatus
        {
            get
            {
                return this.roomStatusField;
            }
            set
            {
                this.roomStatusField = value;
                this.OnPropertyChanged("RoomStatus");
            }
        }

        /// <summary>
        /// RoomMode
        /// </summary>
        public RoomMode RoomMode
        {
            get
            {
                return this.roomModeField;
            }
            set
            {
                this.roomModeField = value;
                this.OnPropertyChanged("RoomMode");
            }
        }

        /// <summary>
        ///  Main
        /// </summary>
        /// <returns></returns>
        public static MainViewModel CreateMainViewModel()
        {
            if (mainViewModel == null)
            {
                mainViewModel = new MainViewModel();
            }
            // Runs on every call, the first included, so each caller triggers a fresh
            // GetUserEntity and turns refreshing on through Main.
            mainViewModel.RefreshUserEntity = true;

            return mainViewModel;
        }

        /// <summary>
        /// 用户是否授权
        /// </summary>
        private bool userIsValid = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainViewModel()
        {
            // Passes itself to Main.CreateMain, so Main receives this view model before any
            // property is used.
            _main = Main.CreateMain(this);
        }

        /// <summary>
        /// 刷新用户信息
        /// </summary>
        public bool RefreshUserEntity
        {
            set
            {
                // Write-only. A true value fetches the entity first and then enables refreshing on
                // Main; false only disables refreshing and fetches nothing.
                if (value)
                {
                    this._main.GetUserEntity();
                    this._main.RefreshUserEntity(true);
                }
                else
                {
                    this._main.RefreshUserEntity(false);
                }
            }
        }

        /// <summary>
        /// 用户状态
        /// </summary>
        public string userRoomState
        {
            get { return this.userRoomStateField; }
            set
            {
                userRoomStateField = value;
                OnPropertyChanged("userRoomState");
            }
        }

        /// <summary>
        /// 获取 或设置 状态图片
        /// </summary>
        public string UserOnlineStateImg
        {
            get { return this.userOnlineStateImg; }
            set
            {
                this.userOnlineStateImg = value;
                this.OnPropertyChanged("UserOnlineStateImg");
            }
        }

        /// <summary>
        /// 格式化链接会议ToolTip
        /// </summary>
        public string LinkConferenceToolTip
        {
            get
            {
                return this.linkConferenceToolTip;
            }
            set
            {
                // The Can* getters write these tooltips every time they are read; the equality
                // check stops repeated reads with the same outcome from raising a notification
                // each time.
                if (this.linkConferenceToolTip == value)
                {
                    return;
                }

                this.linkConferenceToolTip = value;
                this.OnPropertyChanged("LinkConferenceToolTip");
            }
        }

        /// <summary>
        /// 格式化分享链接ToolTip
        /// </summary>
        public string ShareLinkToolTip
        {
            get
            {
                return this.shareLinkToolTip;
            }
            set
            {
                if (this.shareLinkToolTip == value)
                {
                    return;
                }

                this.shareLinkToolTip = value;
                this.OnPropertyChanged("ShareLinkToolTip");
            }
        }

        /// <summary>
        /// 格式化设置密码ToolTip
        /// </summary>
        public string SettingPasswordToolTip
        {
            get
            {
                return this.settingPasswordToolTip;
            }
            set
            {
                if (this.settingPasswordToolTip == value)
                {
                    return;
                }

                this.settingPasswordToolTip = value;
                this.OnPropertyChanged("SettingPasswordToolTip");
            }
        }

        /// <summary>
        /// 用户是否已经授权
        /// </summary>
        public bool UserIsValid
        {
            get { return this.userIsValid; }
            set
            {
                // Starts as true from the field initializer and notifies only on an actual change.
                if (this.userIsValid == value)
                {
                    return;
                }

                this.userIsValid = value;
                this.OnPropertyChanged("UserIsValid");
            }

        }

        /// <summary>
        ///  获取设置密码命令
        /// </summary>
        public ICommand SettingPasswordCommand
        {

            get
            {
                // None of the three commands is given a CanExecute predicate; availability is
                // exposed through the separate CanSettingPassword, CanShareLink and
                // CanLinkConference properties.
                if (this._settingPasswordCommand == null)
                {
                    this._settingPasswordCommand = new RelayCommand(
                                                  param => this.SettingPassword()
                        );
                }

                return this._settingPasswordCommand;
            }
        }

        /// <summary>
        ///  获取分享链接命令
        /// </summary>
        public ICommand ShareLinkCommand
        {

            get
            {
                if (this._shareLinkCommand == null)
                {
                    this._shareLinkCommand = new RelayCommand(
                                                  param => this.ShareLink()
                        );
                }

                return this._shareLinkCommand;
            }
        }

        /// <summary>
        ///  获取链接会议命令
        /// </summary>
        public ICommand LinkConferenceCommand
        {

            get
            {
                if (this._linkConferenceCommand == null)
                {
                    this._linkConferenceCommand = new RelayCommand(
                                                  param => this.LinkConference()
                        );
                }

                return this._linkConferenceCommand;
            }
        }

      
        /// <summary>
        /// 设置密码
        /// </summary>
        public void SettingPassword()
        {
            // SettingPassword, ShareLink and LinkConference do nothing but delegate to the
            // matching Main method.
            this._main.SettingPassword();
        }

        /// <summary>
        /// 分享链接
        /// </summary>
        public void ShareLink()
        {
            this._main.ShareLink();
        }

        /// <summary>
        /// 链接会议
        /// </summary>
        public void LinkConference()
        {
            this._main.LinkConference();
        }

        /// <summary>
        /// 获取或设置 是否能显示链接会议
        /// </summary>
        public bool CanLinkConference
        {
            get
            {
                // Checks run in priority order and the first failure sets the tooltip: expired
                // usage when User.IsShareQRCode is false, then still loading while IsInstance is
                // false, then busy. Example: loaded, not in a meeting, stored flag false gives the
                // in-meeting tooltip and false.
                if (!IApp.IResources.User.IsShareQRCode)
                {
                    this.LinkConferenceToolTip = "使用期已过，请续费后入会！";
                    return false;
                }

                if (!IsInstance)
                {
                    this.LinkConferenceToolTip = "信息正在加载中...";
                    return false;
                }

                // Being in a meeting and a cleared canLinkConference flag share one message; the
                // stored flag is read only here.
                if (IApp.IResources.Conference.InMeeting ||!this.canLinkConference)
                {
                    this.LinkConferenceToolTip = "会议中，请稍等...";
                    return false;
                }

                // The tooltip is not reset on success, so it keeps the last refusal text until
                // another refusal replaces it.
                return true;
            }

            set
            {
                // Notifying makes bindings re-read the getter, which re-checks all conditions
                // rather than returning the stored value.
                this.canLinkConference = value;
                this.OnPropertyChanged("CanLinkConference");
            }
        }

        /// <summary>
        /// 获取或设置 是否能显示设置密码
        /// </summary>
        public bool CanSettingPassword
        {
            get
            {
                // The result depends only on IsInstance; while loading, the tooltip switches to
                // the loading message.
                if (!IsInstance)
                {
                    this.SettingPasswordToolTip = "信息正在加载中...";
                    return false;
                }

                return IsInstance;
            }

            set
            {
                // The notification prompts bindings to re-read the getter.
                this.canSettingPassword = value;
                this.OnPropertyChanged("CanSettingPassword");
            }
        }

        /// <summary>
        /// 获取或设置 是否能分享链接
        /// </summary>
        public bool CanShareLink
        {
            get
            {
                // Same order as CanLinkConference without the meeting check: expired usage, then
                // still loading, so sharing stays available during a meeting.
                if (!IApp.IResources.User.IsShareQRCode)
                {
                    this.ShareLinkToolTip = "使用期已过，请续费后邀请！";
                    return false;
                }

                if (!IsInstance)
                {
                    this.ShareLinkToolTip = "信息正在加载中...";
                    return false;
                }

                return true;
            }

            set
            {
                this.canShareLink = value;
                this.OnPropertyChanged("CanShareLink");
            }
        }


        /// <summary>
        /// 获取或设置 是否显示联系客服
        /// </summary>
        public bool IsShowPersonCenter
        {
            get
            {
                // True when User.Perlink is null or empty. With no setter or notification of its
                // own, a binding picks up a change only when it reads the property again.
                return  string.IsNullOrEmpty(IApp.IResources.User.Perlink);
            }
        }

        /// <summary>
        /// Main实例是否已初始化
        /// </summary>
        public bool IsInstance { get; set; } 
    }
}
