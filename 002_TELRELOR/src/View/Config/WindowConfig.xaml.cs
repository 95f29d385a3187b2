/*
 * Settings window bound to the shared ConfigViewModel, handling language choice, password change,
 * the website link and opening the conference statistics window. Save applies a changed language
 * before closing, while the Closed handler puts the language index back to the last saved one, so
 * Cancel or closing the window discards an unsaved choice.
 */
using System;
using System.Windows;
using TELRELOR.ViewModel;
using System.Windows.Navigation;

namespace TELRELOR.View.Config
{
    /// <summary>
    /// WindowConfig.xaml 的交互逻辑
    /// </summary>
    public partial class WindowConfig : Window
    {
        #region 字段
        public readonly ConfigViewModel configVM;
        #endregion

        public WindowConfig()
        {
            InitializeComponent();
            // Uses the shared view model instance, so settings edited here are the same object
            // other code sees.
            configVM = TELRELOR.ViewModel.ConfigViewModel.Instance(true);
            this.DataContext = configVM;
            // WPF raises RequestNavigate only when NavigateUri is set: the official site from the language table.
            website.NavigateUri = new Uri("http://" + TELRELOR.Interface.Constant.GetResource("OfficialWebsite"));
        }

        /// <summary>
        /// Runs after Save too, but Save has already set OldLanguageIndex, so this reset only
        /// undoes unapplied choices; update status is switched off on every close.
        /// </summary>
        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            configVM.LanguageIndex = configVM.OldLanguageIndex;
            configVM.EnableUpdateStatus = false;
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The language is reloaded only when the index really changed, then recorded as the
            // saved one.
            if (configVM.LanguageIndex != configVM.OldLanguageIndex)
            {
                App.LoadLanguage(configVM.LanguageIndex);
                configVM.OldLanguageIndex = configVM.LanguageIndex;
            }
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the link through the shell; on failure only a warning is logged and the
                // event stays unhandled.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("process start" + ex.Message, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same window message hook as the statistics window; a failure is only logged.
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                System.Windows.Interop.HwndSource hs = System.Windows.Interop.HwndSource.FromHwnd(hwnd);
                hs.AddHook(new System.Windows.Interop.HwndSourceHook(TELRELOR.BLL.HwndSourceHandler.WndProc));
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("window load add hook ", ex);
            }
        }

        /// <summary>
        /// 修改密码：三个密码框交给 configVM，由它检查并提交
        /// </summary>
        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            configVM.OldPassword = pboxOld.Passwd;
            configVM.NewPassword = pboxNew1.Passwd;
            configVM.ConfirmPassword = pboxNew2.Passwd;
            // The view model decides whether the three values allow a change; if not, nothing is
            // submitted.
            if (configVM.ChangePasswordCommand.CanExecute(null))
                configVM.ChangePasswordCommand.Execute(null);
        }

        private void btnConferenceStatu_Click(object sender, RoutedEventArgs e)
        {
            // Brings up the one statistics window, creating it if none is open.
            ConferenceStatuWindow.Instance().Show();
        }
    }
}
