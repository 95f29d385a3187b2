/*
 * Shared modal message box with one live instance at a time. Each static Show method first calls
 * CloseMessage to dismiss any box already open. It then creates a new window, stores it in wm,
 * sets isShow and blocks on ShowDialog. The Yes and No handlers record the choice in btype and
 * close the window. The methods that return an answer read it from their own local reference once
 * ShowDialog returns. Window_Unloaded resets isShow when a box goes away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Tools;
using TELRELOR.Interface;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// WindowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMessage
    {
        #region 静态属性
        /// <summary>
        ///  消息窗体，静态的，全局只能有一个。
        /// </summary>
        public static WindowMessage wm { set; get; }

        /// <summary>
        /// 窗体是否已经显示
        /// </summary>
        public static bool isShow = false;
        #endregion

        #region 属性
        private static string MSG { set; get; }
        #endregion

        #region 私有成员变量
        /// <summary>
        /// The dialog's answer: Yes or No from the buttons, or No when CloseMessage dismisses the
        /// box. A window closed any other way keeps the enum's default value.
        /// </summary>
        private ButtonType btype;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public WindowMessage()
        {
            InitializeComponent();
        }

        #region 显示窗体函数
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="title">标题</param>
        /// <returns>按下YES或者NO键</returns>
        public static ButtonType ShowDialog(string content, string title = null)
        {
            // A null or empty title falls back to the localized prompt title from Constant.
            if (string.IsNullOrEmpty(title))
            {
                title = Constant.GetResource(Constant.WinMessgae.LangWMtTitlePrompt);
            }
            CloseMessage();
            wm = new WindowMessage();
            wm.LabelTitle.Content = title;
            wm.LabelContent.Text = content;
            isShow = true;
            // Kept in a local because wm can be replaced or set to null by another Show or
            // CloseMessage call while this dialog blocks. Reading current.btype therefore still
            // returns this window's own answer.
            WindowMessage current = wm;
            current.ShowDialog();
            return current.btype;
        }

        /// <summary>
        /// 仅仅显示YES
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="title">标题</param>
        public static void ShowDialogOnlyYes(string content, string title = null)
        {
            if (string.IsNullOrEmpty(title))
            {
                title = Constant.GetResource(Constant.WinMessgae.LangWMtTitlePrompt);
            }
            CloseMessage();
            wm = new WindowMessage();
            wm.LabelTitle.Content = title;
            wm.Title = title;
            wm.LabelContent.Text = content;
            // Swaps the two-button row for the single-button row and keeps the box above other
            // windows. No answer is returned because only Yes is offered.
            wm.gridYesAndNo.Visibility = Visibility.Collapsed;
            wm.gridOnlyYes.Visibility = Visibility.Visible;
            wm.Topmost = true;
            isShow = true;
            wm.ShowDialog();
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="title">title标题</param>
        /// <param name="yes">yes按钮显示的字</param>
        /// <param name="no">no按钮显示的字</param>
        /// <returns>按下YES或者NO键</returns>
        public static ButtonType ShowDialog(string content, string title, string yes, string no)
        {
            // Unlike the two-argument overload, this one shows the title as given, with no default
            // for a missing title.
            CloseMessage();
            wm = new WindowMessage();
            wm.LabelTitle.Content = title;
            wm.LabelContent.Text = content;
            wm.buttonYes.Text = yes;
            wm.buttonNo.Text = no;
            isShow = true;
            WindowMessage current = wm;
            current.ShowDialog();
            return current.btype;
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="title">title标题</param>
        /// <param name="yes">yes按钮显示的字</param>
        /// <param name="no">no按钮显示的字</param>
        /// <param name="showTitleIcon">显示图标</param>
        /// <returns>按下YES或者NO键</returns>
        public static ButtonType ShowVersionUpdateDialog(string content, string title, string yes, string no, bool showTitleIcon = true)
        {
            CloseMessage();
            wm = new WindowMessage();
            // Update-notice variant with an optional title icon, a larger title font and
            // left-aligned body text.
            wm.TitleIcon.Visibility = showTitleIcon ? Visibility.Visible : Visibility.Collapsed;
            wm.LabelTitle.FontSize = 18;
            wm.LabelTitle.Content = title;
            wm.LabelContent.TextAlignment = TextAlignment.Left;
            wm.LabelContent.Text = content;
            wm.buttonYes.Text = yes;
            wm.buttonNo.Text = no;
            isShow = true;
            WindowMessage current = wm;
            current.ShowDialog();
            return current.btype;
        }

        /// <summary>
        /// 关闭消息框
        /// </summary>
        public static void CloseMessage()
        {
            if (wm != null)
            {
                // Marks the dismissed box as answered No before closing it, so a caller still
                // blocked in ShowDialog on that window gets No back.
                wm.btype = ButtonType.No;
                wm.Close();
                wm = null;
            }
        }
        #endregion

        #region UI事件
        private void Drag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, so presses of any other button are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this.btype = ButtonType.No;
            this.Close();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this.btype = ButtonType.Yes;
            this.Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            MSG = null;
            isShow = false;
        }
        #endregion

        #region 私有类，辅助获取当前窗体
        private class DialogHelper
        {
            private static Window GetWindowFromHwnd(IntPtr hwnd)
            {
                if (hwnd == IntPtr.Zero)
                    return null;

                HwndSource source = HwndSource.FromHwnd(hwnd);
                if (source == null)
                    return null;

                return (Window)source.RootVisual;
            }

            public static Window GetTopWindow()
            {
                IntPtr hwnd = WinAPI.GetForegroundWindow();
                return GetWindowFromHwnd(hwnd);
            }
        }
        #endregion
    }
}
