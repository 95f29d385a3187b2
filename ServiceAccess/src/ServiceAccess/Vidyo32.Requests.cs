/*
 * Declares the fixed-layout records that engine queries read and write, each matching one native
 * record field for field. Lists are fixed arrays of MAX_URI_LENAsString paired with a count field,
 * and the Get helpers pass both to Names. Single strings are ByValTStr buffers that are read back
 * as marshaled. Nested records such as VidyoClientShareList and VidyoClientParticipantStatistics
 * are embedded inline, so their whole layout becomes part of the enclosing record. Any change to
 * field order, type or SizeConst shifts every later offset and must match the engine's definition.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ServiceAccess
{
    // Request structs: the caller fills the input fields, the engine fills the rest in place.
    public static partial class Vidyo32
    {
        /// <summary>
        /// Field order is the native order: each of the three device groups stores a count and a
        /// current value before its MAX_DEVICES-slot array, so adding or moving a field shifts
        /// every offset after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestConfiguration
        {
            public uint numberCameras, currentCamera;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DEVICES)] public MAX_URI_LENAsString[] cameras;
            public uint numberMicrophones, currentMicrophone;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DEVICES)] public MAX_URI_LENAsString[] microphones;
            public uint numberSpeakers, currentSpeaker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DEVICES)] public MAX_URI_LENAsString[] speakers;
            /// <summary>
            /// userID and vidyoRouter are single ANSI buffers of MAX_URI_LEN characters; the
            /// marshaler cuts longer strings to fit and reads back up to the first terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string userID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string vidyoRouter;
            public uint mediaLowPort, mediaHighPort, proxySettings;
            public VidyoClientVideoPreferences videoPreferences;
            /// <summary>
            /// Twelve VidyoBool flags follow in this exact order, after the embedded
            /// videoPreferences record, whose full size also counts toward their offsets.
            /// </summary>
            public VidyoBool enableForceProxy, enableEchoCancellation, enableAudioAGC, enableShowConfParticipantName,
                enableAutoLogIn, enableAutoStart, enableBackgrounding, enableFullScreenVideo, allowLetterBoxVideoScaling,
                enableLowBackgroundTimeout, enableEntryTone, enableAutoAnswer;
            /// <summary>
            /// Each list getter pairs its fixed array with its own count: cameras with
            /// numberCameras, microphones with numberMicrophones and speakers with numberSpeakers.
            /// </summary>
            public string[] GetCameras() => Names(cameras, numberCameras);
            public string[] GetMicrophones() => Names(microphones, numberMicrophones);
            public string[] GetSpeakers() => Names(speakers, numberSpeakers);
            public string GetUserID() => userID;
            public string GetVidyoRouter() => vidyoRouter;
        }

        /// <summary>
        /// Eight fixed string buffers come before the two uint flags, so with one byte per ANSI
        /// character hasPin sits at offset 8 × MAX_URI_LEN.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestCurrentUser
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string currentUserID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string currentUserDisplay;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string entityId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string extension;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string emailAddress;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string roomUrl;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string roomPin;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string moderatorPin;
            /// <summary>
            /// hasPin and hasModeratorPin have no getter, so callers read these fields directly.
            /// </summary>
            public uint hasPin, hasModeratorPin;
            public string GetCurrentUserID() => currentUserID;
            public string GetCurrentUserDisplay() => currentUserDisplay;
            public string GetEntityId() => entityId;
            public string GetExtension() => extension;
            public string GetEmailAddressr() => emailAddress;
            public string GetRoomUrl() => roomUrl;
            public string GetRoomPin() => roomPin;
            public string GetModeratorPin() => moderatorPin;
        }

        /// <summary>
        /// Holds only four fixed ANSI buffers, so the record is exactly 4 × MAX_URI_LEN bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestParticipantDetails
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string participantID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string entityID;
            public string GetName() => name;
            public string GetUri() => uri;
            public string GetParticipantID() => participantID;
            public string GetEntityID() => entityID;
        }

        /// <summary>
        /// index comes first, so the embedded details record starts at offset 4. The outer struct
        /// needs no CharSet because the nested type's own attribute governs its strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipantDetailsAt { public uint index; public VidyoClientRequestParticipantDetails details; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestGetAlarms
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public VidyoBool[] alarms;
            /// <summary>
            /// Builds a new dictionary on each call, keyed by array position cast to
            /// VidyoClientAlarmType and true only where the slot equals VIDYO_TRUE. For example,
            /// slots TRUE, FALSE, TRUE give keys 0, 1 and 2 mapped to true, false and true.
            /// </summary>
            public Dictionary<VidyoClientAlarmType, bool> GetAlarms()
            {
                var raised = new Dictionary<VidyoClientAlarmType, bool>();
                // Because the null test is part of the loop condition, a default instance whose
                // array was never filled yields an empty dictionary instead of throwing.
                for (int i = 0; alarms != null && i < alarms.Length; i++)
                    raised[(VidyoClientAlarmType)i] = alarms[i] == VidyoBool.VIDYO_TRUE;
                return raised;
            }
        }

        /// <summary>
        /// Sixteen uints, 64 bytes in all, in four groups of four: available send, actual send,
        /// available receive, actual receive. Each group runs video, audio, application, max.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestBandwidthInfo
        {
            public uint AvailSendBwVideo, AvailSendBwAudio, AvailSendBwApplication, AvailSendBwMax,
                ActualSendBwVideo, ActualSendBwAudio, ActualSendBwApplication, ActualSendBwMax,
                AvailRecvBwVideo, AvailRecvBwAudio, AvailRecvBwApplication, AvailRecvBwMax,
                ActualRecvBwVideo, ActualRecvBwAudio, ActualRecvBwApplication, ActualRecvBwMax;
        }

        /// <summary>
        /// Three arrays of MAX_SHARES fixed strings share the single numApp count; newApp is the
        /// only signed field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientShareList
        {
            public uint numApp;
            public int newApp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SHARES)] public MAX_URI_LENAsString[] remoteAppUri;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SHARES)] public MAX_URI_LENAsString[] remoteAppName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SHARES)] public MAX_URI_LENAsString[] remoteUserUri;
            /// <summary>
            /// GetShareUriList reads the remoteAppName array, while GetRemoteAppUris reads
            /// remoteAppUri; all three getters use numApp as the count.
            /// </summary>
            public string[] GetRemoteAppUris() => Names(remoteAppUri, numApp);
            public string[] GetShareUriList() => Names(remoteAppName, numApp);
            public string[] GetShareUserUri() => Names(remoteUserUri, numApp);
        }

        /// <summary>
        /// shareReqType comes before the embedded share list, so every list offset is shifted by
        /// the size of shareReqType.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestWindowShares
        {
            public VidyoClientWindowShareRequestType shareReqType;
            public VidyoClientShareList shareList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientDesktopInfo { public VidyoBool isPrimary; }

        /// <summary>
        /// Two blocks, each a count followed by arrays of equal length: four MAX_APPS arrays for
        /// windows and four MAX_DESKTOPS arrays for desktops. There are no getters, so callers read
        /// the counts and arrays directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestGetWindowsAndDesktops
        {
            public uint numApplicationWindows;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_APPS)] public MAX_URI_LENAsString[] appWindowName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_APPS)] public MAX_URI_LENAsString[] appWindowAppName;
            /// <summary>
            /// appWindowId is a plain uint array, and appWindowRect holds VidyoRect elements inline
            /// at 16 bytes each.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_APPS)] public uint[] appWindowId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_APPS)] public VidyoRect[] appWindowRect;
            public uint numSystemDesktops;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DESKTOPS)] public MAX_URI_LENAsString[] sysDesktopName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DESKTOPS)] public MAX_URI_LENAsString[] sysDesktopId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DESKTOPS)] public VidyoRect[] sysDesktopRect;
            /// <summary>
            /// Each sysDesktopInfo slot is a VidyoClientDesktopInfo whose only member is the
            /// isPrimary flag.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DESKTOPS)] public VidyoClientDesktopInfo[] sysDesktopInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipantsLimit { public uint userLimit, ManualLimit; }

        /// <summary>
        /// SessionDisplayContext comes before the conference name buffer, so the buffer's offset
        /// depends on that field's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestSessionDisplayInfo
        {
            public VidyoClientSessionDisplayContext SessionDisplayContext;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string currentConference;
            public string GetCurrentConference() => currentConference;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestSetLabel
        {
            public VidyoClientLabelType labelID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string label;
            /// <summary>
            /// Only stores the managed string; conversion into the fixed ANSI buffer happens when
            /// the struct is marshaled, cutting text longer than MAX_URI_LEN. Because it mutates
            /// the struct, calling it on a copy or through a readonly field leaves the original
            /// unchanged.
            /// </summary>
            public void SetLabel(string s) => label = s;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestVolume { public uint volume; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestGetMuted { public VidyoBool isMuted; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestAudioEnergyInfo { public uint capturerEnergy, rendererEnergy; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestCallState { public VidyoClientCallState callState; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestGetNumParticipants { public uint numParticipants; }

        /// <summary>
        /// uris reuses MAX_SHARES as its capacity, and GetUris pairs that array with numUris.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientRequestFeccList
        {
            public uint numUris;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SHARES)] public MAX_URI_LENAsString[] uris;
            public string[] GetUris() => Names(uris, numUris);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipants { public uint numParticipants; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestFrameRateInfo { public uint captureFrameRate, encodeFrameRate, sendFrameRate; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestMediaInfo { public uint numIFrames, numFirs, numNacks, mediaRTT; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestEchoRecommendation { public VidyoBool echoRecommended; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestEventLayout { public uint numPreferred; }

        /// <summary>
        /// Sixteen uints in four groups: video normal, video retransmit, app normal, app
        /// retransmit. Each group runs packets, frames, dropped, delay; only order and type matter
        /// to the native layout, not the names.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestRateShaperInfo
        {
            public uint numPacketsVideoPriorytyNormal, numFramesVideoPriorytyNormal, numDroppedVideoPriorytyNormal, delayVideoPriorytyNormal,
                numPacketsVideoPriorutyRetransmit, numFramesVideoPriorutyRetransmit, numDroppedVideoPriorutyRetransmit, delayVideoPriorutyRetransmit,
                numPacketsAppPriorityNormal, numFramesAppPriorityNormal, numDroppedAppPriorityNormal, delayAppPriorityNormal,
                numPacketsAppPriorityRetransmit, numFramesAppPriorityRetransmit, numDroppedAppPriorityRetransmit, delayAppPriorityRetransmit;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestStatistics { public uint enable; }

        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipantInfo { public uint index; }

        /// <summary>
        /// Same pattern as ParticipantDetailsAt: the uint index comes first and the statistics
        /// record is embedded after it at offset 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipantStatisticsAt { public uint index; public VidyoClientParticipantStatistics statistics; }

        /// <summary>
        /// Two fixed name buffers, then videoResolution as an inline 16-byte VidyoRect, then seven
        /// uint counters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VidyoClientParticipantStatistics
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string uri;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_URI_LEN)] public string name;
            public VidyoRect videoResolution;
            public uint videoKBitsPerSecRecv, audioKBitsPerSecRecv, firs, nacks, videoFrameRate, videoDecodedFrameRate, videoDisplayedFrameRate;
            public string Geturi() => uri;
            public string Getname() => name;
        }

        /// <summary>
        /// Carries only a count; unlike ParticipantStatisticsAt it has no per-participant record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VidyoClientRequestParticipantStatisticsList { public uint numParticipants; }
    }
}
