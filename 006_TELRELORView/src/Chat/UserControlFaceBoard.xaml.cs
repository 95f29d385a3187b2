/*
 * A face picker: hovering over a face border gives it a one-unit border and leaving removes it,
 * while releasing the left mouse button on a face image raises FaceClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.Interface;

namespace TELRELOR.View.Chat
{
    /// <summary>
    /// UserControlFaceBoard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlFaceBoard : UserControl
    {
        public UserControlFaceBoard()
        {
            InitializeComponent();
        }
        public delegate void DelegateFaceClick(Object sender, EventArgs e);
        public event DelegateFaceClick FaceClick;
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
            // The null check skips raising when nothing is subscribed, and the sender passed on is
            // the clicked image rather than this control.
            if (FaceClick != null)
                FaceClick(sender, e);
        }
    }
}
