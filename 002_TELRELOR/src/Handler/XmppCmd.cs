/*
 * Plain data holders. XmppCmd objects are looked up by key in CommandHandler.xmppCmdDict, with
 * participantID compared against new joiners. Poll describes one screen, its participant count and
 * URIs, for RoomCommandHandler's layout commands.
 */
using System.Collections.Generic;

namespace TELRELOR.Handler
{
    public class XmppCmd
    {
        public string type { get; set; }
        public string participantID { get; set; }
        public string device { get; set; }
        public string layoutNumber { get; set; }
        public string lecture { get; set; }
        public List<Specify> list { get; set; }
        public string lecUpdate { get; set; }
    }

    public class Specify
    {
        public string index { get; set; }
        public List<string> participantID { get; set; }
        public string count { get; set; }
    }

    public class Poll
    {
        public string ScreenIndex { get; set; }
        /// <summary>
        /// Kept as a string and compared to "0" when screens are filtered.
        /// </summary>
        public string SreeenPartipantCount { get; set; }
        public List<string> ScreenPartipantsUri { get; set; }
    }
}
