using System.Windows;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.PublicWindow
{
    /// <summary>
    /// A small borderless window with the loading animation and a message, shown while the engine
    /// starts or a meeting is being joined; one at a time.
    /// </summary>
    public class WindowLoading : Window
    {
        private static WindowLoading winLoading;
        private readonly UserControlLoading loading = new UserControlLoading();

        private WindowLoading()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Width = 240;
            Height = 120;
            Content = loading;
        }

        public static void ShowWin(string text, bool topmost)
        {
            if (winLoading == null) winLoading = new WindowLoading();
            winLoading.loading.labelText.Content = text;
            winLoading.loading.ShowText = !string.IsNullOrEmpty(text);
            winLoading.Topmost = topmost;
            winLoading.Show();
        }

        public static void CloseWin()
        {
            winLoading?.Close();
            winLoading = null;
        }
    }
}
