/*
 * Participant-limit option in a split-screen chooser. The tag string sets the caption, and hover
 * and selection set the background. A click sends the tag as the participant limit to the native
 * client and then closes the container window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TELRELOR.Interface;
using static ServiceAccess.Vidyo32;
using System.Runtime.InteropServices;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlLimitButton.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLimitButton : BaseUserControl
    {
        string buttonTag;
        bool isSeleted;
        public UserControlLimitButton()
        {
            InitializeComponent();
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        public string ButtonTag
        {
            get { return buttonTag; }
            set
            {
                buttonTag = value;
                labelButton.Tag = value;
                // "0" and "16" get fixed captions; any other value, such as "4", is shown as
                // "-4-".
                if (value == "0") labelButton.Content = "无分屏";
                else if (value == "16") labelButton.Content = "自动";
                else labelButton.Content = "-" + value + "-";


            }
        }
        public bool IsSeleted
        {
            get { return isSeleted; }
            set
            {
                isSeleted = value;
                // The highlight color is applied whatever value is assigned. Only MouseLeave reads
                // the flag, which keeps a selected button highlighted after the pointer leaves.
                labelButton.Background = new SolidColorBrush(Color.FromRgb(207, 223, 255));
            }
        }

        private void labelButton_MouseEnter(object sender, MouseEventArgs e)
        {

            labelButton.Background = new SolidColorBrush(Color.FromRgb(220, 232, 255));
        }

        private void labelButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isSeleted)
                labelButton.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }

        private void labelButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsSeleted = true;
            // Convert.ToUInt16 parses the tag string, so a non-numeric tag or one above 65535
            // throws. The result is widened to 32 bits to fill the 4-byte event payload.
            UInt32 intPtrLimitButton = Convert.ToUInt16((sender as Label).Tag);
            IntPtr LimitButtonPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(intPtrLimitButton));
            Marshal.StructureToPtr(intPtrLimitButton, LimitButtonPtr, false);
            VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_SET_PARTICIPANTS_LIMIT, LimitButtonPtr, 4);
            // The sender is passed along with the close request.
            Interaction("CloseWindowContainer", new Object[] {sender});
        }
    }
}
