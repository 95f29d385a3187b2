using System;
using System.ComponentModel;
using System.Windows;
using TELRELOR.Interface;

namespace TELRELOR
{
    /// <summary>
    /// Conference participants
    /// </summary>
    public  class ConferenceParticipant : IParticipant, INotifyPropertyChanged
    {
        /// <summary>
        /// Participant order
        /// </summary>
        public ParticipantsOrderBy orderBy { get; set; } = ParticipantsOrderBy.OtherByName;
        /// <summary>
        /// Have private chat note recived
        /// </summary>
        private bool privateChatRecived = false;
        /// <summary>
        /// is mute by server
        /// </summary>
        private bool muteAudioByServer = false;
        /// <summary>
        /// True for everyone except the entry recognised as the local user.
        /// </summary>
        public bool CanControlMessage { get; set; } = true;

        /// <summary>
        /// instancing
        /// </summary>
        public ConferenceParticipant(string name, string url, string participantID, string entityID)
        {
            this.Name = name;
            this.Url = url;
            this.ParticipantID = participantID;
            this.EntityID = entityID;

            // The local user is recognised by display name. Any participant with the same display
            // name is also sorted as Me and cannot be message-controlled.
            if (name == TELRELOR.Interface.IApp.IResources.User.CurrentUserDisplay)
            {
                this.orderBy = ParticipantsOrderBy.Me;
                this.CanControlMessage = false;
            }
            // This is a snapshot of the host flag at creation time. Later changes to
            // IsMyConference do not update existing participants.
            CanControlAudio = IApp.IResources.Conference.IsMyConference;

        }

        public String Name
        {
            get;
            set;
        }

        public String Url
        {
            get;
            set;
        }

        public String ParticipantID
        {
            get;
            set;
        }
        public String EntityID
        {
            get;
            set;
        }

        /// <summary>
        /// Have private chat note without read
        /// </summary>
        public bool PrivateChatRecived
        {
            get
            {
                return privateChatRecived;
            }
            set
            {
                privateChatRecived = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrivateChatRecived"));
            }
        }

        /// <summary>
        /// participant private chat channel window
        /// </summary>
        public Window PrivateChatWin
        {
            set;
            get;
        }
        public bool CanControlAudio { get; set; } = false;
        /// <summary>
        /// participant is muted by server
        /// </summary>
        public bool MuteAudioByServer
        {
            get
            {
                return muteAudioByServer;
            }
            set
            {
                muteAudioByServer = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MuteAudioByServer"));
            }
        }

        private bool blockSpeaker;
        private bool isPresente;
        private bool muteVideoByServer;

        /// <summary>
        /// participant is a room system that takes camera control (FECC)
        /// </summary>
        public bool IsTerminal { get; set; }

        /// <summary>
        /// participant's speaker is blocked by the host
        /// </summary>
        public bool BlockSpeaker
        {
            get { return blockSpeaker; }
            set { blockSpeaker = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlockSpeaker")); }
        }

        /// <summary>
        /// participant is the presenter
        /// </summary>
        public bool IsPresente
        {
            get { return isPresente; }
            set { isPresente = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsPresente")); }
        }

        /// <summary>
        /// participant's video is stopped by the server
        /// </summary>
        public bool MuteVideoByServer
        {
            get { return muteVideoByServer; }
            set { muteVideoByServer = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MuteVideoByServer")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
