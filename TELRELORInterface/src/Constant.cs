/*
 * Holds the client's shared settings in one static class: folders under the user's documents
 * folder, registry key paths, default server hosts, URL templates, message texts and mutable
 * language and login flags. GetResource turns a dictionary key or an enum value into display text,
 * and falls back to the key or the enum name when nothing matches. Static field initializers run
 * in the order they are written, so every path built from MY_DOCUMENTS depends on it being
 * declared first.
 */
using System;
using System.Collections.Generic;

namespace TELRELOR.Interface
{
    public static class Constant
    {
        #region YSP常量
        /// <summary>
        /// Must stay above the paths that read it. If it moved below them, they would be built
        /// while it is still null, and concatenation would leave a bare "\\...\\Data\\" path with
        /// no root.
        /// </summary>
        public static string MY_DOCUMENTS = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Each folder path ends in a backslash, so callers can append a file name directly.
        /// </summary>
        public static string LOGIN_FILE_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\Data\\";
        public static string CHAT_FILE_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\Chat\\";
        public static string LOG4_FILE_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\log\\";
        /// <summary>
        /// A subfolder of the log folder declared just above.
        /// </summary>
        public static string VIDYO_LOG_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\log\\ApiLog\\";
        /// <summary>
        /// The registry paths here carry no hive, so whoever opens them decides where they live.
        /// </summary>
        public static string VIDYO_REG_PATH = "SOFTWARE\\Cloudsht\\";
        public static string TEMP_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\temp\\";
        public static string TELRELOR_DOC_PATH = Constant.MY_DOCUMENTS + "\\Cloudsht Files\\";
        public const string PRODUCT_NAME = "Cloudsht";
        public const string VERSION_NUMBER = "10";
        private const string DEFAULT_DOMAIN_IP1 = "s1.videoservice.example:8089";
        private const string DEFAULT_DOMAIN_IP2 = "s2.videoservice.example:8089";
        private const string DEFAULT_DOMAIN_IP3 = "s3.videoservice.example:8089";
        private const string DEFAULT_DOMAIN_IP4 = "s4.videoservice.example:8089";
        /// <summary>
        /// The second host comes first in this list. The list is static and mutable, so a change
        /// made anywhere is seen by all code that uses the list.
        /// </summary>
        public static List<string> DEFAULT_DOMAIN_LIST = new List<string> { DEFAULT_DOMAIN_IP2, DEFAULT_DOMAIN_IP1, DEFAULT_DOMAIN_IP3, DEFAULT_DOMAIN_IP4 };
        public const string VERSION = "2.2.0";
        public const string VERSION_UPDATE_SITE = "http://203.0.113.10:8089/www/files/sht_pc/";
        /// <summary>
        /// 注册地址
        /// </summary>
        public const string REGIST_ADDRESS = "http://dt.videoservice.example/users/webreg";
        //个人登录信息保存路径
        public const string LOGIN_INFO_SAVE_PATH = "SOFTWARE\\Cloudsht\\versions\\1\\1"; 
        //登录信息缓存key
        public const string LOGIN_INFO_SAVE_KEY = "data";
        //更新信息保存路径
        public const string UPDATE_INFO_SAVE_PATH = "SOFTWARE\\Cloudsht\\versions\\1";
        //更新信息缓存key
        public const string UPDATE_INFO_SAVE_KEY = "canceltime";
        /// <summary>
        /// 更新版本号
        /// </summary>
        public const string UPDATE_VERSION_SAVE_KEY = "versionname";

        /// <summary>
        /// 三方API接口调用，公共参数
        /// </summary>
        public const string ADDRESS_FILL_NAME = "http://{0}/pages/Ztuser/l.do?";
        /// <summary>
        /// 单点登录WebService地址
        /// </summary>
        public const string FRIST_SERVER_ADDRESS = "http://{0}/webservice/UserService";

        #endregion

        #region 客户端
        /// <summary>
        /// The client's own registry key: the language index is written here, and the link
        /// launcher reads it from the same place.
        /// </summary>
        public static string VIDYO_REG_DATA_PATH = "SOFTWARE\\Cloudzst\\data\\";
        /// <summary>
        /// The language dictionaries merged by App.xaml, in language-index order.
        /// </summary>
        public static List<string> LanguageResourceList = new List<string>
        {
            "Resources\\StringResource.SimplifiedChinese.xaml",
            "Resources\\StringResource.TraditionalChinese.xaml",
            "Resources\\StringResource.English.xaml"
        };
        /// <summary>
        /// Index into LanguageResourceList. With three entries the valid range is 0 to 2, and 0
        /// selects the Simplified Chinese dictionary.
        /// </summary>
        public static int languageindex = 0;
        public static bool CanAutoLogin = true;
        public static bool IsAutoLogin = false;
        public static bool isUnsealExternalContact = false;

        /// <summary>
        /// The text of a key in the language dictionary now in force; the key itself when no
        /// dictionary holds it.
        /// </summary>
        public static string GetResource(string key)
        {
            // TryFindResource returns null for a missing key, and "as string" gives null for a
            // resource that is not text. Either case, or no running Application, returns the key.
            // For example, an unknown "LangWMTitleExit" comes back as "LangWMTitleExit".
            return System.Windows.Application.Current?.TryFindResource(key) as string ?? key;
        }

        /// <summary>
        /// The text an enum value carries in its Description attribute.
        /// </summary>
        public static string GetResource(Enum value)
        {
            // The field is looked up by the enum's name. An undefined or combined value has no
            // field of that name, so for example (ZendalixCommand)99 finds none and the method
            // returns "99".
            var description = value.GetType().GetField(value.ToString())?
                .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // When the field is null, the lifted comparison with 0 is false, so the code falls
            // back to ToString. It does the same when the field has no Description attribute.
            return description?.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)description[0]).Description : value.ToString();
        }

        /// <summary>
        /// Keys of the message-box texts in the language dictionaries.
        /// </summary>
        public static class WinMessgae
        {
            /// <summary>
            /// Each constant's value is the same as its name. The value is the key passed to
            /// GetResource(string), so renaming one breaks the lookup unless the dictionaries
            /// change too.
            /// </summary>
            public const string LangWMAccountBeoverdue = "LangWMAccountBeoverdue";
            public const string LangWMAllLinesInUse = "LangWMAllLinesInUse";
            public const string LangWMConfirmAllExitConference = "LangWMConfirmAllExitConference";
            public const string LangWMConfirmExitProgram = "LangWMConfirmExitProgram";
            public const string LangWMExitCurrentAccount = "LangWMExitCurrentAccount";
            public const string LangWMInLivePleaseExit = "LangWMInLivePleaseExit";
            public const string LangWMInMeeetingPleaseExit = "LangWMInMeeetingPleaseExit";
            public const string LangWMInMeetingConfirmExitCurrentWin = "LangWMInMeetingConfirmExitCurrentWin";
            public const string LangWMTitleEndConference = "LangWMTitleEndConference";
            public const string LangWMTitleExit = "LangWMTitleExit";
            public const string LangWMTitleLogout = "LangWMTitleLogout";
            public const string LangWMTitleUnableCall = "LangWMTitleUnableCall";
            public const string LangWMUnableToConference = "LangWMUnableToConference";
            public const string LangWMWrongPin2 = "LangWMWrongPin2";
            public const string LangWMtTitlePrompt = "LangWMtTitlePrompt";
        }

        /// <summary>
        /// Commands the clients of one meeting send each other; the number and the name travel
        /// together.
        /// </summary>
        public enum ZendalixCommand
        {
            /// <summary>
            /// Numbering starts at 1 and runs on by one, so NewIntermediary is 8. Inserting or
            /// reordering a member shifts the numbers of every member after it, and clients built
            /// on the older order would then read them differently.
            /// </summary>
            BlockSpeaker = 1,
            BlockSpeakerStateOK,
            UnBlockSpeaker,
            UnBlockSpeakerStateOK,
            RequestBlockSpeakerState,
            Lecture,
            Speaker,
            NewIntermediary
        }
        #endregion

        #region Client连接会议室所用的提示
        /// <summary>
        /// Vidyo连接会议室线路全部占用
        /// </summary>
        public const string EX_MESSAGE_ALL_LINES = "All Lines in use. Please try again later.";
        /// <summary>
        /// Vidyo连接会议室房间已满
        /// </summary>
        public const string EX_MESSAGE_ROOM_REACH_CAPACITY = "Room capacity has been reached";
        /// <summary>
        /// 提示所有的并发许可都被使用，稍后再试（连接会议室失败）
        /// </summary>
        public const string PROMPT_MESSAGE_ALL_LINES = "所有的并发许可都被使用，稍后再试！";
        /// <summary>
        /// Vidyo密码错误
        /// </summary> 
        public const string EX_MESSAGE_WRONG_PIN = "Wrong PIN";
        /// <summary>
        /// 提示密码错误，请重试（登录界面）
        /// </summary>
        public const string PROMPT_MESSAGE_WRONG_PIN = "密码错误，请重试";
        /// <summary>
        /// 提示会议室密码错误，入会失败（连接会议室界面）
        /// </summary>
        public const string PROMPT_MESSAGE_WRONG_PIN2 = "会议室密码错误，入会失败";

        /// <summary>
        /// 提示未能连接到服务器，请重试
        /// </summary>
        public const string PROMPT_MESSAGE_LINK_SERVER_ERROR = "未能连接到服务器，请重试";
        /// <summary>
        /// 提示暂时无法入会，请稍后重试！
        /// </summary>
        public const string PROMPT_MESSAGE_UNABLE_JOIN = "暂时无法入会，请稍后重试！";
        #endregion


        /// <summary>
        /// Five login feedback values in a static, mutable list. It is built along with the other
        /// static fields of this class.
        /// </summary>
        public static List<LoginFeedback> IsFeedBackItems = new List<LoginFeedback>
        {
            LoginFeedback.None,
            LoginFeedback.MessageLoading,
            LoginFeedback.ErrorVidyoNameOrPass,
            LoginFeedback.ErrorVidyoTimeOut,
            LoginFeedback.ErrorVidyoPortalAddress
        };
    }
}
