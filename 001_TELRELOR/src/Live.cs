using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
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

        private Timer liveTimer;

        /// <summary>
        /// true when the main board opens: takes the company's list from the LIVE_LIST_SITE setting
        /// now and every minute after, and puts it on the live preview; false at logout: stops and
        /// empties it.
        /// </summary>
        public void StartGetLiveList(bool start)
        {
            liveTimer?.Dispose();
            liveTimer = start ? new Timer(_ => ShowLiveList(LiveList.GetLiveList(ConfigurationManager.AppSettings["LIVE_LIST_SITE"], CoId)), null, 0, 1000 * 60) : null;
            if (!start)
                ShowLiveList(new GetLiveListRequest[0]);
        }

        private void ShowLiveList(GetLiveListRequest[] list)
        {
            LastWebUpdateTime = DateTime.Now;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (UserControlPreviewLive.ucPreviewLive != null)
                    UserControlPreviewLive.ucPreviewLive.LiveRequest = list;
            }));
        }
    }

    /// <summary>
    /// The live list of a company: site?coId=ID answers a JSON array of broadcasts.
    /// </summary>
    public static class LiveList
    {
        /// <summary>
        /// Empty when the site can't be reached or answers no list; the failure is only logged.
        /// </summary>
        public static GetLiveListRequest[] GetLiveList(string site, string coId)
        {
            try
            {
                using (var web = new WebClient { Encoding = Encoding.UTF8 })
                    return JsonConvert.DeserializeObject<GetLiveListRequest[]>(web.DownloadString(site + "?coId=" + Uri.EscapeDataString(coId)));
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("get live list error:", ex);
                return new GetLiveListRequest[0];
            }
        }
    }
}
