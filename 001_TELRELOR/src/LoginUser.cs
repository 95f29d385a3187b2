using System;
using TELRELOR.Interface;

namespace TELRELOR
{
    /// <summary>
    /// Use login vidyoportal [current login user] class
    /// </summary>
    public class LoginUser : IUser
    {
        /// <summary>
        /// get login username
        /// </summary>
        private String name;
        /// <summary>
        /// get login password
        /// </summary>
        private String pass;
        /// <summary>
        /// get current login vidyoportal address
        /// </summary>
        private String address;
        /// <summary>
        /// user contact
        /// </summary>
        private Object contacts;
        /// <summary>
        /// user vidyo user datas
        /// </summary>
        private Object vidyoUser;
        /// <summary>
        /// user vidyo room datas
        /// </summary>
        private Object myRoom;
        /// <summary>
        /// user vidyo contact datas
        /// </summary>
        private Object myContacts;
        /// <summary>
        /// The current login state
        /// </summary>
        private UserState state;
        /// <summary>
        /// The address of the current login Vidyo portal (including the host name of the domain name, excluding the HTTP or HTTPS prefix)
        /// </summary>
        private String portalAddress;
        /// <summary>
        /// Login vidyoportal id
        /// </summary>
        private String currentUserID;
        /// <summary>
        /// get user displayname
        /// </summary>
        private String currentUserDisplay;
        /// <summary>
        /// get user EntityId
        /// </summary>
        private String entityId;
        /// <summary>
        /// get user extension
        /// </summary>
        private String extension;
        /// <summary>
        /// user emailaddress
        /// </summary>
        private String emailAddress;
        /// <summary>
        /// User's private room address
        /// </summary>
        private String roomUrl;
        /// <summary>
        /// Private room meeting password is set
        /// </summary>
        private bool hasPin = false;
        /// <summary>
        /// Everyday meeting password
        /// </summary>
        private String roomPin;

        /// <summary>
        /// The host meeting password for the private room is set
        /// </summary>
        private bool hasModeratorPin = false;
        /// <summary>
        /// Host password for daily meeting
        /// </summary>
        private String moderatorPin;
        /// <summary>
        /// Vidyo uses HTTPS mode
        /// </summary>
        private bool isHttps;

        private bool isShareQRCode = false;
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        private int sharePeriod= 0;

        /// <summary>
        /// Defaults to true until set otherwise.
        /// </summary>
        private bool isValid = true;

        private bool play = false;
        private string perlink;

        /// <summary>
        /// Login user name
        /// </summary>
        public String Username
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Login user password
        /// </summary>
        public String Password
        {
            get
            {
                // Kept in memory so the automatic re-login can resend it together with Username.
                return pass;
            }
            set
            {
                pass = value;
            }
        }
        /// <summary>
        /// Current login server address
        /// </summary>
        public String Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Current login status
        /// </summary>
        public UserState State
        {
            get
            {
                // AuthFailed makes App try to log in again when the network comes back.
                return state;
            }
            set
            {
                state = value;
            }
        }

        /// <summary>
        /// The current login user's server address (not including the HTTP [s] prefix but including the server domain name)
        /// </summary>
        public String PortalAddress
        {
            // The network-restore handler in App re-logs in only when this is non-empty. It is
            // used as the native login's portal URI.
            get
            {
                return portalAddress;
            }
            set
            {
                portalAddress = value;
            }
        }
        /// <summary>
        /// Current user private meeting (meeting information)
        /// </summary>
        public Object MyContacts { get; set; }
        public Object MyContactsAndMyRooms { get; set; }

        public Object MyRooms
        {
            // Typed as Object. Conference only detects its own rooms when this holds an Entity
            // array, matched by entityID.
            get
            {
                return myRoom;
            }
            set
            {
                myRoom = value;
            }
        }

        /// <summary>
        /// Current login user currentUserID
        /// </summary>
        public String CurrentUserID
        {
            get
            {
                return currentUserID;
            }
            set
            {
                currentUserID = value;
            }
        }

        /// <summary>
        /// Current login user currentUserDisplay
        /// </summary>
        public String CurrentUserDisplay
        {
            // Participants are recognised as the local user by an exact match with this value.
            get
            {
                return currentUserDisplay;
            }
            set
            {
                currentUserDisplay = value;
            }
        }

        /// <summary>
        /// Current login user entityid
        /// </summary>
        public String EntityId
        {
            get
            {
                return entityId;
            }
            set
            {
                entityId = value;
            }
        }

        /// <summary>
        /// Current login user extension
        /// </summary>
        public String Extension
        {
            get
            {
                return extension;
            }
            set
            {
                extension = value;
            }
        }

        /// <summary>
        /// Current login user EmailAddress
        /// </summary>
        public String EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                emailAddress = value;
            }
        }

        /// <summary>
        /// Private room meeting address
        /// </summary>
        public String RoomUrl
        {
            get
            {
                return roomUrl;
            }
            set
            {
                roomUrl = value;
            }
        }

        /// <summary>
        /// Private room meeting password already set
        /// </summary>
        public bool HasPin
        {
            get
            {
                return hasPin;
            }
            set
            {
                hasPin = value;
            }
        }

        /// <summary>
        /// Everyday meeting password
        /// </summary>
        public String RoomPin
        {
            get
            {
                return roomPin;
            }
            set
            {
                roomPin = value;
            }
        }

        /// <summary>
        /// Set the host meeting password for the private room
        /// </summary>
        public bool HasModeratorPin
        {
            get
            {
                return hasModeratorPin;
            }
            set
            {
                hasModeratorPin = value;
            }
        }

        /// <summary>
        /// Host password for daily meeting
        /// </summary>
        public String ModeratorPin
        {
            get
            {
                return moderatorPin;
            }
            set
            {
                moderatorPin = value;
            }
        }

        /// <summary>
        /// Is there HTTPS visit mode
        /// </summary>
        public bool IsHttps
        {
            get
            {
                return isHttps;
            }
            set
            {
                isHttps = value;
            }
        }

        /// <summary>
        /// Session valid Share
        /// </summary>
        public bool IsShareQRCode
        {
            get
            {
                return isShareQRCode;
            }
            set
            {
                isShareQRCode = value;
            }
        }
        /// <summary>
        /// Share the valid time
        /// </summary>
        public int SharePeriod
        {
            get
            {
                return sharePeriod;
            }
            set
            {
                sharePeriod = value;
            }
        }

        /// <summary>
        /// User valid or not
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        /// <summary>
        /// internet access
        /// </summary>
        public bool Play
        {
            get
            {
                return play;
            }
            set
            {
                play = value;
            }
        }


        public string Perlink
        {
            get
            {
                return perlink;
            }
            set
            {
                perlink = value;
            }
        }
        /// <summary>
        /// Leaves every field at its default: strings are null, State is the enum default, and
        /// IsValid is true.
        /// </summary>
        public LoginUser() 
        {
        }
    }
}
