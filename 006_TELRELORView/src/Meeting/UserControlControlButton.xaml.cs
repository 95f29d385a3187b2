/*
 * Image-toggle button for the meeting toolbar whose behavior depends on the ContainerType set
 * through ConType. A click swaps the button between a background image and a foreground image and
 * closes any open container window. When a Tag is present, the click also passes the tag string
 * and a state value to Interaction. For the camera and microphone types, the native client's mute
 * callbacks drive the state: local mute events set the shown image, while server mute events
 * enable or disable the button with an overlay image. The Loaded handler reads the current
 * conference mute flags so the button starts in step with the call.
 */
using static ServiceAccess.Vidyo32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.Interface;
using TELRELOR.Tool;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlControlButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlControlButton : BaseUserControl, IControlButton
    {
        private string backgroundImage;
        private string foregroundImage;
        private ContainerType _type;
        /// <summary>
        /// Current toggle state, as last assigned through IsChanged; the click handler flips it
        /// from this value.
        /// </summary>
        private Boolean isChanged = false;
        //分屏显是是否为主画面
        private bool VideoLayoutPrimary = false;
        public UserControlControlButton()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserControlControlButton_Loaded);
        }

        void UserControlControlButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the camera and microphone types mirror conference mute state. ForegroundImage
            // and BackgroundImage must already be set by this point, because IsChanged builds Uris
            // from them.
            if (_type == ContainerType.MuteCamera)
            {
                this.IsChanged = IApp.IResources.Conference.MuteVideo;
                this.Enabled = !IApp.IResources.Conference.MuteVideoByServer;
            }
            else if (_type == ContainerType.Microphone)
            {
                this.IsChanged = IApp.IResources.Conference.MuteAudio;
                this.Enabled = !IApp.IResources.Conference.MuteAudioByServer;
            }
        }

        /// <summary>
        /// Has an effect only for the camera and microphone types. False shows the type's disabled
        /// image in place of imageBack and disables the control; true reverses this.
        /// </summary>
        Boolean Enabled
        {
            set
            {
                if (_type == ContainerType.MuteCamera)
                {
                    imageDisable.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/conference/hys06dis.png"));
                    imageDisable.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                    imageBack.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;
                    base.IsEnabled = value;
                }
                else if (_type == ContainerType.Microphone)
                {
                    imageDisable.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/conference/hys05dis.png"));
                    imageDisable.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                    imageBack.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;
                    base.IsEnabled = value;

                }
            }
        }
        public String BackgroundImage
        {
            set
            {
                backgroundImage = value;
                this.imageBack.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(value));
            }

        }
        public String ForegroundImage
        {
            set
            {
                foregroundImage = value;
            }
        }
        /// <summary>
        /// Both image strings must be assigned before this is set, since a null string makes the
        /// Uri constructor throw. imageFlash always shows the foreground image, whatever the value.
        /// </summary>
        public Boolean IsChanged
        {
            set
            {
                isChanged = value;
                this.imageBack.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(value ? foregroundImage : backgroundImage));
                this.imageFlash.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(foregroundImage));
            }
        }
        public ContainerType ConType
        {
            set
            {
                _type = value;
            }
        }
        /// <summary>
        /// The value is ignored: any assignment makes ImageLittle visible.
        /// </summary>
        public Boolean IsShowImage
        {
            set
            {
                ImageLittle.Visibility = Visibility.Visible;
            }
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        private void ImageLittle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the container window for this button's type; marking the event handled stops
            // the release from being routed on to other handlers.
            WindowContainer.GetWindowContainer(_type, this);
            e.Handled = true;
        }

        private void gridThis_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The toggle and the close request run before the Tag check, so a button without a Tag
            // still flips its image.
            IsChanged = !isChanged;
            base.Interaction("CloseWindowContainer", new object[] { "" });
            if (base.Tag == null) return;
            switch (_type)
            {
                case ContainerType.ChangeVideoLayout:
                    // Example: a state of false becomes true, and true is sent along with the tag.
                    VideoLayoutPrimary=!VideoLayoutPrimary;
                    base.Interaction(base.Tag.ToString(), new object[] { VideoLayoutPrimary });
                    break;
                case ContainerType.LocalExeList:
                case ContainerType.ServerExeList:
                    // List types reset the image and then open their container, the same as
                    // clicking the small image.
                    IsChanged = false;
                    ImageLittle_MouseLeftButtonUp(sender, e);
                    break;
                case ContainerType.ShowUsers:
                    IsChanged = false;
                    // isChanged was just reset, so this always sends false.
                    base.Interaction(base.Tag.ToString(), new object[] { isChanged });
                    break;
                case ContainerType.ShowGroupChat:
                    // Reassigns both image paths before the reset so the button returns to these
                    // fixed images.
                    ForegroundImage = "pack://Siteoforigin:,,,/Skin/YSPimage/conference/hys00on.png";
                    BackgroundImage = "pack://Siteoforigin:,,,/Skin/YSPimage/conference/hys00.png";
                    IsChanged = false;
                    base.Interaction(base.Tag.ToString(), new object[] { isChanged });
                    break;
                default:
                    base.Interaction(base.Tag.ToString(), new object[] { isChanged });
                    break;

            }
        }

        private void gridThis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // True when the type is LocalExeList, ServerExeList, MuteDock, Config, Null or
            // ShowGroupChat. Those buttons show the foreground image while pressed, and the
            // release handler then sets their final state.
            if (!(_type != ContainerType.LocalExeList && _type != ContainerType.ServerExeList && _type != ContainerType.MuteDock && _type != ContainerType.Config && _type != ContainerType.Null) || _type == ContainerType.ShowGroupChat)
            {
                IsChanged = true;
            }
        }

        public void VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_AUDIO_IN(IntPtr ptr)
        {
            // Copies the native event structure into a managed value before the UI-thread hop.
            VidyoClientOutEventMuted vcoem = (VidyoClientOutEventMuted)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventMuted));
            // Dispatcher.Invoke runs the update on the control's UI thread and blocks the calling
            // thread until it finishes.
            Dispatcher.Invoke(new Action(() =>
            {
                // An isMuted of 1 means the server muted the device and disables the button; any
                // other value enables it.
                if (_type == ContainerType.Microphone)
                    Enabled = vcoem.isMuted == 1 ? false : true;
            }));
        }

        public void VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_VIDEO(IntPtr ptr)
        {
            VidyoClientOutEventMuted vcoem = (VidyoClientOutEventMuted)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventMuted));
            Dispatcher.Invoke(new Action(() =>
            {
                if (_type == ContainerType.MuteCamera)
                    Enabled = vcoem.isMuted == 1 ? false : true;
            }));
        }

        public void VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_IN(IntPtr ptr)
        {
            // Local mute events change only the shown image, not whether the button is enabled. An
            // isMuted of 1 shows the foreground image.
            VidyoClientOutEventMuted vcoem = (VidyoClientOutEventMuted)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventMuted));
            Dispatcher.Invoke(new Action(() =>
            {
                if (_type == ContainerType.Microphone)
                    IsChanged = vcoem.isMuted == 1 ? true : false;
            }));
        }

        public void VIDYO_CLIENT_OUT_EVENT_MUTED_VIDEO(IntPtr ptr)
        {
            VidyoClientOutEventMuted vcoem = (VidyoClientOutEventMuted)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventMuted));
            Dispatcher.Invoke(new Action(() =>
            {
                if (_type == ContainerType.MuteCamera)
                    IsChanged = vcoem.isMuted == 1 ? true : false;
            }));
        }
    }
}
