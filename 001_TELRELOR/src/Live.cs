using System;
using System.Windows;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;
using TELRELOR.View.Live;

namespace TELRELOR
{
    /// <summary>
    /// Live broadcasts: the open player window, the brief panel, where preview images are kept,
    /// and the list on the main board's live preview.
    /// </summary>
    public class Live : ILive
    {
        /// <summary>
        /// The player window while one is open.
        /// </summary>
        public Window WinLive { get; set; }

        /// <summary>
        /// The brief panel shows until the user hides it; closing the player shows it again.
        /// </summary>
        public bool ShowLiveBrief { get; set; } = true;

        /// <summary>
        /// When the list was last taken; each broadcast's timestamp counts down from here.
        /// </summary>
        public DateTime LastWebUpdateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Downloaded preview images, in the temp folder made at start.
        /// </summary>
        public string PreviewImagePath => Constant.TEMP_PATH;

        /// <summary>
        /// The company whose broadcasts are listed; the live button stays hidden while it is empty.
        /// </summary>
        public string CoId { get; set; }

        /// <summary>
        /// true when the main board opens: puts the list on the live preview; false at logout:
        /// empties it. No address of the live list is named, so no list is fetched and it stays empty.
        /// </summary>
        public void StartGetLiveList(bool start)
        {
            LastWebUpdateTime = DateTime.Now;
            if (UserControlPreviewLive.ucPreviewLive != null)
                UserControlPreviewLive.ucPreviewLive.LiveRequest = new GetLiveListRequest[0];
        }
    }
}
