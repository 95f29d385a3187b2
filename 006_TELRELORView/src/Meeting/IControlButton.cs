namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 用于表示底部面板的控制按钮，用于集合和排序操作
    /// </summary>
    interface IControlButton
    {
        /// <summary>
        /// 按钮的背景图片
        /// </summary>
        string BackgroundImage
        {
            // Write-only members let the toolbar update any button through this interface without
            // knowing its concrete type.
            set;
        }
        /// <summary>
        /// 其实是设备状态功能的前置图片，它会被添加到按钮的堆栈中
        /// </summary>
        string ForegroundImage
        {
            set;
        }
        /// <summary>
        /// 值改变
        /// </summary>
        bool IsChanged
        {
            // Write-only: a button is told its value changed, and the interface offers no way to
            // read that state back.
            set;
        }

     


    }
    /// <summary>
    /// 控制按钮的类型
    /// </summary>
    public enum ContainerType { 
        /// <summary>
        /// 显示用户
        /// </summary>
        ShowUsers,
        /// <summary>
        /// 显示组聊天
        /// </summary>
        ShowGroupChat,
        /// <summary>
        /// 关闭摄像头
        /// </summary>
        MuteCamera,
        /// <summary>
        /// 关闭音响
        /// </summary>
        Speaker,
        /// <summary>
        /// 麦克风
        /// </summary>
        Microphone,
        /// <summary>
        /// 客户端共享
        /// </summary>
        LocalExeList,
        /// <summary>
        /// 服务器共享
        /// </summary>
        ServerExeList,
        /// <summary>
        /// 改变视频布局
        /// </summary>
        ChangeVideoLayout,
        /// <summary>
        /// 全屏
        /// </summary>
        FullScreen,
        /// <summary>
        /// 合并视频
        /// </summary>
        MuteDock,
        /// <summary>
        /// 配置
        /// </summary>
        Config
    }



}
