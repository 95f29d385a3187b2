/*
 * Builds the meeting toolbar once and places it along the bottom of the meeting area each time it
 * is shown. WindowControlBoardShow reuses the single board and sets its fade timings before
 * showing it, and MeetingClose drops the shared reference before closing, so the next show builds
 * a fresh board.
 */
using System.Windows;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 会议室工具条：浮在会议视频区域底部，显示后按给定时间淡出
    /// </summary>
    public partial class WindowControlBoard : BaseDisappearWindow
    {
        private static WindowControlBoard board;

        private WindowControlBoard()
        {
            InitializeComponent();
            const string skin = "pack://Siteoforigin:,,,/Skin/YSPimage/conference/";
            string[] images = { "hys00", "hys00", "hys06", "hys04", "hys05", "hys07", "hys08", "hys09", "hys10", "hys11", "hys12", "hys13" };
            ContainerType[] types = { ContainerType.ShowUsers, ContainerType.ShowGroupChat, ContainerType.MuteCamera, ContainerType.Speaker,
                ContainerType.Microphone, ContainerType.LocalExeList, ContainerType.ServerExeList, ContainerType.ChangeVideoLayout,
                ContainerType.MuteDock, ContainerType.FullScreen, ContainerType.Config, ContainerType.MeetingClose };
            // The two arrays line up by index with the panel's children, so the panel must hold at
            // least twelve control buttons in this order; for MuteCamera the foreground is
            // hys06on.png and the background is hys06.png.
            for (int i = 0; i < types.Length; i++)
            {
                var button = (UserControlControlButton)stackPanelButtons.Children[i];
                button.ConType = types[i];
                button.ForegroundImage = skin + images[i] + "on.png";
                button.BackgroundImage = skin + images[i] + ".png";
                if (types[i] == ContainerType.Speaker || types[i] == ContainerType.Microphone) button.IsShowImage = true;
            }
        }

        /// <summary>
        /// Places the board along the bottom of the meeting area (screen units) and shows it: fades in
        /// over showTimeSpan, stays hideDelayTimeSpan, fades out over hideTimeSpan (seconds).
        /// </summary>
        public static void WindowControlBoardShow(Rect area, double showTimeSpan, double hideDelayTimeSpan, double hideTimeSpan)
        {
            if (board == null) board = new WindowControlBoard();
            board.Left = area.Left;
            board.Width = area.Width;
            // With an area whose bottom is 900 and a board 60 high, the board's top lands at 840.
            board.Top = area.Bottom - board.Height;
            board.showTimeSpan = showTimeSpan;
            board.hideDelayTimeSpan = hideDelayTimeSpan;
            board.hideTimeSpan = hideTimeSpan;
            board.Show();
            board.NeedKeepShowing = false;
        }

        /// <summary>
        /// Leaving the meeting closes the board with its window.
        /// </summary>
        public void MeetingClose(object param)
        {
            board = null;
            Close();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }
    }
}
