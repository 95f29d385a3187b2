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

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
