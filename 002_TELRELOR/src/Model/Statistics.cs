/*
 * Plain property bags for the engine statistics that the conference status window shows: figures
 * for each participant, send and receive bandwidth, rate-shaper counters, and local video send
 * figures. They carry no logic or checks, and every count is an unsigned int, so zero is its
 * lowest value.
 */
using System.Windows;

namespace TELRELOR.Model
{
    /// <summary>
    /// What the conference status window shows of the engine's statistics.
    /// </summary>
    public class ParticipantStatistics
    {
        public string Uri { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The resolution is a WPF Rect, so its Width and Height are doubles, and a default Rect
        /// holds all zeros.
        /// </summary>
        public Rect VideoResolution { get; set; }
        public uint Firs { get; set; }
        public uint Nacks { get; set; }
        public uint VideoKBitsPerSecRecv { get; set; }
        public uint AudioKBitsPerSecRecv { get; set; }
        public uint VideoDecodedFrameRate { get; set; }
        public uint VideoDisplayedFrameRate { get; set; }
        public uint VideoFrameRate { get; set; }
    }

    /// <summary>
    /// The Actual group and the Avail group hold the same eight figures, receive and send, each
    /// split into application, audio, video and maximum, so each actual figure has an available
    /// figure to compare with.
    /// </summary>
    public class Bandwidth
    {
        public uint ActualRecvBwApplication { get; set; }
        public uint ActualRecvBwAudio { get; set; }
        public uint ActualRecvBwMax { get; set; }
        public uint ActualRecvBwVideo { get; set; }
        public uint ActualSendBwApplication { get; set; }
        public uint ActualSendBwAudio { get; set; }
        public uint ActualSendBwMax { get; set; }
        public uint ActualSendBwVideo { get; set; }
        public uint AvailRecvBwApplication { get; set; }
        public uint AvailRecvBwAudio { get; set; }
        public uint AvailRecvBwMax { get; set; }
        public uint AvailRecvBwVideo { get; set; }
        public uint AvailSendBwApplication { get; set; }
        public uint AvailSendBwAudio { get; set; }
        public uint AvailSendBwMax { get; set; }
        public uint AvailSendBwVideo { get; set; }
    }

    /// <summary>
    /// Counters for four queues, app and video, each at normal and retransmit priority, with delay,
    /// drops, frames and packets for each; code that refers to these members by name must use their
    /// spellings exactly as written.
    /// </summary>
    public class RateShaper
    {
        public uint delayAppPriorityNormal { get; set; }
        public uint delayAppPriorityRetransmit { get; set; }
        public uint delayVideoPriorutyRetransmit { get; set; }
        public uint delayVideoPriorytyNormal { get; set; }
        public uint numDroppedAppPriorityNormal { get; set; }
        public uint numDroppedAppPriorityRetransmit { get; set; }
        public uint numDroppedVideoPriorutyRetransmit { get; set; }
        public uint numDroppedVideoPriorytyNormal { get; set; }
        public uint numFramesAppPriorityNormal { get; set; }
        public uint numFramesAppPriorityRetransmit { get; set; }
        public uint numFramesVideoPriorutyRetransmit { get; set; }
        public uint numFramesVideoPriorytyNormal { get; set; }
        public uint numPacketsAppPriorityNormal { get; set; }
        public uint numPacketsAppPriorityRetransmit { get; set; }
        public uint numPacketsVideoPriorutyRetransmit { get; set; }
        public uint numPacketsVideoPriorytyNormal { get; set; }
    }

    /// <summary>
    /// Figures for the local video as it is sent: resolution, a frame rate for each of capture,
    /// encode and send, and counters.
    /// </summary>
    public class VideoStats
    {
        public Rect VideoResolution { get; set; }
        public uint CaptureFrameRate { get; set; }
        public uint EncodeFrameRate { get; set; }
        public uint SendFrameRate { get; set; }
        public uint NumIFrames { get; set; }
        public uint MediaRTT { get; set; }
        public uint NumFirs { get; set; }
        public uint NumNacks { get; set; }
    }
}
