/*
 * Shows modal message dialogs that return which button the user picked. Each static call builds a
 * new window, sets its owner to the topmost window when DialogHelper finds one, fills in title and
 * text, and blocks in ShowDialog. The button handlers store their choice in btype and close the
 * window, and the caller then reads btype. The yes-only variant skips a message identical to the
 * last one shown, until a window unloads and clears that memory.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// WindowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMessage : Window
    {
        public static WindowMessage wm { get; set; }

        public WindowMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 带确定和取消按钮的模态窗口
        /// </summary>
        /// <param name="content"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static ButtonType ShowDialog(string content, string title = "提示") {
            WindowMessage wm = new WindowMessage();
            Window wd = DialogHelper.GetTopWindow();
            if (wd != null)
                wm.Owner = wd;
            wm.LabelTitle.Content = title;
            wm.textblock.Text = content;
            // Blocks until a button handler or the user closes the window, so btype is read only
            // afterwards.
            wm.ShowDialog();

            return wm.btype;
        }

        private static string MSG { get; set; }

        public static void ShowDialogOnlyYes(string content, string title = "提示") {
            // A repeat of the same text is dropped, so the same notice raised again does not stack
            // a second dialog.
            if (MSG == content)
                return;
            // Set before showing, so any call that arrives with the same text while this dialog is
            // still open is dropped too.
            MSG = content;
            WindowMessage wm = new WindowMessage();
            Window wd = DialogHelper.GetTopWindow();
            if (wd != null)
                wm.Owner = wd;
            wm.LabelTitle.Content = title;
            wm.Title = title;
            wm.textblock.Text = content;
            wm.btnCancel.Visibility = Visibility.Collapsed;
            wm.ShowDialog();
        }


        public static ButtonType ShowDialog(string content, string title, string yes, string no)
        { 
            WindowMessage wm = new WindowMessage();
            Window wd = DialogHelper.GetTopWindow();
            if (wd != null)
                wm.Owner = wd;
            wm.LabelTitle.Content = title;
            wm.textblock.Text = content;
            wm.btnYes.Content = yes;
            wm.btnCancel.Content = no;
            wm.ShowDialog();

            return wm.btype;
        }

        private void Drag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check guards against other
            // buttons.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            btype = ButtonType.Yes;
            this.Close();
        }

        /// <summary>
        /// If the window closes without either button, this keeps its default value.
        /// </summary>
        private ButtonType btype;
        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            btype = ButtonType.No;
            this.Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
            // Clearing this lets the same message be shown again after this dialog is gone.
            MSG = null;
        }
    }
}
