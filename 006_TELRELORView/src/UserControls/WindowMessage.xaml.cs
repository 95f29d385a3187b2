/*
 * A modal message box with either a Yes/No pair or a single Yes button, opened through the static
 * helpers. Each helper first closes any message already showing through the shared wm field, then
 * shows a new window and blocks until it closes. The result comes from btype, which the button
 * handlers set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TELRELOR.Interface;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// WindowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMessage : BaseWindow
    {
        public static WindowMessage wm = null;

        /// <summary>
        /// Starts as No, so closing the window any other way reports No.
        /// </summary>
        private ButtonType btype = ButtonType.No;

        public WindowMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示消息窗口
        /// </summary>
        /// <param name="title">窗口标题</param>
        /// <param name="content">窗口问候语</param>
        /// <returns>ButtonType对象</returns>
        public static ButtonType ShowDialog(string content, string title = "提示")
        {
            CloseMessage();
            wm = new WindowMessage();
            // The local keeps this instance, since wm can be cleared or replaced by another call
            // while the dialog is open.
            WindowMessage current = wm;
            wm.LabelTitle.Content = title;
            wm.LabelContent.Content = content;
            wm.ShowDialog();
            return current.btype;
        }

        /// <summary>
        /// 显示消息窗口
        /// </summary>
        /// <param name="title">窗口标题</param>
        /// <param name="content">窗口问候语</param>
        public static void ShowDialogOnlyYes(string content, string title = "提示")
        {
            CloseMessage();
            wm = new WindowMessage();
            wm.LabelTitle.Content = title;
            wm.Title = title;
            wm.LabelContent.Content = content;
            // Swapping the grids hides the No button. This variant is also topmost and returns
            // nothing.
            wm.gridYesAndNo.Visibility = Visibility.Collapsed;
            wm.gridOnlyYes.Visibility = Visibility.Visible;
            wm.Topmost = true;
            wm.ShowDialog();
        }

        /// <summary>
        /// 显示消息窗口
        /// </summary>
        /// <param name="title">窗口标题</param>
        /// <param name="content">窗口问候语</param>
        /// <returns>ButtonType对象</returns>
        public static ButtonType ShowDialog(string content, string title, string yes, string no)
        {
            CloseMessage();
            wm = new WindowMessage();
            WindowMessage current = wm;
            wm.LabelTitle.Content = title;
            wm.LabelContent.Content = content;
            wm.buttonYes.Text = yes;
            wm.buttonNo.Text = no;
            wm.ShowDialog();
            return current.btype;
        }

        public static void CloseMessage()
        {
            // Only an active window is closed. One that is open but not active is left alone, and
            // wm keeps pointing to it.
            if (wm != null && wm.IsActive)
            {
                wm.btype = ButtonType.No;
                wm.Close();
                wm = null;
            }
        }

        private void Drag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Holding the left button here drags the whole window.
            if (Window.GetWindow(this) != null && e.LeftButton == MouseButtonState.Pressed)
                Window.GetWindow(this).DragMove();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        { 
            btype = ButtonType.No;
            this.Close();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            btype = ButtonType.Yes;
            this.Close();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
          
        }
    }
}
