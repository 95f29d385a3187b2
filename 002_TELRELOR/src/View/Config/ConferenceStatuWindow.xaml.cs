/*
 * Shows a live statistics window for the running conference, one instance at a time, and lets the
 * user cap send and receive video bandwidth. The send and receive combo boxes are filled in the
 * constructor and write a new cap through ClientApiHandler whenever the selection changes. On
 * Loaded the window enables statistics, then a one-second timer polls CPU, bandwidth, rate shaper,
 * video and per-participant figures and hands them to the UI thread as data contexts. Closing
 * stops the timer, disables statistics and clears the static instance, so the next Instance() call
 * builds a fresh window. Two value converters format a Rect and three frame rates for display.
 */
using static ServiceAccess.Vidyo32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Timers;
using TELRELOR.Model;

namespace TELRELOR.View.Config
{
    public partial class ConferenceStatuWindow : Window
    {
        #region 字段
        /// <summary>
        /// Guards creation in Instance() and the Show/Close wrappers against the static instance
        /// changing underneath them.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// System.Timers.Timer, so Elapsed runs on a thread-pool thread, not the UI thread; created
        /// in Loaded and disposed in Closed.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// The single live window; set by Instance() and reset to null only in the Closed handler.
        /// </summary>
        private static ConferenceStatuWindow instance = null;
        /// <summary>
        /// 是否已存在
        /// </summary>
        public static bool existSingle {
            // True from the first Instance() call until the window has closed.
            get { return instance != null; }
        }
        #endregion
        /// <summary>
        /// One combo box entry: Bandwidth is the value written back as the cap and Introduction is
        /// the text shown.
        /// </summary>
        public class VideoBand
        {
            public int Bandwidth { get; set; }
            public string Introduction { get; set; }
        }
        /// <summary>
        /// 绑定视频带宽
        /// </summary>
        private void VideoComboBoxBind()
        {
            // Send choices; Auto is the first entry, so it is also the fallback selection below.
            List<VideoBand> listVideo = new List<VideoBand>();
            listVideo.Add(new VideoBand { Bandwidth = 10240, Introduction = "Auto" });
            listVideo.Add(new VideoBand { Bandwidth = 2048, Introduction = "2Mbps" });
            listVideo.Add(new VideoBand { Bandwidth = 1024, Introduction = "1Mbps" });
            listVideo.Add(new VideoBand { Bandwidth = 600, Introduction = "600Kbps" });
            listVideo.Add(new VideoBand { Bandwidth = 400, Introduction = "400Kbps" });
            listVideo.Add(new VideoBand { Bandwidth = 200, Introduction = "200Kbps" });
            listVideo.Add(new VideoBand { Bandwidth = 100, Introduction = "100Kbps" });
            listVideo.Add(new VideoBand { Bandwidth = 10, Introduction = "Min" });
            cbVideoSend.ItemsSource = listVideo;
            cbVideoSend.DisplayMemberPath = "Introduction";
            cbVideoSend.SelectedValuePath = "Bandwidth";
            Int32 maxSendMax;
            TELRELOR.Handler.ClientApiHandler.RequestGetSendMaxKbps(out maxSendMax);
            // Picks the entry matching the current send cap, or index 0 (Auto) if none matches;
            // e.g. 600 gives index 3, while 300 has no send entry and gives 0.
            int sendSelectedIndex = listVideo.Exists(x => x.Bandwidth == maxSendMax) ? listVideo.FindIndex(x => x.Bandwidth == maxSendMax) : 0;
            cbVideoSend.SelectedIndex = sendSelectedIndex;

            // The receive list differs from the send list: it has 300 but no 400, 200 or 100, so a
            // receive cap of 400 falls back to Auto.
            List<VideoBand> listVideo2 = new List<VideoBand>();
            listVideo2.Add(new VideoBand { Bandwidth = 10240, Introduction = "Auto" });
            listVideo2.Add(new VideoBand { Bandwidth = 2048, Introduction = "2Mbps" });
            listVideo2.Add(new VideoBand { Bandwidth = 1024, Introduction = "1Mbps" });
            listVideo2.Add(new VideoBand { Bandwidth = 600, Introduction = "600Kbps" });
            listVideo2.Add(new VideoBand { Bandwidth = 300, Introduction = "300Kbps" });
            listVideo2.Add(new VideoBand { Bandwidth = 10, Introduction = "Min" });
            cbVideoReceive.ItemsSource = listVideo2;
            cbVideoReceive.DisplayMemberPath = "Introduction";
            cbVideoReceive.SelectedValuePath = "Bandwidth";
            int maxRecvMax;
            TELRELOR.Handler.ClientApiHandler.RequestGetRecvMaxKbps(out maxRecvMax);
            int recvSelectedIndex = listVideo2.Exists(x => x.Bandwidth == maxRecvMax) ? listVideo2.FindIndex(x => x.Bandwidth == maxRecvMax) : 0;
            cbVideoReceive.SelectedIndex = recvSelectedIndex;
            // Handlers are attached only after the initial selections are set, so showing the
            // current caps does not write them straight back.
            cbVideoSend.SelectionChanged += CbVideoSend_SelectionChanged;
            cbVideoReceive.SelectionChanged += CbVideoReceive_SelectionChanged;
        }

        private void CbVideoReceive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is the Bandwidth of the chosen entry, per SelectedValuePath; "1Mbps"
            // sends 1024.
            TELRELOR.Handler.ClientApiHandler.RequestSetRecvMaxKbps(Convert.ToInt32(cbVideoReceive.SelectedValue.ToString()));
        }

        private void CbVideoSend_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TELRELOR.Handler.ClientApiHandler.RequestSetSendMaxKbps(Convert.ToInt32(cbVideoSend.SelectedValue.ToString()));
        }

        /// <summary>
        /// The combo boxes are bound here, before Loaded, while the statistics polling starts only
        /// in Loaded.
        /// </summary>
        public ConferenceStatuWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ConferenceStatuWindow_Loaded);
            this.Closed += ConferenceStatuWindow_Closed;
            VideoComboBoxBind();
        }

        private void ConferenceStatuWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window handle exists by Loaded, so the hook can be attached here; a failure
                // is only logged and polling still starts.
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                HwndSource hs = HwndSource.FromHwnd(hwnd);
                hs.AddHook(new HwndSourceHook(TELRELOR.BLL.HwndSourceHandler.WndProc));
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("window load add hook ", ex);
            }
            // Statistics are enabled before the first poll and disabled again in the Closed
            // handler.
            TELRELOR.Handler.ClientApiHandler.RequestStatisticsEnable();
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            // Runs one poll at once on the UI thread so the figures appear without waiting the
            // first second.
            Timer_Elapsed(null, null);
        }

        /// <summary>
        /// Collects every figure on the calling thread, then posts one UI update; any exception is
        /// logged and the timer keeps firing.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                uint cpu;
                TELRELOR.Handler.ClientApiHandler.RequestGetCurrentCpu(out cpu);
                VidyoClientRequestBandwidthInfo info;
                TELRELOR.Handler.ClientApiHandler.RequestGetBandwidthInfo(out info);
                Bandwidth bandWidth = this.ToBandwidth(info);
                VidyoClientRequestRateShaperInfo rateShapInIn;
                TELRELOR.Handler.ClientApiHandler.RequestGetRateShaperInfo(out rateShapInIn);
                RateShaper rateShapInfo = this.ToRateShaper(rateShapInIn);
                VidyoRect encodeResolution;
                TELRELOR.Handler.ClientApiHandler.RequestGetVideoEncodeResolution(out encodeResolution);
                VidyoClientRequestFrameRateInfo frameRateInfo;
                TELRELOR.Handler.ClientApiHandler.RequestGetVideoFrameRateInfo(out frameRateInfo);
                VidyoClientRequestMediaInfo mediaInfo;
                TELRELOR.Handler.ClientApiHandler.RequestGetMediaInfo(out mediaInfo);
                VideoStats videoStats = this.ToVideoStats(frameRateInfo, mediaInfo, encodeResolution);
                List<ParticipantStatistics> participantStats = GetParticipantStatistics();

                // WPF controls may only be touched from their own thread, so the assignments are
                // queued on the Dispatcher instead of made from the timer thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.gBandwidth.DataContext = bandWidth;
                    this.gRateShaper.DataContext = rateShapInfo;
                    this.dgParticipantsList.ItemsSource = participantStats;
                    this.gVideoStats.DataContext = videoStats;
                    this.myGauge.CurrentValue = cpu;
                }));

            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("conference statu window", ex);
            }
        }

        /// <summary>
        /// Stops and disposes the timer, disables statistics and clears instance so a closed window
        /// is never handed out again.
        /// </summary>
        private void ConferenceStatuWindow_Closed(object sender, EventArgs e)
        {
            if (timer!=null)
            {
                timer.Stop();
            }
            if (timer != null)
            {
                timer.Dispose();
            }
            TELRELOR.Handler.ClientApiHandler.RequestStatisticsDisable();
            instance = null;
        }
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once a window exists, the inner
        /// one stops two threads both creating one.
        /// </summary>
        public static ConferenceStatuWindow Instance()
        {
            if (instance == null)
            {
                lock (lockObj)
                {
                    if (instance == null)
                        instance = new ConferenceStatuWindow();
                }
            }
            return instance;
        }
        /// <summary>
        /// Hides Window.Close with new, so only calls made through this type take the lock and
        /// check; a call through a Window reference goes straight to the base.
        /// </summary>
        public new void Close()
        {
            lock (lockObj)
            {
                if (instance != null)
                {
                    base.Close();
                }
            }
        }
        /// <summary>
        /// Does nothing once instance has been cleared by Closed, since a closed WPF window cannot
        /// be shown again.
        /// </summary>
        public new void Show()
        {
            lock (lockObj)
            {
                if (instance != null)
                {
                    base.Show();
                }
            }
        }
        /// <summary>
        /// Copies one participant's figures into the model; the resolution's xPos/yPos become the
        /// Rect's X/Y.
        /// </summary>
        private Func<VidyoClientRequestParticipantStatisticsAt, ParticipantStatistics> ToParticipantStatistics = x =>
        new TELRELOR.Model.ParticipantStatistics
        {
            Uri = x.statistics.Geturi(),
            Name = x.statistics.Getname(),
            VideoResolution = new Rect
            {
                Height = x.statistics.videoResolution.height,
                Width = x.statistics.videoResolution.width,
                X = x.statistics.videoResolution.xPos,
                Y = x.statistics.videoResolution.yPos
            },
            Firs = x.statistics.firs,
            Nacks = x.statistics.nacks,
            VideoKBitsPerSecRecv = x.statistics.videoKBitsPerSecRecv,
            AudioKBitsPerSecRecv = x.statistics.audioKBitsPerSecRecv,
            VideoDecodedFrameRate = x.statistics.videoDecodedFrameRate,
            VideoDisplayedFrameRate = x.statistics.videoDisplayedFrameRate,
            VideoFrameRate = x.statistics.videoFrameRate
        };
        /// <summary>
        /// Reads the participant count, then fetches each by index; a count of zero returns an
        /// empty list.
        /// </summary>
        private List<TELRELOR.Model.ParticipantStatistics> GetParticipantStatistics()
        {
            List<TELRELOR.Model.ParticipantStatistics> participantStats = new List<TELRELOR.Model.ParticipantStatistics>();
            UInt32 participantCount;
            TELRELOR.Handler.ClientApiHandler.RequestGetNumParticipants(out participantCount);
            for (UInt32 i = 0; i < participantCount; ++i)
            {
                VidyoClientRequestParticipantStatisticsAt info;
                TELRELOR.Handler.ClientApiHandler.RequestGetParticipantStatisticsAt(out info, (int)i);
                TELRELOR.Model.ParticipantStatistics ss = this.ToParticipantStatistics(info);
                participantStats.Add(ss);
            }
            return participantStats;
        }

        /// <summary>
        /// Copies the actual and available send and receive bandwidths, per application, audio,
        /// video and max, into the model.
        /// </summary>
        private Func<VidyoClientRequestBandwidthInfo, Bandwidth> ToBandwidth = x =>
        new TELRELOR.Model.Bandwidth
        {
            ActualRecvBwApplication = x.ActualRecvBwApplication,
            ActualRecvBwAudio = x.ActualRecvBwAudio,
            ActualRecvBwMax = x.ActualRecvBwMax,
            ActualRecvBwVideo = x.ActualRecvBwVideo,
            ActualSendBwApplication = x.ActualSendBwApplication,
            ActualSendBwAudio = x.ActualSendBwAudio,
            ActualSendBwMax = x.ActualSendBwMax,
            ActualSendBwVideo = x.ActualSendBwVideo,
            AvailRecvBwApplication = x.AvailRecvBwApplication,
            AvailRecvBwAudio = x.AvailRecvBwAudio,
            AvailRecvBwMax = x.AvailRecvBwMax,
            AvailRecvBwVideo = x.AvailRecvBwVideo,
            AvailSendBwApplication = x.AvailSendBwApplication,
            AvailSendBwAudio = x.AvailSendBwAudio,
            AvailSendBwMax = x.AvailSendBwMax,
            AvailSendBwVideo = x.AvailSendBwVideo
        };

        /// <summary>
        /// Copies the rate shaper's delay, dropped, frame and packet counters into the model, field
        /// names as they stand.
        /// </summary>
        private Func<VidyoClientRequestRateShaperInfo, RateShaper> ToRateShaper = x =>
        new TELRELOR.Model.RateShaper
        {
            delayAppPriorityNormal = x.delayAppPriorityNormal,
            delayAppPriorityRetransmit = x.delayAppPriorityRetransmit,
            delayVideoPriorutyRetransmit = x.delayVideoPriorutyRetransmit,
            delayVideoPriorytyNormal = x.delayVideoPriorytyNormal,
            numDroppedAppPriorityNormal = x.numDroppedAppPriorityNormal,
            numDroppedAppPriorityRetransmit = x.numDroppedAppPriorityRetransmit,
            numDroppedVideoPriorutyRetransmit = x.numDroppedVideoPriorutyRetransmit,
            numDroppedVideoPriorytyNormal = x.numDroppedVideoPriorytyNormal,
            numFramesAppPriorityNormal = x.numFramesAppPriorityNormal,
            numFramesAppPriorityRetransmit = x.numFramesAppPriorityRetransmit,
            numFramesVideoPriorutyRetransmit = x.numFramesVideoPriorutyRetransmit,
            numFramesVideoPriorytyNormal = x.numFramesVideoPriorytyNormal,
            numPacketsAppPriorityNormal = x.numPacketsAppPriorityNormal,
            numPacketsAppPriorityRetransmit = x.numPacketsAppPriorityRetransmit,
            numPacketsVideoPriorutyRetransmit = x.numPacketsVideoPriorutyRetransmit,
            numPacketsVideoPriorytyNormal = x.numPacketsVideoPriorytyNormal
        };


        /// <summary>
        /// Merges three separate queries into one VideoStats: encode resolution, frame rates and
        /// media counters.
        /// </summary>
        private Func<VidyoClientRequestFrameRateInfo, VidyoClientRequestMediaInfo, VidyoRect, VideoStats> ToVideoStats = (r, m, rt) =>
        new VideoStats
        {
            VideoResolution = new Rect
            {
                Height = rt.height,
                Width = rt.width,
                X = rt.xPos,
                Y = rt.yPos
            },
            CaptureFrameRate = r.captureFrameRate,
            EncodeFrameRate = r.encodeFrameRate,
            SendFrameRate = r.sendFrameRate,
            NumIFrames = m.numIFrames,
            MediaRTT = m.mediaRTT,
            NumFirs = m.numFirs,
            NumNacks = m.numNacks
        };
    }
    /// <summary>
    /// wpf行尾高宽格式转换
    /// </summary>    
    [ValueConversion(typeof(System.Windows.Rect), typeof(string))]
    public class RectStringFormatConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Shows only the size, e.g. a Rect of 1280 by 720 becomes "1280 x 720"; a null value shows
        /// as an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            System.Windows.Rect rect = (System.Windows.Rect)value;
            return string.Format("{0} x {1}", rect.Width, rect.Height);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }

    /// <summary>
    /// 帧率格式转换
    /// </summary>
    [ValueConversion(typeof(int[]), typeof(string))]
    public class FPSFormatConverter : IMultiValueConverter
    {
        /// <summary>
        /// Joins the first three bound values with slashes, e.g. 30, 25 and 24 give "30/25/24"; the
        /// binding must supply at least three values.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null)
            {
                return string.Empty;
            }

            string firstV = values[0].ToString();
            string secondV = values[1].ToString();
            string thirdtV = values[2].ToString();

            return string.Format("{0}/{1}/{2}", firstV, secondV, thirdtV);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }
    }
}
