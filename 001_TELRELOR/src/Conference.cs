using ServiceAccess.VidyoPortalUser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using TELRELOR.Interface;
using TELRELOR.Model;

namespace TELRELOR
{
    /// <summary>
    /// Holds the state of the current meeting. Only IsMyConference, ListParticipants and
    /// ConferenceEnd raise PropertyChanged; the other properties change without notifying bindings.
    /// </summary>
    public class Conference : IConference, INotifyPropertyChanged
    {
        private String currentConferenceID = String.Empty;
        private String currentConferenceName = String.Empty;
        private String conferencePIN = String.Empty;
        private String conferenceOwnerDisplayName = String.Empty;
        private bool inMeeting = false;
        private bool muteVideo = false;
        private bool muteAudio = false;
        private bool muteVideoByServer = false;
        private bool muteAudioByserver = false;
        private bool isMyConference = false;
        private bool shownGroupChat = false;
        private DateTime conferenceStartTime;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// privatechat winlist
        /// </summary>
        public Dictionary<string, Window> privateChatWinList = new Dictionary<string, Window>();
        /// <summary>
        /// participant Private channel note list
        /// </summary>
        private Dictionary<string, object> chatNotesList = new Dictionary<string, object>();
        /// <summary>
        /// vidyo screen panel control handle
        /// </summary>
        private System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
        private IntPtr panelhandle;

        public Conference()
        {
            panelhandle = panel.Handle;
        }
        /// <summary>
        /// current conference participants
        /// </summary>
        private Dictionary<string, IParticipant> dicParticipants = new Dictionary<string, IParticipant>();
        /// <summary>
        /// startup url parameters
        /// </summary>
        public Dictionary<string, string> DicUrlParams { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// member list
        /// </summary>
        private List<ConferenceParticipant> listParticipants = new List<ConferenceParticipant>();
        /// <summary>
        /// conference has ended
        /// </summary>
        private bool conferenceEnd = true;

        /// <summary>
        /// is in meeting
        /// </summary>
        public bool InMeeting
        {
            get
            {
                return inMeeting;
            }
            set
            {
                // Leaving a meeting clears its ID, name, PIN, owner, host flag, group-chat flag,
                // all four mute flags and the lecture and speaker-block state, so the next meeting starts from defaults.
                // IsMyConference is reset after CurrentConferenceID, so false is the final value
                // whatever the ID setter did.
                if (value == false)
                {
                    this.CurrentConferenceID = String.Empty;
                    this.CurrentConferenceName = String.Empty;
                    this.ConferencePIN = string.Empty;
                    this.ConferenceOwnerDisplayName = string.Empty;
                    this.IsMyConference = false;
                    this.ShownGroupChat = false;
                    this.muteAudio = false;
                    this.MuteVideo = false;
                    this.muteAudioByserver = false;
                    this.muteVideoByServer = false;
                    this.IsLectureMode = false;
                    this.PresenteParticipantID = string.Empty;
                    this.BlockSpeakerAll = false;
                }
                this.inMeeting = value;
                // CanLinkConference is always the inverse of InMeeting. It is skipped while
                // Main.main has not been created yet.
                if (Main.main != null)
                {
                    Main.main.mainViewModel.CanLinkConference = !value;
                }
            }
        }


        /// <summary>
        /// Set to true when the program is started with a link argument.
        /// </summary>
        public bool IsGuest { get; set; } = false;

        /// <summary>
        /// client mute video
        /// </summary>
        public bool MuteVideo
        {
            get
            {
                return muteVideo;
            }
            set
            {
                muteVideo = value;
            }
        }

        /// <summary>
        /// client mute audio
        /// </summary>
        public bool MuteAudio
        {
            get
            {
                return muteAudio;
            }
            set
            {
                muteAudio = value;
            }
        }

        /// <summary>
        /// server mute video
        /// </summary>
        public bool MuteVideoByServer
        {
            get
            {
                return muteVideoByServer;
            }
            set
            {
                muteVideoByServer = value;
            }
        }

        /// <summary>
        /// server mute audio
        /// </summary>
        public bool MuteAudioByServer
        {
            get
            {
                return muteAudioByserver;
            }
            set
            {
                muteAudioByserver = value;
            }
        }

        /// <summary>
        /// Current conference name
        /// </summary>
        public String CurrentConferenceName
        {
            get
            {
                return this.currentConferenceName;
            }
            set
            {
                this.currentConferenceName = value;
            }
        }

        /// <summary>
        /// Current conference ID
        /// </summary>
        public String CurrentConferenceID
        {
            get
            {
                return this.currentConferenceID;
            }
            set
            {
                // This setter only ever sets IsMyConference to true, never to false. Switching to
                // a meeting that is not one of the user's rooms keeps an earlier true until
                // InMeeting is set to false.
                this.currentConferenceID = value;
                // With no user, or when MyRooms is not an Entity array, the ID is stored and the
                // host flag is left unchanged.
                if (IApp.IResources.User == null) return;
                if (IApp.IResources.User.MyRooms is Entity[] myRooms)
                {
                    foreach (var item in myRooms)
                    {
                        if (value == item.entityID)
                        {
                            this.IsMyConference = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conference PIN
        /// </summary>
        public String ConferencePIN
        {
            get
            {
                return conferencePIN;
            }
            set
            {
                conferencePIN = value;
            }
        }

        /// <summary>
        /// Current conference owner name
        /// </summary>
        public String ConferenceOwnerDisplayName
        {
            get
            {
                return conferenceOwnerDisplayName;
            }
            set
            {
                conferenceOwnerDisplayName = value;
            }
        }

        /// <summary>
        /// current user is host
        /// </summary>
        public bool IsMyConference
        {
            get
            {
                return isMyConference;
            }
            set
            {
                isMyConference = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsMyConference"));
            }
        }

        /// <summary>
        /// Current conference start time
        /// </summary>
        public DateTime ConferenceStartTime
        {
            get
            {
                return conferenceStartTime;
            }
            set
            {
                conferenceStartTime = value;
            }
        }

        /// <summary>
        /// Already displayed chat window
        /// </summary>
        public bool ShownGroupChat
        {
            get
            {
                return shownGroupChat;
            }
            set
            {
                shownGroupChat = value;
            }
        }

        /// <summary>
        /// private window list
        /// </summary>
        public Dictionary<string, Window> PrivateChatWinList
        {
            get { return privateChatWinList; }
        }

        /// <summary>
        /// chat note list
        /// </summary>
        public Dictionary<string, object> ChatNotesList
        {
            get { return chatNotesList; }
        }

        /// <summary>
        /// panel control handle
        /// </summary>
        public IntPtr PanelHandle
        { get { return panelhandle; } }

        /// <summary>
        /// Current conference participants
        /// </summary>
        public Dictionary<string, IParticipant> DicParticipants
        {
            get
            {
                return dicParticipants;
            }
            set
            {
                #region 线程安全
                /*
                 * **********对象释放问题************
                 * 如直接对象替换：
                 * DicParticipants = value;
                 * 会导致WPF listview.Items.SortDescriptions.Clear()
                 * 抛出此对象已释放异常
                 * ********************************
                 */
                Dictionary<string, IParticipant> dicNew = new Dictionary<string, IParticipant>();
                // Existing entries whose keys are still present keep their old IParticipant
                // instance, so state held on it, such as PrivateChatRecived, survives. For
                // example, old {a, b} and new {b, c} give {b (old object), c (new object)}. A null
                // value throws here.
                foreach (var item in dicParticipants)
                {
                    if (!value.ContainsKey(item.Key))
                        continue;
                    dicNew.Add(item.Key, item.Value);
                }
                // Keys that are only in the incoming dictionary are added with the incoming
                // object.
                foreach (var item in value)
                {
                    if (!dicNew.ContainsKey(item.Key))
                        dicNew.Add(item.Key, item.Value);
                }
                dicParticipants = dicNew;
                #endregion
                // This reads the conference registered in IApp.IResources, not necessarily this
                // instance. The query is lazy and is re-run for each window.
                var participantIDs = from c in TELRELOR.Interface.IApp.IResources.Conference.DicParticipants
                                           select c.Value.Name;
                // Every private chat window is cast to WindowPrivateChat, so any other Window type
                // stored here throws. Window keys are compared with participant Name, not
                // ParticipantID.
                TELRELOR.Interface.IApp.IResources.Conference.PrivateChatWinList.AsParallel().ForAll(x => {
                    ((View.Chat.WindowPrivateChat)x.Value).UserOnLine = participantIDs.Contains(x.Key) ? true :false;
                });
            }
        }
        /// <summary>
        /// conference participants list
        /// </summary>
        public List<ConferenceParticipant> ListParticipants
        {
            get { return listParticipants; }
            set { 
                listParticipants = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListParticipants"));
            }
        }

        List<IParticipant> IConference.ListParticipants => listParticipants.Cast<IParticipant>().ToList();

        /// <summary>
        /// Conference has ended
        /// </summary>
        public bool ConferenceEnd
        {
            get { return conferenceEnd; }
            set
            {
                conferenceEnd = value;
                // Refreshes the user entity on every assignment, even when the value does not
                // change. It is skipped when Main.main is null.
                TELRELOR.Model.Main.main?.GetUserEntity();
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConferenceEnd"));
            }
        }

        private bool isLectureMode;
        private bool blockSpeakerAll;

        /// <summary>
        /// lecture mode is on (the presenter alone is shown)
        /// </summary>
        public bool IsLectureMode
        {
            get { return isLectureMode; }
            set { isLectureMode = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsLectureMode")); }
        }

        /// <summary>
        /// participant ID of the presenter
        /// </summary>
        public string PresenteParticipantID { get; set; } = string.Empty;

        /// <summary>
        /// every participant's speaker is blocked
        /// </summary>
        public bool BlockSpeakerAll
        {
            get { return blockSpeakerAll; }
            set { blockSpeakerAll = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlockSpeakerAll")); }
        }

        /// <summary>
        /// this client may block the others' speakers (the host's room)
        /// </summary>
        public bool SilenceSpeakerRole { get; set; }

        /// <summary>
        /// guest ID the portal gave a guest login
        /// </summary>
        public int GuestID { get; set; }

        /// <summary>
        /// the local user's URI in the participant list
        /// </summary>
        public string MyParticipantUrl => listParticipants.FirstOrDefault(p => p.orderBy == ParticipantsOrderBy.Me)?.Url;
    }
}
