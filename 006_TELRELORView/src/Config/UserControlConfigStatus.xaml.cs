/*
 * Shows live conference status and builds a diagnostic zip on the desktop. A one-second
 * System.Timers.Timer ticks off the UI thread, so each tick marshals onto the dispatcher to
 * refresh the meeting name, router and received video bandwidth. The bandwidth is read by copying
 * an empty struct into unmanaged memory, sending it as a request and reading the filled struct
 * back. Setting StrucConfig stores the configuration that the ticks later read the router from,
 * and shows the user ID. The button handler zips the log folders on a background task and reports
 * the outcome in a label.
 */
using System;
using System.Threading.Tasks;

using static ServiceAccess.Vidyo32;
using System.Runtime.InteropServices;
using System.IO;
using static TELRELOR.Interface.IApp;
using TELRELOR.Tool;
using System.Windows.Threading;

namespace TELRELOR.View.Config
{
    /// <summary>
    /// UserControlConfigStatus.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlConfigStatus : Interface.BaseUserControl, IConfig
    {
        private System.Timers.Timer time = null;

        public UserControlConfigStatus()
        {
            InitializeComponent();

            // The timer starts at construction, so the first refresh happens about one second
            // after the control is created.
            time = new System.Timers.Timer();
            time.Interval = 1000;
            time.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
            time.Start();
        }


        #region 构建界面
        int size1;
        int size2;
        int size3;
        IntPtr ptrConfig1;
        IntPtr ptrConfig2;
        IntPtr ptrConfig3;

        uint error;

        private void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, and the labels belong to the UI thread, so
            // every update goes through Dispatcher.Invoke, which blocks the timer thread until it
            // finishes.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    // Outside a meeting, all three labels get the same placeholder text rather
                    // than keeping values from the last meeting.
                    if (!IResources.Conference.InMeeting)
                    {
                        labelmeetingname.Content = "无";
                        labelVidyoRouter.Content = "无";
                        labelActualRecvBwVideo.Content = "无";
                    }
                    else
                    {
                        labelmeetingname.Content = IResources.Conference.CurrentConferenceName;
                        // Reads from the configuration last assigned through StrucConfig.
                        labelVidyoRouter.Content = StrucConfig.GetVidyoRouter();

                        VidyoClientRequestBandwidthInfo vidInfo = new VidyoClientRequestBandwidthInfo();
                        VidyoClientRequestBandwidthInfo vidInfo2 = new VidyoClientRequestBandwidthInfo();
                        size3 = Marshal.SizeOf(vidInfo);
                        ptrConfig3 = Marshal.AllocCoTaskMem(size3);
                        // StructureToPtr copies the freshly constructed struct into the buffer, so
                        // the request receives a buffer with the struct's layout to fill.
                        Marshal.StructureToPtr(vidInfo, ptrConfig3, true);

                        // The request's return code is stored in error.
                        error = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_BANDWIDTH_INFO, ptrConfig3, size3);

                        // The buffer must be read back before FreeCoTaskMem on the next line,
                        // because the memory is released there.
                        vidInfo2 = (VidyoClientRequestBandwidthInfo)Marshal.PtrToStructure(ptrConfig3, typeof(VidyoClientRequestBandwidthInfo));
                        Marshal.FreeCoTaskMem(ptrConfig3);

                        // For example, an ActualRecvBwVideo of 512 is shown as "512 kbps".
                        labelActualRecvBwVideo.Content = vidInfo2.ActualRecvBwVideo.ToString() + " kbps";
                    }

                }));
        }

        public override void FillLanguageToObject(Interface.ILanguage Language)
        {
        }

        private VidyoClientRequestConfiguration vidConfig;

        public VidyoClientRequestConfiguration StrucConfig
        {
            get
            {
                return vidConfig;
            }
            set
            {
                // The setter also writes to a label, so it has to be called on the UI thread.
                vidConfig = value;

                labelusername.Content = value.GetUserID();
            }
        }
        #endregion

        private void borderButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            labelwaiting.Visibility = System.Windows.Visibility.Visible;
            labelwaiting.Content = "正在生成诊断报告，请稍等...";

            string logName = "诊断报告" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString() + ".zip";
            // Colons and slashes from the current short date and time are stripped, leaving only
            // characters that are valid in a file name.
            logName = logName.Replace(":", string.Empty);
            logName = logName.Replace("/", string.Empty);
            string vidyologPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + IResources.Language["ProductName"] + " Files\\telrelorLog\\";
            string targetPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + logName;
            string exceptionlog = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + IResources.Language["ProductName"] + " Files\\log";
            if (!Directory.Exists(exceptionlog))
                Directory.CreateDirectory(exceptionlog);

            Task.Factory.StartNew(new Action(() =>
                {
                    System.Threading.Thread.Sleep(2000);
                    bool succeeded = true;

                    try
                    {
                        // The log folder is zipped into apilog.zip inside the exception folder
                        // first, then the whole exception folder is zipped to the desktop, so the
                        // report contains both.
                        ZipHelper.CreateZipFromUsingFile(vidyologPath, exceptionlog + "\\apilog.zip");

                        ZipClass zc = new ZipClass();
                        zc.ZipFileFromDirectory(exceptionlog, targetPath, 5);
                    }
                    catch { succeeded = false; }

                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            labelwaiting.Content = succeeded ? "已在桌面生成诊断报告，请查收！" : "生成诊断报告失败！";
                        }));
                }));

        }
    }
}
