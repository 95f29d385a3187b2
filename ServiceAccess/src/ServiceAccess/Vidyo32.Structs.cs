/*
 * Declares the records exchanged with the engine: in-events the program fills and sends,
 * out-events it receives and reads, and the log and profile parameters passed at start. Text goes
 * into fixed ANSI buffers through ByValTStr, so each setter only assigns a managed string and the
 * marshaler does the copy, cutting anything longer than MAX_URI_LEN. Every setter mutates the
 * struct it is called on, so it must be called on the variable that is later passed, not on a
 * copy. Only fields define the native layout; properties and methods add nothing to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ServiceAccess
{
    // Layouts shared with the engine library: Sequential, 4-byte fields, ANSI text in fixed MAX_URI_LEN fields.
    public static partial class Vidyo32
    {
        /// <summary>
        /// Wrapping one ByValTStr buffer in a struct lets ByValArray fields hold fixed strings
        /// inline, each element taking MAX_URI_LEN characters. ToString returns an empty string
        /// when text is null, as it is in a default instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MAX_URI_LENAsString
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)]
            public string text;
            public override string ToString() => text ?? "";
        }

        /// <summary>
        /// A signed position followed by an unsigned size, 16 bytes in all; it is embedded by value
        /// wherever it is used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoRect { public int xPos, yPos; public uint width, height; }

        /// <summary>
        /// Same 16-byte size as VidyoRect, but the last two fields are signed Right and Bottom
        /// edges rather than width and height. A 300 by 200 area at 10, 20 becomes Right 310 and
        /// Bottom 220.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT { public int Left, Top, Right, Bottom; }

        // ---- in-events ----

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventLogIn
        {
            /// <summary>
            /// Three ANSI buffers come before clientType, which therefore sits at offset 3 ×
            /// MAX_URI_LEN plus any alignment padding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string portalUri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string userName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string userPass;
            public VidyoClientClientType clientType;
            public void StrToBytePortalUri(string s) => portalUri = s;
            public void StrToByteUserName(string s) => userName = s;
            public void StrToByteUserPass(string s) => userPass = s;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventMute { public VidyoBool isMuted; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventLayout
        {
            /// <summary>
            /// numPreferred is the only field; layout_num is a property over it, so both names read
            /// and write the same four bytes.
            /// </summary>
            public uint numPreferred;
            public uint layout_num { get => numPreferred; set => numPreferred = value; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventPreview { public VidyoClientPreviewMode PreviewMode; public VidyoBool primaryDisplay; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventResize { public uint width, height; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventParticipantsLimit { public uint maxNumParticipants; }

        /// <summary>
        /// A uint followed by one byte: sequential layout puts tone at offset 4 and pads the struct
        /// to 8 bytes to keep the uint's 4-byte alignment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventPlayDialTone { public uint duration; public byte tone; }

        /// <summary>
        /// uri and message are separate fixed buffers, so a chat message longer than MAX_URI_LEN
        /// characters is cut when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventPrivateChat
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string message;
            public void StrToByteUri(string s) => uri = s;
            public void StrToByteMSG(string s) => message = s;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventGroupChat
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string message;
            public void StrToByteMSG(string s) => message = s;
        }

        /// <summary>
        /// The private and group command events have no setters, so callers assign uri and command
        /// directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventPrivateCommand
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string command;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventGroupCommand
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string command;
        }

        /// <summary>
        /// The uri buffer comes first, so cameraCommand starts at offset MAX_URI_LEN plus any
        /// alignment padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventControlCamera
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            public VidyoClientCameraControlCommand cameraCommand;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventLectureClearRaiseHand { public VidyoBool raise; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventSetFlag { public VidyoBool willEnable; }

        /// <summary>
        /// Order is uri, videoMode, actionType, with both enums following the fixed buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventSetParticipantVideoMode
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            public VidyoClientParticipantVideoMode videoMode;
            public VidyoClientActionType actionType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventSetSendBandwidth { public uint sendBandwidth; }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventRoomLink
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string portalUri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string roomKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string displayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string pin;
            public VidyoClientClientType clientType;
            /// <summary>
            /// The three mute flags are VidyoBool values, not bool, and follow clientType in this
            /// order.
            /// </summary>
            public VidyoBool muteCamera, muteMicrophone, muteSpeaker;
            public void StrToBytePortalUri(string s) => portalUri = s;
            public void StrToByteRoomKey(string s) => roomKey = s;
            public void StrToByteDisplayName(string s) => displayName = s;
            public void StrToBytePin(string s) => pin = s;
        }

        /// <summary>
        /// Same four buffers in the same order as VidyoClientInEventRoomLink, but the record ends
        /// there, with no client type, mute flags or setters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventRoomLinkEx
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string portalUri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string roomKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string displayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string pin;
        }

        /// <summary>
        /// window is an IntPtr, four bytes in a 32-bit process and eight in a 64-bit one, so the
        /// offsets of desktopId and windowSize depend on process bitness. windowSize is a RECT of
        /// edges, not a VidyoRect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientInEventShare
        {
            public VidyoClientContentsShareType shareType;
            public IntPtr window;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string desktopId;
            public RECT windowSize;
            public void SetDesktopId(string s) => desktopId = s;
        }

        /// <summary>
        /// The single reserved uint gives the event a 4-byte body; a struct with no fields would
        /// still have a size of one byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientInEventUnShare { public uint reserved; }

        // ---- out-events ----

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventLogIn { public uint error; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventSignIn { public uint activeEid; }

        /// <summary>
        /// error comes first, then the connection path buffer, so OutOfLicenses sits after 4 +
        /// MAX_URI_LEN bytes plus any alignment padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventLicense
        {
            public uint error;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string vmConnectionPath;
            public VidyoBool OutOfLicenses;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventLinked { public uint error; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventSignedOut { public VidyoClientSignedOutCause cause; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventUserMessage { public VidyoClientUserMessageType messageType; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventParticipantsChanged { public uint participantCount; }

        /// <summary>
        /// invitingUser comes before onCallFlag; only the name has a getter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventIncomingCall
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string invitingUser;
            public uint onCallFlag;
            public string GetInvitingUser() => invitingUser;
        }

        /// <summary>
        /// Unlike the mute in-event, isMuted here is a plain uint rather than a VidyoBool.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventMuted { public uint isMuted; }

        /// <summary>
        /// error is typed as VidyoClientError here, while the other out-events carry error as a
        /// uint.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientOutEventRoomLink { public VidyoClientError error; public VidyoClientRoomLinkState state; }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventPrivateChat
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string displayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string message;
            public string GetUri() => uri;
            public string GetDisplayName() => displayName;
            public string GetMessage() => message;
        }

        /// <summary>
        /// Same three buffers as the private chat out-event, but only displayName and message have
        /// getters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventGroupChat
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string displayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string message;
            public string GetDisplayName() => displayName;
            public string GetMessage() => message;
        }

        /// <summary>
        /// The add-share and remove-share events each carry only the share's uri buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventAddShare
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            public string GetURI() => uri;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientOutEventRemoveShare
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            public string GetURI() => uri;
        }

        // ---- start parameters ----

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientLogParams
        {
            /// <summary>
            /// logSize comes first, followed by four path and name buffers in this order; each set
            /// method only assigns its field.
            /// </summary>
            public uint logSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string pathToLogDir;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string logBaseFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string logLevelsAndCategories;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string pathToDumpDir;
            public void setpathToLogDir(string s) => pathToLogDir = s;
            public void setlogBaseFileName(string s) => logBaseFileName = s;
            public void setLogLevelsAndCategories(string s) => logLevelsAndCategories = s;
            public void setPathToDumpDir(string s) => pathToDumpDir = s;
        }

        /// <summary>
        /// Seven directory and name buffers in this order, then portNumber at offset 7 ×
        /// MAX_URI_LEN plus any alignment padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientProfileParams
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string PROGFILES_DIR;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string MYDOCS_DIR;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string PRODUCT_NAME;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string CONFIG_KEY_PATH;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string VIDYO_DIR;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string CERT_FILE_DIR;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string INSTALLED_APP_DIR;
            /// <summary>
            /// portNumber has no setter and is assigned directly.
            /// </summary>
            public uint portNumber;
            public void setPROGFILES_DIR(string s) => PROGFILES_DIR = s;
            public void setMYDOCS_DIR(string s) => MYDOCS_DIR = s;
            public void setPRODUCT_NAME(string s) => PRODUCT_NAME = s;
            public void setCONFIG_KEY_PATH(string s) => CONFIG_KEY_PATH = s;
            public void setVIDYO_DIR(string s) => VIDYO_DIR = s;
            public void setCERT_FILE_DIR(string s) => CERT_FILE_DIR = s;
            public void setINSTALLED_APP_DIR(string s) => INSTALLED_APP_DIR = s;
        }
    }
}
