/*
 * Reusable emoticon picker panel that reports a clicked face image to its owner through the
 * FaceClick event. Hovering a face draws a one-pixel border around it, and leaving removes the
 * border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlFaceBoard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlFaceBoard : UserControl
    {
        /// <summary>
        /// FaceClick is raised with the clicked Image as sender, so handlers can copy its Source
        /// and Tag.
        /// </summary>
        public delegate void DelegateFaceClick(object sender, EventArgs e);
        public event DelegateFaceClick FaceClick;//面板被点击事件
        public UserControlFaceBoard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each face sits in a Border, so the hover outline is just a thickness toggle between 1
        /// and 0.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(1);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(0);
        }
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without a subscriber, a click does nothing.
            if (FaceClick!=null)
                FaceClick(sender, e);
        }
    }
}
