/*
 * A volume control drawn as a row of tagged Border bars next to a speaker/mute icon. Clicking or
 * dragging on a bar turns its tag into a volume, the wheel steps the volume, and clicking the icon
 * grid toggles mute. Every path ends in the VolumeValue setter, which recolours the bars, switches
 * the mute icon and raises VolumeChange. Bar tags must parse as integers, and only bars with odd
 * tags are coloured.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlVolume.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlVolume : UserControl
    {
        /// <summary>
        /// 最大音量
        /// </summary>
        private int maxvol = 100;
        public int MaxVol
        {
            get { return maxvol; }
            set { maxvol = value; }
        }

        /// <summary>
        /// 最小音量
        /// </summary>
        private int minVol = 0;
        public int MinVol
        {
            get { return minVol; }
            set { minVol = value; }
        }

        /// <summary>
        /// 音量大小
        /// </summary>
        private int volumeValue = 100;
        public int VolumeValue
        {
            get
            {
                return volumeValue;
            }
            set
            {
                // Any value of zero or below counts as mute. The volume held before muting is
                // saved first so Grid_MouseLeftButtonUp can restore it.
                if (value > 0)
                {
                    //需要关闭静音
                    IsMute = false;
                }
                else
                {
                    //需要开启静音
                    IsMute = true;
                    beforeValue = volumeValue;
                }
                volumeValue = value;
                // Maps the volume onto the 0 to 13 bar scale with integer division. For example,
                // 50 on a 0 to 100 range gives 650 / 100 = 6, which lights odd bars 1, 3 and 5.
                int ii = value * 13 / (maxvol - minVol);
                if (ii > 13) ii=13;
                else if(ii<0)ii=0;
                foreach (Border b in stackPanel.Children)
                {
                    if (b.Tag != null && int.Parse(b.Tag.ToString()) % 2 == 1)
                    {
                        b.Background = new SolidColorBrush(int.Parse(b.Tag.ToString())<=ii? Color.FromRgb(0x00, 0xc7, 0xff) : Color.FromRgb(0x52, 0x51, 0x56));
                    }
                }
                // Raised on every assignment, even when the value did not change.
                if (VolumeChange!=null) VolumeChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// 之前的音量
        /// </summary>
        private int beforeValue = 0;
        /// <summary>
        /// 当前是否为静音
        /// </summary>
        private bool isMute=false;
        /// <summary>
        /// 静音
        /// </summary>
        private bool IsMute
        {
            get
            {
                return isMute;
            }
            set
            {
                imageMute.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                imageSpeaker.Visibility = value ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                isMute = value;
            }
        }

        /// <summary>
        /// 音量发生变化的事件
        /// </summary>
        public event Change VolumeChange;
        public delegate void Change(object sender, EventArgs e);

        public UserControlVolume()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 控制柱状条的音量变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border)
            {
                Border b = e.OriginalSource as Border;
                if (b.Tag != null) VOL_UI_Response(b);
            }
        }

        /// <summary>
        /// 静音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles mute: restores the saved volume when muted, otherwise sets zero.
            VolumeValue = isMute ? beforeValue : 0;
        }

        private void stackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging changes the volume only while the left button is held.
            if (e.OriginalSource is Border && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Border b = e.OriginalSource as Border;
                if (b.Tag != null)
                {
                    VOL_UI_Response(b);
                }
            }
        }

        private void VOL_UI_Response(Border b)
        {
            int index = int.Parse(b.Tag.ToString());
            foreach (Border bi in stackPanel.Children)
            {
                if (bi.Tag != null && int.Parse(bi.Tag.ToString()) % 2 == 1)
                {
                    bi.Background = new SolidColorBrush(int.Parse(bi.Tag.ToString()) <= index ? Color.FromRgb(0x00, 0xc7, 0xff) : Color.FromRgb(0x52, 0x51, 0x56));
                }
            }
            // Adding 12 before dividing by 13 rounds up, so the setter's rounding down maps back
            // to the same bar. Bar 7 gives 712 / 13 = 54, and 54 * 13 / 100 = 7. Bar 13 gives 100,
            // and bar 0 gives 0, which mutes.
            VolumeValue = ((maxvol - minVol) * index + 12) / 13;
        }
        /// <summary>
        /// 鼠标滚轮事件，修改音量大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A standard wheel notch of 120 changes the volume by 12, and the result is clamped to
            // 0 to 100.
            int value = volumeValue+e.Delta / 10;
            if (value < 0) VolumeValue = 0; else if (value > 100) VolumeValue = 100; else VolumeValue = value;
        }
    }
}
