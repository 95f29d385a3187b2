using System.Collections.Generic;
using TELRELOR.Interface;

namespace TELRELOR
{
    /// <summary>
    /// Resource management class
    /// </summary>
    public class Resources : IResources, ILanguage
    {
        /// <summary>
        /// Vidyo client is start
        /// </summary>
        private bool _logicStarted = false;
        /// <summary>
        /// Current user
        /// </summary>
        private IUser user;
        /// <summary>
        /// Current conference
        /// </summary>
        private IConference _conference;
        /// <summary>
        /// User local cache profile
        /// </summary>
        private ILoginData telrelorData;
        /// <summary>
        /// chat operations
        /// </summary>
        private IChat chatFactory;
        /// <summary>
        /// have message subscribe
        /// </summary>
        private bool _subscribingState = false;

        /// <summary>
        /// Order matters only in that GetData reads the data file and registry here, during App
        /// construction. User starts as an empty LoginUser, never null.
        /// </summary>
        public Resources()
        {
            _conference = new TELRELOR.Conference();
            telrelorData = TELRELOR.Data.GetData();
            chatFactory = new TELRELOR.Chat.Chat();
            user = new TELRELOR.LoginUser();
        }

        /// <summary>
        /// User login vidyoportal information
        /// </summary>
        public IUser User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }
        /// <summary>
        /// Current conference
        /// </summary>
        public IConference Conference
        {
            get
            {
                return _conference;
            }
            set
            {
                _conference = value;
            }
        }

        /// <summary>
        /// use Local User Configuration File
        /// </summary>
        public ILoginData LoginData
        {
            // Read-only, so the loaded data is fixed for the life of this object.
            get
            {
                return telrelorData;
            }
        }

        /// <summary>
        /// net state
        /// </summary>
        public bool InternetState
        {
            get
            {
                // Read from Tools.Internet on every access, not cached.
                return Tools.Internet.InternetState;
            }
        }

        /// <summary>
        /// Chat API classes
        /// </summary>
        public IChat ChatFactory
        {
            get
            {
                return chatFactory;
            }
        }
        /// <summary>
        /// Vidyo client is start
        /// </summary>
        public bool VidyoLogicStarted
        {
            get
            {
                return _logicStarted;
            }
            set
            {
                _logicStarted = value;
            }
        }
        public ILive Live { get; } = new TELRELOR.Live();

        public Dictionary<string, object> Observer { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Texts of the language dictionary in force.
        /// </summary>
        public ILanguage Language => this;

        public string this[string key] => Constant.GetResource(key);

        /// <summary>
        /// have message subscribe
        /// </summary>
        public bool SubscribingState
        {
            get { return _subscribingState; }
            set { _subscribingState = value; }
        }
    }
}
