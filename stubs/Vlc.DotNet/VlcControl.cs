// Stand-in for Vlc.DotNet (the VLC player controls for Windows Forms and WPF): it plays nothing and
// shows a black panel, but raises the player's events (Opening and Playing on Play, Stopped on
// Stop) and keeps the volume.
using System;
using System.IO;

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerOpeningEventArgs : EventArgs { }
    public class VlcMediaPlayerPlayingEventArgs : EventArgs { }
    public class VlcMediaPlayerStoppedEventArgs : EventArgs { }
}

namespace Vlc.DotNet.Forms
{
    using Vlc.DotNet.Core;

    public class VlcLibDirectoryNeededEventArgs : EventArgs
    {
        public DirectoryInfo VlcLibDirectory { get; set; }
    }

    public class AudioManagement
    {
        public int Volume { get; set; } = 100;
    }

    public class VlcControl : System.Windows.Forms.Control
    {
        private Uri media;
        public event EventHandler<VlcLibDirectoryNeededEventArgs> VlcLibDirectoryNeeded;
        public event EventHandler<VlcMediaPlayerOpeningEventArgs> Opening;
        public event EventHandler<VlcMediaPlayerPlayingEventArgs> Playing;
        public event EventHandler<VlcMediaPlayerStoppedEventArgs> Stopped;
        public AudioManagement Audio { get; } = new AudioManagement();

        /// <summary>Asks the owner where the player library lies, as the player does on start.</summary>
        public void EndInit() => VlcLibDirectoryNeeded?.Invoke(this, new VlcLibDirectoryNeededEventArgs());

        public void Play(Uri uri)
        {
            media = uri;
            Opening?.Invoke(this, new VlcMediaPlayerOpeningEventArgs());
            Playing?.Invoke(this, new VlcMediaPlayerPlayingEventArgs());
        }

        public void Stop()
        {
            if (media == null) return;
            media = null;
            Stopped?.Invoke(this, new VlcMediaPlayerStoppedEventArgs());
        }
    }
}

namespace Vlc.DotNet.Wpf
{
    /// <summary>WPF host of the player; mouse input over the video arrives on panelEvent.</summary>
    public class VlcControl : System.Windows.Forms.Integration.WindowsFormsHost
    {
        public Vlc.DotNet.Forms.VlcControl MediaPlayer { get; } = new Vlc.DotNet.Forms.VlcControl();
        public System.Windows.Forms.Panel panelEvent { get; } = new System.Windows.Forms.Panel { BackColor = System.Drawing.Color.Black };

        public VlcControl()
        {
            Child = panelEvent;
        }
    }
}
