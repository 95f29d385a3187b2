/*
 * Fills the About page's labels and website link from the current language table once the control
 * loads, and opens that link through the shell when it is clicked. The update check disables its
 * button and runs Update.CheckUpdate on a background task. It then hands the result back to the UI
 * thread, which shows a dialog only when no update is needed and always resets the notice, caption
 * and button.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using TELRELOR.Interface;
using TELRELOR.Tool.Initialization;
namespace TELRELOR.View.Config
{
    public partial class UserControlConfigAbout : BaseUserControl
    {
        public UserControlConfigAbout()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The shell's default handler opens the URI, and setting Handled keeps the hyperlink
            // from also trying to navigate.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {


            string url = IApp.IResources.Language["OfficialWebsite"];
            website.Inlines.Clear();
            website.Inlines.Add(url);
            if (!url.Contains("http://"))
                url = "http://" + url;
            website.NavigateUri = new Uri(url);
            labelVersions.Content = IApp.IResources.Language["Versions"];
            labeltelephone.Content = IApp.IResources.Language["Telephone"];
            labelEmail.Content = IApp.IResources.Language["Email"];
            labelCopyRight.Content = IApp.IResources.Language["CopyRight"];

        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Disabling the button blocks a second check until the dispatcher callback below turns
            // it back on.
            borderCheckUpdate.IsEnabled = false;
            labelCheack.Content = "正在检查...";
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    bool NoUpdate = false;
                    NoUpdate = Update.CheckUpdate(IApp.IResources.Language["InsideVersions"]);
                    // Controls may only be touched on the UI thread, so the result is marshalled
                    // back with Invoke, which blocks the worker until the callback finishes.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        if (NoUpdate)
                            UserControls.WindowMessage.ShowDialogOnlyYes("您目前运行的是最新版本！", "提示");
                        labelNotice.Visibility = Visibility.Collapsed;
                        labelCheack.Content = "检查更新版本";
                        borderCheckUpdate.IsEnabled = true;
                    }), null);
                });
        }
    }
}
