/*
 * Backs a settings view with one shared instance that holds bindable copies of user, conference,
 * rate, media port, device, audio, video, language and password values, and raises a change
 * notification for each. The constructor passes the view model to Config.CreateConfig, and the
 * resulting Config is used by Instance, Save, ChangePassword and EnableUpdateStatus. Instance
 * calls UpdateConfigToUI on every call after the first, and each call switches Config's
 * DynamicUpdateStatus on or off. Commands wrap saving, log generation, update checks, password
 * change, camera setup and course viewing, each with a predicate that enables or disables it. The
 * password predicate also writes PasswordNotice, so evaluating it changes the message shown to the
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools;
using TELRELOR.Interface;
using TELRELOR.Model;
using TELRELOR.View;
using TELRELOR.View.Index;
using TELRELOR.View.UserControls;

namespace TELRELOR.ViewModel
{
    /// <summary>
    /// Every setter calls ViewModelBase.OnPropertyChanged with the property name as a string
    /// literal, so renaming a property needs the matching literal changed too, or bound views stop
    /// updating.
    /// </summary>
    public class ConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Single shared instance, built on the first Instance call and reused afterwards; because
        /// it is never replaced, values typed into fields such as the password boxes stay until
        /// something overwrites them.
        /// </summary>
        private static ConfigViewModel configViewModel;

        /// <summary>
        /// Config实例
        /// </summary>
        private readonly Config _config;

        /// <summary>
        /// 当前用户昵称
        /// </summary>
        private string currretUserName;

        /// <summary>
        /// 当前会议号
        /// </summary>
        private string currentConference;

        /// <summary>
        /// 速率
        /// </summary>
        private string currentReciveRate;

        /// <summary>
        /// 是否显示日志
        /// </summary>
        private bool showLogNotice;

        /// <summary>
        /// 最小端口号
        /// </summary>
        private uint mediaLowPort;

        /// <summary>
        /// 最大端口号
        /// </summary>
        private uint mediaHighPort;

        /// <summary>
        /// 是否启用强制代理
        /// </summary>
        private bool enableForceProxy;

        /// <summary>
        /// 麦克风数组
        /// </summary>
        private string[] microphoneArray;

        /// <summary>
        /// 扬声器数组
        /// </summary>
        private string[] speakerArray;

        /// <summary>
        /// 摄像头数组
        /// </summary>
        private string[] cameraArray;

        /// <summary>
        /// 当前麦克风
        /// </summary>
        private uint currentMicrophone;

        /// <summary>
        /// 当前扬声器
        /// </summary>
        private uint currentSpeaker;

        /// <summary>
        /// 当前摄像头
        /// </summary>
        private uint currentCamera;

        /// <summary>
        /// 回声消除
        /// </summary>
        private bool echoCancellation;

        /// <summary>
        /// 音频增益
        /// </summary>
        private bool audioAGC;

        /// <summary>
        /// 视频首选项
        /// </summary>
        private string videoPreference;

        /// <summary>
        /// 显示与会者姓名
        /// </summary>
        private bool showParticipantName;

        /// <summary>
        /// 语言数组
        /// </summary>
        private string[] languageArray = { "中文简体", "中文繁體", "English" };

        /// <summary>
        /// 语言索引
        /// </summary>
        private int languageIndex = Constant.languageindex;

        /// <summary>
        /// 旧密码
        /// </summary>
        private string oldPassword;

        /// <summary>
        /// 新密码
        /// </summary>
        private string newPassword;

        /// <summary>
        /// 确认密码
        /// </summary>
        private string confirmPassword;

        /// <summary>
        /// 密码提示
        /// </summary>
        private string passwordNotice;

        /// <summary>
        /// 启用tab
        /// </summary>
        private bool isEnableTab;

        /// <summary>
        /// 获取或设置保存配置文件命令
        /// </summary>
        private RelayCommand _saveCommand;

        /// <summary>
        /// 获取或设置 生成日志命令。
        /// </summary>
        private RelayCommand _generateLogCommand;

        /// <summary>
        /// 获取或设置检测更新命令
        /// </summary>
        private RelayCommand _checkUpdateCommand;

        /// <summary>
        ///  获取或设置修改密码命令
        /// </summary>
        private RelayCommand _changePasswordCommand;

        /// <summary>
        /// 获取或设置打开摄像调节窗口命令。
        /// </summary>
        private RelayCommand _setupCameraCommand;

        /// <summary>
        /// 查看课程。
        /// </summary>
        private RelayCommand _lookCourseCommand;

        /// <summary>
        /// 是否能查看课程。
        /// </summary>
        private bool canLookCourse;

        /// <summary>
        /// Config
        /// </summary>
        /// <param name="enableUpdateStatus">whether the status poll runs</param>
        /// <returns>Config</returns>
        public static ConfigViewModel Instance(bool enableUpdateStatus)
        {
            // The two branches are exclusive: a new instance relies on what Config.CreateConfig
            // does in the constructor, while a reused one calls UpdateConfigToUI on its existing
            // Config, so later requests go through that refresh instead of construction.
            if (configViewModel == null)
            {
                configViewModel = new ConfigViewModel();

            }
            else
            {
                configViewModel._config.UpdateConfigToUI();
            }

            // Set on both paths, so the latest caller's flag wins; the setter forwards it to
            // Config.DynamicUpdateStatus each time, even when the value has not changed.
            configViewModel.EnableUpdateStatus = enableUpdateStatus;

         
            return configViewModel;
        }
        #region ConstructMethod

        /// <summary>
        /// 检测更新允许
        /// </summary>
        private bool CanCheckUpdate { get; set; } = true;

        /// <summary>
        /// 是否生成日志
        /// </summary>
        private bool CanGenerateLog { get; set; } = true;

        /// <summary>
        /// Nothing in this class sets it to false, so SaveCommand's predicate returns true whenever
        /// it is queried.
        /// </summary>
        private bool CanSave { get; set; } = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        private ConfigViewModel()
        {
            // The view model passes itself to Config.CreateConfig; _config is readonly, so every
            // later call from this class goes to this one Config for the singleton's lifetime.
            this._config = Config.CreateConfig(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// 是否动态更新状态
        /// </summary>
        public bool EnableUpdateStatus
        {
            // Write-only: there is no getter, so it can only be assigned; both branches pass the
            // same boolean through to DynamicUpdateStatus.
            set
            {
                if (value)
                {
                    this._config.DynamicUpdateStatus(true);
                }
                else
                {
                    this._config.DynamicUpdateStatus(false);
                }
            }
        }

        /// <summary>
        /// 当前用户昵称
        /// </summary>
        public string CurrretUserName
        {
            get
            {
                return this.currretUserName;
            }

            set
            {
                // While IApp.IResources.User.State is Offline the incoming value is replaced by
                // the fixed 未登录 placeholder, so the shown name follows login state whatever the
                // caller passes; once online, the given value is used as is.
                var name = IApp.IResources.User.State == UserState.Offline ? "未登录" : value;

                // Compares the substituted name, so repeated sets while offline change nothing and
                // raise no notification.
                if (this.currretUserName == name)
                {
                    return;
                }

                this.currretUserName = name;

                this.OnPropertyChanged("CurrretUserName");
            }
        }

        /// <summary>
        /// 当前会议室
        /// </summary>
        public string CurrentConference
        {
            get
            {
                return this.currentConference;
            }

            set
            {
                // Null, empty or whitespace-only input is replaced by the fixed 未加入会议 placeholder
                // before any comparison.
                string conference = string.IsNullOrWhiteSpace(value) ? "未加入会议" : value;

                // The comparison uses the unsplit text while the field holds the split one: with
                // 'room@host' stored as 'room', setting 'room@host' again fails this check, stores
                // 'room' again and raises a notification anyway.
                if (this.currentConference == conference)
                {
                    return;
                }

                // Keeps the part before the first '@': 'room@host' becomes 'room', 'a@b@c' becomes
                // 'a', and text without '@' is stored unchanged.
                currentConference = conference.Contains('@') ?
                                    conference.Split('@')[0] : conference;

                this.OnPropertyChanged("CurrentConference");
            }
        }

        /// <summary>
        /// 当前速率
        /// </summary>
        public string CurrentReciveRate
        {
            get
            {
                return this.currentReciveRate;
            }

            set
            {
                // Like most setters in this class, the equality check skips the notification when
                // nothing changed, so bound controls are not refreshed needlessly.
                if (this.currentReciveRate == value)
                {
                    return;
                }

                this.currentReciveRate = value;

                this.OnPropertyChanged("CurrentReciveRate");
            }
        }

        /// <summary>
        /// 是否显示日志
        /// </summary>
        public bool ShowLogNotice
        {
            get
            {
                return this.showLogNotice;
            }

            set
            {
                if (this.showLogNotice == value)
                {
                    return;
                }

                this.showLogNotice = value;

                this.OnPropertyChanged("ShowLogNotice");
            }
        }

        /// <summary>
        /// 最小端口号
        /// </summary>
        public uint MediaLowPort
        {
            get
            {
                return this.mediaLowPort;
            }

            set
            {
                // Both port bounds are uint, so a negative value cannot be stored here.
                if (this.mediaLowPort == value)
                {
                    return;
                }

                this.mediaLowPort = value;

                this.OnPropertyChanged("MediaLowPort");
            }
        }

        /// <summary>
        /// 最大端口号
        /// </summary>
        public uint MediaHighPort
        {
            get
            {
                return this.mediaHighPort;
            }

            set
            {
                if (this.mediaHighPort == value)
                {
                    return;
                }

                this.mediaHighPort = value;

                this.OnPropertyChanged("MediaHighPort");
            }
        }

        /// <summary>
        /// 是否启用强制代理
        /// </summary>
        public bool EnableForceProxy
        {
            get
            {
                return this.enableForceProxy;
            }

            set
            {
                if (this.enableForceProxy == value)
                {
                    return;
                }

                this.enableForceProxy = value;

                this.OnPropertyChanged("EnableForceProxy");
            }
        }

        /// <summary>
        /// Microphone List
        /// </summary>
        public string[] MicrophoneArray
        {
            get
            {
                return this.microphoneArray;
            }

            set
            {
                // Compares array references, not contents: assigning a new array with the same
                // names still notifies, while changing entries of the current array in place does
                // not; SpeakerArray and CameraArray behave the same way.
                if (this.microphoneArray == value)
                {
                    return;
                }

                this.microphoneArray = value;

                this.OnPropertyChanged("MicrophoneArray");
            }
        }

        /// <summary>
        /// Microphone List Index
        /// </summary>
        public uint CurrentMicrophone
        {
            get
            {
                return this.currentMicrophone;
            }

            set
            {
                // Unsigned, so it cannot be negative; it is not checked against the length of
                // MicrophoneArray here, and the same holds for CurrentSpeaker and CurrentCamera.
                if (this.currentMicrophone == value)
                {
                    return;
                }

                this.currentMicrophone = value;

                this.OnPropertyChanged("CurrentMicrophone");
            }
        }

        /// <summary>
        /// Speaker List
        /// </summary>
        public string[] SpeakerArray
        {
            get
            {
                return this.speakerArray;
            }

            set
            {
                if (this.speakerArray == value)
                {
                    return;
                }

                this.speakerArray = value;

                this.OnPropertyChanged("SpeakerArray");
            }
        }

        /// <summary>
        /// Speaker List Index
        /// </summary>
        public uint CurrentSpeaker
        {
            get
            {
                return this.currentSpeaker;
            }

            set
            {
                if (this.currentSpeaker == value)
                {
                    return;
                }

                this.currentSpeaker = value;

                this.OnPropertyChanged("CurrentSpeaker");
            }
        }

        /// <summary>
        /// Camera List
        /// </summary>
        public string[] CameraArray
        {
            get
            {
                return this.cameraArray;
            }

            set
            {
                if (this.cameraArray == value)
                {
                    return;
                }

                this.cameraArray = value;

                this.OnPropertyChanged("CameraArray");
            }
        }

        /// <summary>
        /// Camera List Index
        /// </summary>
        public uint CurrentCamera
        {
            get
            {
                return this.currentCamera;
            }

            set
            {
                if (this.currentCamera == value)
                {
                    return;
                }

                this.currentCamera = value;

                this.OnPropertyChanged("CurrentCamera");
            }
        }

        /// <summary>
        /// 回声消除
        /// </summary>
        public bool EchoCancellation
        {
            get
            {
                return this.echoCancellation;
            }

            set
            {
                if (this.echoCancellation == value)
                {
                    return;
                }

                this.echoCancellation = value;

                this.OnPropertyChanged("EchoCancellation");
            }
        }

        /// <summary>
        /// 音频增益
        /// </summary>
        public bool AudioAGC
        {
            get
            {
                return this.audioAGC;
            }

            set
            {
                if (this.audioAGC == value)
                {
                    return;
                }

                this.audioAGC = value;

                this.OnPropertyChanged("AudioAGC");
            }
        }

        /// <summary>
        /// 视频首选项
        /// </summary>
        public string VideoPreference
        {
            get
            {
                return this.videoPreference;
            }

            set
            {
                // A null assignment is ignored, so a binding that clears its source leaves the
                // previous preference in place rather than storing null.
                if (value == null)
                {
                    return;
                }

                if (this.videoPreference == value)
                {
                    return;
                }

                this.videoPreference = value;

                this.OnPropertyChanged("VideoPreference");
            }
        }

        /// <summary>
        /// 显示与会者姓名
        /// </summary>
        public bool ShowParticipantName
        {
            get
            {
                return this.showParticipantName;
            }

            set
            {
                if (this.showParticipantName == value)
                {
                    return;
                }

                this.showParticipantName = value;

                this.OnPropertyChanged("ShowParticipantName");
            }
        }

        /// <summary>
        /// 语言数组
        /// </summary>
        public string[] LanguageArray
        {
            // Read-only; the list is fixed at the three entries in the field initializer.
            get
            {
                return this.languageArray;
            }
        }

        /// <summary>
        /// 语言索引
        /// </summary>
        public int LanguageIndex
        {
            get
            {
                return this.languageIndex;
            }

            set
            {
                // Only negative values such as -1 are rejected, leaving the current language
                // untouched; the field starts from Constant.languageindex.
                if (value < 0)
                { 
                    return;
                }

                this.languageIndex = value;

                // No equality check here: setting the current index again still reloads the
                // language through App.LoadLanguage and notifies. Loading happens before the
                // notification, so anything reacting to LanguageIndex sees the language already
                // switched.
                App.LoadLanguage(value);
                
                this.OnPropertyChanged("LanguageIndex");
            }
        }

        /// <summary>
        /// 已保存的语言索引
        /// </summary>
        public int OldLanguageIndex { get; set; } = Constant.languageindex;

        /// <summary>
        /// 旧密码
        /// </summary>
        public string OldPassword
        {
            get
            {
                return this.oldPassword;
            }

            set
            {
                if (this.oldPassword == value)
                { 
                    return;
                }

                this.oldPassword = value;

                this.OnPropertyChanged("OldPassword");
            }
        }

        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword
        {
            get
            {
                return this.newPassword;
            }

            set
            {
                if (this.newPassword == value)
                {
                    return;
                }

                this.newPassword = value;

                this.OnPropertyChanged("NewPassword");
            }
        }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string ConfirmPassword
        {
            get
            {
                return this.confirmPassword;
            }

            set
            {
                if (this.confirmPassword == value)
                {
                    return;
                }

                this.confirmPassword = value;

                this.OnPropertyChanged("ConfirmPassword");
            }
        }

        /// <summary>
        /// 密码提示
        /// </summary>
        public string PasswordNotice
        {
            get
            {
                return this.passwordNotice; 
            }
            set
            {
                if (this.passwordNotice == value)
                {
                    return;
                }

                this.passwordNotice = value;
                this.OnPropertyChanged("PasswordNotice");
            }
        }


        /// <summary>
        /// 获取或设置 存储是否启用Tab
        /// </summary>
        public bool IsEnableTab
        {
            get
            {
                return this.isEnableTab;
            }
            set
            {
                // No equality check, so every set notifies; ChangePassword sets it false after a
                // successful change.
                this.isEnableTab = value;

                this.OnPropertyChanged("IsEnableTab");
            }
        }

        #endregion


        #region Command

        /// <summary>
        ///  获取保存配置文件命令
        /// </summary>
        public ICommand SaveCommand
        {

            get
            {
                // Each command is created lazily on first access and cached in its field, so every
                // binding gets the same RelayCommand and the same CanExecute predicate.
                if (this._saveCommand == null)
                {
                    this._saveCommand = new RelayCommand(

                                       param => this.Save(),

                                       param => this.CanSave);
                }

                return this._saveCommand;
            }
        }

        /// <summary>
        /// 获取生成日志
        /// </summary>
        public ICommand GenerateLogCommand
        {
            get
            {
                if (this._generateLogCommand == null)
                {
                    this._generateLogCommand = new RelayCommand(
                                               param => this.GenerateLog(),
                                               param => this.CanGenerateLog);
                }

                return this._generateLogCommand;
            }
        }

        /// <summary>
        /// 获取查看课程
        /// </summary>
        public ICommand LookCourseCommand
        {
            get
            {
                if (this._lookCourseCommand == null)
                {
                    this._lookCourseCommand = new RelayCommand(
                                              param => this.LookCourse(),
                                              param => this.CanLookCourse); ;
                }

                return this._lookCourseCommand;
            }
        }

        /// <summary>
        /// 获取检测更新命令
        /// </summary>
        public ICommand CheckUpdateCommand
        {
            get
            {
                if (this._checkUpdateCommand == null)
                {
                    // Passes silent = false, so a manual check reports the result even when no
                    // newer version exists.
                    this._checkUpdateCommand = new RelayCommand(

                                               param => CheckUpdate(false),

                                               param => this.CanCheckUpdate);
                }

                return this._checkUpdateCommand;
            }
        }

        /// <summary>
        ///  获取修改密码命令
        /// </summary>
        public ICommand ChangePasswordCommand
        {
            get
            {
                if (this._changePasswordCommand == null)
                {
                    // CanChangePassword is this command's predicate, and evaluating it also keeps
                    // PasswordNotice current as the fields change.
                    this._changePasswordCommand = new RelayCommand(
                                                  param => this.ChangePassword(),
                                                  param => this.CanChangePassword);
                }

                return this._changePasswordCommand;
            }
        }

        /// <summary>
        ///  获取打开摄像调节窗口命令
        /// </summary>
        public ICommand SetupCameraCommand
        {
            get
            {
                if (this._setupCameraCommand == null)
                {
                    // Enabled only while IApp.IResources.Conference.InMeeting is true, through
                    // CanSetupCamera.
                    this._setupCameraCommand = new RelayCommand(
                                               param => this.SetupCamera(),
                                               param => this.CanSetupCamera);
                }

                return this._setupCameraCommand;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// 修改密码
        /// </summary>
        public void ChangePassword()
        {
            // When run through ChangePasswordCommand, CanChangePassword has already required
            // confirmPassword to equal newPassword and oldPassword to match the stored password,
            // so sending confirmPassword sends the new password.
            if (this._config.WebChangePassword(this.oldPassword, this.confirmPassword))
            {
                // On success the session is closed in this order: message, tabs disabled, tray and
                // main view set to logged out, login window shown, then the main, board and config
                // windows closed; the ?. calls skip windows whose static reference is null.
                WindowMessage.ShowDialogOnlyYes("密码修改成功，程序即将注销", "提示");
                IsEnableTab = false;
                UserControlTray.ucTray.Logined(false);
                Main.main?.RefreshUserEntity(false);
                WindowLogin.ShowLogin();
                WindowMain.windowMain?.Close();
                WindowMainBoard.winMainBoard?.Close();
                WindowManager.ConfigWin?.Close();

            }
            else
            {
                // Any false result is reported with the same network message; the entered fields
                // are kept, so the user can retry without retyping.
                WindowMessage.ShowDialogOnlyYes("密码修改失败，请检查网络！", "提示");
            }          
        }

        /// <summary>
        /// 更新站点：App.config 的 VERSION_UPDATE_SITE，默认 Constant.VERSION_UPDATE_SITE
        /// </summary>
        private static string UpdateSite => System.Configuration.ConfigurationManager.AppSettings["VERSION_UPDATE_SITE"] ?? Constant.VERSION_UPDATE_SITE;

        /// <summary>
        /// 新版本的文件名和下载地址，没有新版本时都为 null
        /// </summary>
        public static (string name, string url) GetUpdateInfo()
        {
            // The running version comes from the InsideVersions application resource; if that key
            // is absent the indexer yields null and ToString throws.
            var insideVersion = System.Windows.Application.Current.Resources["InsideVersions"].ToString();

            // A null name is treated as no newer version; the tuple then carries null in both
            // parts.
            var name = Tools.Update.CheckUpdate(UpdateSite, insideVersion);
            // The URL is UpdateSite followed directly by the name with no separator inserted: a
            // site ending in '/' plus 'setup.exe' gives that site's path ending in setup.exe, so
            // the configured site must carry its own trailing slash.
            return (name, name == null ? null : UpdateSite + name);
        }

        /// <summary>
        /// 检测更新
        /// </summary>
        /// <param name="silent">已是最新版本时不提示</param>
        public static void CheckUpdate(bool silent)
        {
            var info = GetUpdateInfo();
            // A null name means no newer version, and only then does silent matter, since a found
            // update always asks the user.
            if (info.name == null)
            {
                if (!silent)
                    WindowMessage.ShowDialogOnlyYes("当前版本已经是最新版本", "提示");
            }
            else
            {
                if (WindowMessage.ShowDialog(string.Format("有新版本：{0},是否下载并安装？", info.name), "提示") == ButtonType.Yes)
                {
                    // Process.Start hands the URL to the shell, which opens it with the registered
                    // handler; this method does not wait for the download or the install.
                    System.Diagnostics.ProcessStartInfo info2 = new System.Diagnostics.ProcessStartInfo(info.url);
                    System.Diagnostics.Process.Start(info2);
                }
            }
        }

        /// <summary>
        /// 打开摄像调节窗口
        /// </summary>
        public void SetupCamera()
        {
            // Sends OpenCameraControlUI through the Vidyo32 wrapper with no payload: IntPtr.Zero
            // as data and a size of 0.
            ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.OpenCameraControlUI, IntPtr.Zero, 0);
        }

        /// <summary>
        /// 生成日志
        /// </summary>
        public void GenerateLog()
        {
            // The report is built on a thread-pool task so the caller returns at once; the flags
            // below are set from that task, not from the UI thread.
            Task.Factory.StartNew(() =>
            {
                // Cleared first so the command's predicate turns the button off for the length of
                // the run, and the notice stays hidden until this run's result is known.
                this.CanGenerateLog = false;
                this.ShowLogNotice = false;
                if (Tools.GenerateLog.GenerateDiagnosticsReport(Constant.LOG4_FILE_PATH))
                {
                    // Shown only when GenerateDiagnosticsReport returns true; a false result
                    // leaves the notice hidden.
                    this.ShowLogNotice = true;
                }
                // Re-enables the command once the report call returns; if that call throws, this
                // line is skipped and the exception stays inside the task.
                this.CanGenerateLog = true;

            });
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void Save()
        {
            // All persisting is delegated to Config.SetConfiguration.
            this._config.SetConfiguration();
        }

        /// <summary>
        /// 查看课程
        /// </summary>
        public  void LookCourse()
        {
            Uri courseUri;
            // Only an absolute http or https address is opened; null, relative text, or any other
            // scheme such as file returns without a message, so the shell is never asked to launch
            // a local file from this address.
            if (!Uri.TryCreate(IApp.IResources.User.Address, UriKind.Absolute, out courseUri) ||
                (courseUri.Scheme != Uri.UriSchemeHttp && courseUri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            // AbsoluteUri is the parsed, normalized form of the address, and the system's default
            // handler for http or https opens it.
            process.StartInfo.FileName = courseUri.AbsoluteUri;
            process.Start();
        }
        #endregion

        #region CanMethods

        /// <summary>
        /// 判断打开摄像调节窗口能否执行
        /// </summary>
        private bool CanSetupCamera
        {
            get
            {
                return IApp.IResources.Conference.InMeeting ;
            }
        }

        /// <summary>
        /// 判断修改密码能否执行
        /// </summary>
        private bool CanChangePassword
        {
            get
            {
                // Serves as the predicate for ChangePasswordCommand and also writes
                // PasswordNotice, so each evaluation updates the message. Checks run in order and
                // the first failure wins; when any field is empty it returns false without
                // touching the notice, so an earlier message stays visible.
                if (string.IsNullOrEmpty(this.oldPassword) ||
                   string.IsNullOrEmpty(this.newPassword) ||
                   string.IsNullOrEmpty(this.confirmPassword))
                {                   
                    return false;
                }

                // Checked before the format tests, so during a meeting the in-meeting message is
                // shown whatever was typed.
                if (IApp.IResources.Conference.InMeeting)
                {
                    this.PasswordNotice = "报歉！会中无法保存。";
                    return false;
                }

                // Example: new and confirm both 'abc12' fail here on length (5 < 6) with the 6 to
                // 12 character message, before any mismatch test.
                if (!this.IsRightPW(this.newPassword))
                {
                    this.PasswordNotice = "请输入6至12位的数字或字母！";
                    return false;
                }
                else if (!this.IsRightPW(this.confirmPassword))
                {
                    this.PasswordNotice = "请输入6至12位的数字或字母！";
                    return false;
                }

                // Reached only when both values are well formed, so 'abc123' against 'abc124'
                // gives the mismatch message rather than a format one.
                if (this.newPassword != this.confirmPassword)
                {
                    this.PasswordNotice = "两次新密码输入不一致！";
                    return false;
                }

                // The old password is compared locally with IApp.IResources.User.Password, so a
                // wrong one is caught without any call to the server.
                if (this.oldPassword != IApp.IResources.User.Password)
                {
                    this.PasswordNotice = "原密码不正确！";
                    return false;
                }
                // Cleared on success so a message from an earlier failing evaluation disappears.
                this.PasswordNotice = "";
                return true;
            }
        }

        /// <summary>
        /// 获取或设置 是否能查看课程
        /// </summary>
        public bool CanLookCourse
        {
            get
            {
                // The stored flag gates the result: false disables viewing outright, while true
                // still needs a non-empty User.Address and User.Play set to true. Example: flag
                // true with an empty Address gives false.
                if (this.canLookCourse)
                {
                    return !string.IsNullOrEmpty(IApp.IResources.User.Address) && IApp.IResources.User.Play;
                }

                // Here canLookCourse is false, so this returns false.
                return this.canLookCourse;
            }

            set
            {
                this.canLookCourse = value;
                // Notifying makes bindings re-read the getter, which combines this flag with the
                // user's current state.
                this.OnPropertyChanged("CanLookCourse");
            }
        }

       
        /// <summary>
        /// Accepts 6 to 12 characters, each an ASCII letter or digit: 'abc123' passes, 'abc12'
        /// fails on length, 'abc 123' fails on the space. A null argument would throw;
        /// CanChangePassword only calls it after its empty checks.
        /// </summary>
        private bool IsRightPW(string passwd)
        {
            if (passwd.Length < 6 || passwd.Length > 12)
            {
                return false;
            }

            // The ^ and +$ anchors make every character match the class; the length limits were
            // already enforced above.
            Regex regex = new Regex("^[A-Za-z0-9]+$");

            return regex.IsMatch(passwd);
        }
        #endregion

    }
}
