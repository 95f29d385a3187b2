/*
 * User sign-in states and login outcome codes, each with alias names that share the same numbers,
 * so a value compares equal under either name.
 */
namespace TELRELOR
{
    public enum UserState
    {
        None = 0,
        Login = 1,
        /// <summary>
        /// Signed out by the engine while logged in; the login window comes back.
        /// </summary>
        Loginning = 2,
        /// <summary>
        /// Signing in again with a changed password, and its failure.
        /// </summary>
        lsOnlineing = 3,
        lsLoginServerError = 4,

        // Other names for the same states.
        LoginSuccess = Login,
        /// <summary>
        /// onLine, StateOnline and LoginSuccess are all 1, the same as Login.
        /// </summary>
        onLine = Login,
        StateOnline = Login,
        Offline = None,
        /// <summary>
        /// Offline, StateOffline and Leave are all 0, the same as None.
        /// </summary>
        StateOffline = None,
        Leave = None,
    }

    public enum LoginFeedback
    {
        /// <summary>
        /// The Description attributes hold the message text for each outcome, and None, ServerReady
        /// and VidyoSuccess have empty text.
        /// </summary>
        [System.ComponentModel.Description("")]
        None = 0,

        [System.ComponentModel.Description("请完整填写所有信息")]
        ErrorTextFormat,

        [System.ComponentModel.Description("连接超时，登录已取消！")]
        ErrorBeInterrupt,

        [System.ComponentModel.Description("网络或地址无效，请检查并重试")]
        ErrorWrongServerAddress,

        [System.ComponentModel.Description("连接服务器失败，请检查网络！")]
        ErrorServerLink,

        [System.ComponentModel.Description("登录账号已过期！")]
        ErrorServerValid,

        [System.ComponentModel.Description("正在登录，请稍候...")]
        MessageLoading,

        [System.ComponentModel.Description("登录失败：用户名或密码错误！")]
        ErrorVidyoNameOrPass,

        [System.ComponentModel.Description("服务器连接失败，请联系管理员！")]
        ErrorVidyoPortalAddress,

        [System.ComponentModel.Description("资源加载中....")]
        MessageVidyoFinishAndWait,

        [System.ComponentModel.Description("资源未能成功加载，请重新登录！")]
        ErrorVidyoTimeOut,

        [System.ComponentModel.Description("有一个程序正在运行！")]
        ErrorVidyoResourceGrab,

        [System.ComponentModel.Description("")]
        ServerReady,

        [System.ComponentModel.Description("")]
        VidyoSuccess,

        // The login window's names for the same results.
        NONE = None,
        /// <summary>
        /// Values count up from None = 0 in declared order, so MessageLoading, and with it DOING,
        /// is 6, and VidyoSuccess, aliased SUCCESS, is 13.
        /// </summary>
        DOING = MessageLoading,
        NULL_ERROR = ErrorTextFormat,
        CANCEL = ErrorBeInterrupt,
        SERVER_NULL_ERROR = ErrorWrongServerAddress,
        CONNECT_ERROR = ErrorServerLink,
        /// <summary>
        /// ErrorServerValid and ErrorVidyoResourceGrab have no alias.
        /// </summary>
        FAILD = ErrorVidyoNameOrPass,
        SERVICE_ERROR = ErrorVidyoPortalAddress,
        Resourceloader = MessageVidyoFinishAndWait,
        Resourceerror = ErrorVidyoTimeOut,
        Resourcesuccess = ServerReady,
        SUCCESS = VidyoSuccess
    }
}
