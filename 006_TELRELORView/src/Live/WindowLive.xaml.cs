/*
 * Live playback window, kept as at most one instance in a static field and mirrored to
 * IApp.IResources.Live.WinLive. ShowWindowLive opens it, replaces it for a different stream or
 * refreshes it for the same one, and closing clears both references. On load it removes the
 * border, registers the control board and calls WinAPI.SetThreadExecutionState. The embedded VLC
 * player loads its native library from a folder next to the entry assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Vlc.DotNet.Forms;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;
using TELRELOR.Tool;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Live
{
    /// <summary>
    /// WindowLive.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLive : BaseResizeWindow
    {

        private static WindowLive winLive;

        #region Property

        public static void ShowWindowLive(GetLiveListRequest req)
        {
            if (winLive == null)
            {
                winLive = new WindowLive(req);
                IApp.IResources.Live.WinLive = winLive;
                winLive.Show();
                return;
            }

            // Close runs WindowLive_Closed, which nulls winLive and the shared reference; both are
            // reassigned after it, so the new window is the one kept.
            if (winLive.LiveReq.liveId != req.liveId)
            {
                winLive.Close();

                winLive = new WindowLive(req);
                IApp.IResources.Live.WinLive = winLive;
                winLive.Show();
                return;
            }
            // Same stream: only the text and title are refreshed, and the window stays open.
            winLive.LiveReq = req;
        }

        public static void CloseWindowLive()
        {
            if (winLive != null)
            {
                winLive.Close();
                winLive = null;
            }
        }

        private bool fullScreen = false;
        public bool FullScreen
        {
            get { return fullScreen; }
            set
            {
                IsFullScreen = value;
                fullScreen = value;
                if (value)
                {
                    ucTitle.Visibility = Visibility.Collapsed;
                    borderAll.Margin = new Thickness(0);
                    // A window that is already maximized is first set to Normal, so the following
                    // Maximized is a real state change once the title bar and margin are gone.
                    if (WindowState == System.Windows.WindowState.Maximized)
                        WindowState = System.Windows.WindowState.Normal;

                    WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    ucTitle.Visibility = Visibility.Visible;
                    borderAll.Margin = new Thickness(7, 0, 7, 7);
                    // Leaving full screen always restores to Normal, even if the window was
                    // maximized before.
                    WindowState = System.Windows.WindowState.Normal;

                }
            }
        }

        private GetLiveListRequest liveReq;
        public GetLiveListRequest LiveReq
        {
            get { return liveReq; }
            set
            {
                liveReq = value;
                // A null or empty remark shows a placeholder text.
                if (string.IsNullOrEmpty(value.liveRemark)) textBlock.Text = "   暂无简介";
                else textBlock.Text = value.liveRemark;
                // The window title and the custom title bar get the same name.
                ucTitle.Title = Title = value.liveName;
            }
        }
        #endregion

        #region Init

        public WindowLive(GetLiveListRequest req)
        {
            InitializeComponent();
            LiveReq = req;
            Loaded+=new RoutedEventHandler(WindowLive_Loaded);
            Closed+=new EventHandler(WindowLive_Closed);
        }

        private void WindowLive_Closed(object sender, EventArgs e)
        {
            // Clears the shared references so the next ShowWindowLive builds a new window, and
            // sets ShowLiveBrief back to true.
            WinAPI.SetThreadExecutionState(0x80000000u);
            winLive = null;
            IApp.IResources.Live.WinLive = null;
            IApp.IResources.Live.ShowLiveBrief = true;
        }

        private void WindowLive_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void Init()
        {
            // The handle exists only once the window has a source, which is why this runs from
            // Loaded.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            WinAPI.SetWindowNoBorder(hwnd);
            WindowLiveControlBoard.ShowAndRegeditControlBoard(this);

            ucTitle.Title = Title = liveReq.liveName;
            uint xo = WinAPI.SetThreadExecutionState(0x80000003u);
        }

        private void LoadLiveInformation()
        {

        }

        private void vlcControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The directory handler is attached before EndInit, which is where the player asks for
            // its library folder.
            vlcControl.MediaPlayer.VlcLibDirectoryNeeded+=new EventHandler<VlcLibDirectoryNeededEventArgs>(MediaPlayer_VlcLibDirectoryNeeded);
            vlcControl.MediaPlayer.EndInit();
        }

        private void MediaPlayer_VlcLibDirectoryNeeded(object sender, VlcLibDirectoryNeededEventArgs e)
        {
            var currentAssembly = Assembly.GetEntryAssembly();
            var currentDirectory = new FileInfo(currentAssembly.Location).DirectoryName;
            // Without a directory name the event is left unset.
            if (currentDirectory == null)
                return;
            e.VlcLibDirectory = new DirectoryInfo(System.IO.Path.Combine(currentDirectory, "LibVLC\\x86\\"));
        }
        #endregion

        public void ShowVideoBrief(bool show)
        {
            borderLeft.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

        }
    }
}
